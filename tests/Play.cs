using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the start in this process on a script of input lines, against the server stand-in, and returns what it printed.</summary>
public static class Play
{
    public static readonly string Api = "http://127.0.0.1:" + FreePort();
    public static readonly int PhotonPort = FreePort();

    static Play()
    {
        Scenes.Register();
        Server.Servers.Start(new Uri(Api).Port, PhotonPort, Path.Combine(AppContext.BaseDirectory, "accounts.json"));
        Environment.SetEnvironmentVariable("GAME_API", Api);
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Loads the scene (none: goes on in the current one) with data.json holding data (none: no file), then runs the steps.</summary>
    public static string Run(string scene, string data, params string[] steps)
    {
        if (scene != null)
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            if (data != null) File.WriteAllText(Path.Combine(dir, "data.json"), data);
            Environment.SetEnvironmentVariable("DATA_PATH", dir);
            SceneManager.LoadScene(scene);
        }
        var screen = new StringWriter();
        var console = Console.Out;
        Console.SetOut(screen);
        try { Host.Run(new StringReader(string.Join("\n", steps))); }
        finally { Console.SetOut(console); }
        return screen.ToString();
    }

    public static string Range(params string[] steps) => Run("Launcher", "{\"ticketId\":\"t3\",\"gameType\":\"ShootingRange\"}", new[] { "wait 0.5", "click JoinButton", "wait 0.2" }.Concat(steps).ToArray());

    public static PlayerMovement Me => GameObject.FindGameObjectsWithTag("FindPlayer").Select(p => p.GetComponent<PlayerMovement>()).First(p => p.photonView.IsMine);
}
