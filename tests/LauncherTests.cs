/*
 * Checks that the Launcher scene stays put without a data.json, and that a gameType in data.json
 * replaces it with the named scene.
 */
using UnityEngine;
using Xunit;

public class LauncherTests
{
    [Fact]
    public void StaysWithoutDataJson()
    {
        Play.Run("Launcher", null, "wait 0.2");
        Assert.NotNull(GameObject.Find("GameType"));
    }

    [Fact]
    public void OpensTheSceneThatGameTypeNames()
    {
        Play.Run("Launcher", "{\"gameType\":\"ShootingRange\"}", "wait 0.2");
        Assert.Null(GameObject.Find("GameType"));
        Assert.NotNull(GameObject.Find("ShootingRange"));
    }
}
