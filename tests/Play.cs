using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Threading.Tasks;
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
        Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + PhotonPort);
    }

    public static string Data(string playerId) => "{\"gamePlayerId\":\"" + playerId + "\",\"gameType\":\"Game\",\"token\":\"" + playerId + ".token\"}";

    static string Folder(string data)
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        if (data != null) File.WriteAllText(Path.Combine(dir, "data.json"), data);
        return dir;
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
            Environment.SetEnvironmentVariable("DATA_PATH", Folder(data));
            SceneManager.LoadScene(scene);
        }
        var screen = new StringWriter();
        var console = Console.Out;
        Console.SetOut(screen);
        try { Host.Run(new StringReader(string.Join("\n", steps))); }
        finally { Console.SetOut(console); }
        return screen.ToString();
    }

    /// <summary>A match of this process's client (alice, p1) and others started as the README does, each with its gamePlayerId and steps; their screens, alice's first.</summary>
    public static string[] Match(string[] steps, params (string id, string[] steps)[] others)
    {
        PhotonNetwork.Disconnect();
        var screens = others.Select(o => Start("Example", o.steps, Folder(Data(o.id))).StandardOutput.ReadToEndAsync()).ToList();
        var mine = Run("Launcher", Data("p1"), steps);
        return screens.Select(s => s.Result).Prepend(mine).ToArray();
    }

    public static Process Start(string program, string[] input, string dataPath = null, string arguments = "")
    {
        var start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, program), arguments) { RedirectStandardInput = true, RedirectStandardOutput = true };
        if (dataPath != null) start.Environment["DATA_PATH"] = dataPath;
        var process = Process.Start(start);
        process.StandardInput.Write(string.Join("\n", input));
        process.StandardInput.Close();
        return process;
    }

    public static string Range(params string[] steps) => Run("Launcher", "{\"ticketId\":\"t3\",\"gameType\":\"ShootingRange\"}", new[] { "wait 0.5", "click JoinButton", "wait 0.2" }.Concat(steps).ToArray());

    public static PlayerMovement Me => GameObject.FindGameObjectsWithTag("FindPlayer").Select(p => p.GetComponent<PlayerMovement>()).First(p => p.photonView.IsMine);
}
