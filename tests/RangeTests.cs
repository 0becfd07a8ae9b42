/*
 * Checks the shooting range: joining from the lobby, the three-target drill and the upload of its
 * result, targets that sink unhit, refusals and the door. Tickets t1 and t2 differ so that t1's
 * second use can be refused.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class RangeTests
{
    const string Ticket = "{\"ticketId\":\"t1\",\"gameType\":\"ShootingRange\"}";
    /// <summary>
    /// The refusal message, matched with a trailing full stop or newline depending on the case.
    /// </summary>
    const string Refused = "[ErrorTXT] The ticket you are using is invalid or has already been used! Please try again";

    [Fact]
    public void LobbyJoinSpawnsThePlayerInATeamColour()
    {
        Play.Run("Launcher", Ticket, "wait 0.5");
        Assert.NotNull(GameObject.Find("item(Clone)"));
        Assert.Contains("TeamSelected!", Play.Run(null, null, "click JoinButton", "wait 0.2"));
        var me = Play.Me;
        Assert.Equal("test", me.name);
        // ColorList indexes blue, red and yellow, and the weapon's material must match the chosen
        // colour.
        Assert.Equal(new[] { "blue", "red", "yellow" }[me.ColorList], GameObject.Find("test/Camera/FPSCamera/Weapon").GetComponent<Renderer>().material.name);
        // The match's lobby, scoreboard and health display must not appear in the range.
        Assert.Null(GameObject.Find("LobbyUI"));
        Assert.Null(GameObject.Find("ScoreBoard"));
        Assert.Null(GameObject.Find("Health"));
    }

    [Fact]
    public void DrillScoresThreeTargetsAndUploadsTheResultWithTheTicketsToken()
    {
        // Three rounds of: wait for a target, aim at it, fire once.
        var shots = Enumerable.Repeat(new[] { "wait 2", "aim Target(Clone)", "Mouse0" }, 3).SelectMany(s => s);
        var screen = Play.Run("Launcher", Ticket, new[] { "wait 0.5", "click JoinButton", "wait 0.5", "F" }.Concat(shots).Append("wait 2").ToArray());
        Assert.Contains("[ScoreTXT2] Your Score:3", screen);
        Assert.Contains("[ShotTXT2] Spended Ammo:3", screen);
        Assert.Matches(@"\[TimeTXT2\] Time Spent:[6-9]", screen);
        // The bearer here is 32 hex digits rather than the ticket itself.
        Assert.Matches("result: hitTargetCount=3, spentAmmo=3, ticketId=t1, endTime=[0-9]+; Authorization: Bearer [0-9a-f]{32}", screen);
        // A second run with the same ticket must be refused.
        Assert.Contains(Refused + ".", Play.Run("Launcher", Ticket, "wait 0.5", "click JoinButton", "wait 0.2", "F", "wait 0.5"));
    }

    [Fact]
    public void UnhitTargetSinksAfterItsTimeAndTheNextRises()
    {
        Play.Run("Launcher", "{\"ticketId\":\"t2\",\"gameType\":\"ShootingRange\"}", "wait 0.5", "click JoinButton", "wait 0.2", "F", "wait 5.5");
        var targets = GameObject.FindAll("Target(Clone)").Select(t => t.GetComponent<SRTarget>()).ToList();
        // After 5.5 s the first target must be at step 1 and the one after it at step 0, with no
        // score.
        Assert.Equal(new[] { 1, 0 }, targets.Select(t => t.Step));
        Assert.Equal(0, targets[0].SR.score.GetValue());
    }

    [Theory]
    [InlineData(null, "[ErrorTXT] Some Files Are Missing Please Verify the Game")]
    [InlineData("http://127.0.0.1:1", Refused + "\n")]
    public void DrillShowsWhyItCannotStart(string api, string message)
    {
        // A null api keeps the shared API but writes no data.json.
        Environment.SetEnvironmentVariable("GAME_API", api ?? Play.Api);
        try
        {
            var screen = Play.Run("ShootingRange", api == null ? null : Ticket, "wait 0.5", "click JoinButton", "wait 0.2", "F", "wait 0.5");
            // Carriage returns are removed so that "\n" matches the printed line ending on any
            // platform.
            Assert.Contains(message, screen.Replace("\r", ""));
            // A refused drill must show the cursor and disable both movement and the gun.
            Assert.True(Cursor.visible && !Play.Me.enabled && !Play.Me.GetComponent<Gun>().enabled);
        }
        finally { Environment.SetEnvironmentVariable("GAME_API", Play.Api); }
    }

    [Fact]
    public void DoorTogglesItsEventOnF()
    {
        // F aimed at the door must set its Event flag, and a second F must clear it.
        Play.Range("aim Door", "F");
        var door = GameObject.Find("Door").GetComponent<Animator>();
        Assert.True(door.GetBool("Event"));
        Play.Run(null, null, "F");
        Assert.False(door.GetBool("Event"));
    }
}
