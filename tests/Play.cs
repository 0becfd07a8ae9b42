using System;
using System.IO;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the start in this process from the Launcher scene on a script of input lines, and returns what it printed.</summary>
public static class Play
{
    static Play() => Scenes.Register();

    public static string Run(string data, params string[] steps)
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        if (data != null) File.WriteAllText(Path.Combine(dir, "data.json"), data);
        Environment.SetEnvironmentVariable("DATA_PATH", dir);
        var screen = new StringWriter();
        var console = Console.Out;
        Console.SetOut(screen);
        try
        {
            SceneManager.LoadScene("Launcher");
            Host.Run(new StringReader(string.Join("\n", steps)));
        }
        finally { Console.SetOut(console); }
        return screen.ToString();
    }
}
