using UnityEngine;
using Xunit;

public class LauncherTests
{
    [Fact]
    public void StaysWithoutDataJson()
    {
        Play.Run(null, "wait 0.2");
        Assert.NotNull(GameObject.Find("GameType"));
    }
}
