/*
 * Drives multiplayer matches end to end: the lobby, spawning, kills, revives, chat, the
 * scoreboard, round scoring, the end-of-game upload and lost connections. Each case goes through
 * Play against the relay and API servers. Most cases use Play.Match, with this process playing as
 * alice while other clients run as separate processes. They then check both the printed screens
 * and this process's game objects. JoinRoom puts bare relay clients into room g1 ahead of the
 * game, and the last theory swaps in a private server through the environment and restores the
 * shared one afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Photon.Pun;
using UnityEngine;
using Xunit;

public class MatchTests
{
    static GameManager Manager => GameObject.Find("gamemanager").GetComponent<GameManager>();
    static PlayerMovement Player(string name) => GameObject.Find(name).GetComponent<PlayerMovement>();
    /// <summary>
    /// A nine-second idle script for other clients that only need to be present in the match.
    /// </summary>
    static readonly string[] Stay = { "wait 9" };

    /// <summary>A bare client of the relay in room g1, once the relay has placed it there.</summary>
    static TcpClient JoinRoom(int port)
    {
        var client = new TcpClient("127.0.0.1", port);
        // The join request is a single JSON line asking for room g1 with a maximum of 16.
        // AutoFlush makes WriteLine send it at once, because this writer is never flushed or kept.
        new StreamWriter(client.GetStream()) { AutoFlush = true }.WriteLine("{\"op\":\"join\",\"room\":\"g1\",\"max\":16}");
        // Blocks until the relay replies with a line, so the caller gets the client only after it
        // has been placed. The reply's content is ignored.
        new StreamReader(client.GetStream()).ReadLine();
        return client;
    }

    [Fact]
    public void LobbyShowsALogoItsTeamColourAndTheReadyCount()
    {
        // A bare client is already in g1 when the game joins. The using statement keeps it there
        // until the assertions end.
        using var earlier = JoinRoom(Play.PhotonPort);
        // Dropdown index 2 is expected to show up as the yellow logo material and as ColorNo 2.
        var screen = Play.Run("Launcher", Play.Data("p1"), "wait 2.5", "set TeamDropdown 2");
        Assert.Contains("[readyPlayersTXT] 1/16", screen);
        var logo = GameObject.Find("item(Clone)");
        Assert.True(logo.GetComponent<StartPlayerLogo>().Ready);
        Assert.Equal("yellow", logo.GetComponent<Renderer>().material.name);
        Assert.Equal(2, Manager.ColorNo);
    }

    [Theory]
    [InlineData(null, "[ErrorText] Some Files Are Missing Please Verify the Game")]
    [InlineData("p9", "[ErrorText] Connection Error")]
    public void LobbyShowsWhyItCannotJoin(string playerId, string message)
    {
        // A null playerId writes no data.json, which should give the missing-files message. p9
        // gets a data.json, yet its join is expected to fail with a connection error.
        Assert.Contains(message, Play.Run("Game", playerId == null ? null : Play.Data(playerId), "wait 1"));
    }

    [Fact]
    public void ReadyPlayersSpawnAtTheirTeamsSpawnInTeamColoursAndTheClockRunsEverywhere()
    {
        // screens[0] is alice in this process and screens[1] is bob, started with id p2.
        var screens = Play.Match(new[] { "wait 6" }, ("p2", new[] { "wait 6" }));
        Assert.All(screens, s => Assert.Contains("[readyPlayersTXT] 2/16", s));
        // Both clients must show the round clock somewhere between 170 and 178 after six seconds.
        Assert.All(screens, s => Assert.Matches(@"\[roundTXT\] 17[0-8]", s));
        Assert.Equal("blue", GameObject.Find("alice/Camera/FPSCamera/Weapon").GetComponent<Renderer>().material.name);
        Assert.Equal("red", GameObject.Find("bob/Model/BodyMesh").GetComponent<Renderer>().materials[1].name);
        // bob must stand within 0.1 of the spawn point at index 1.
        Assert.True(Vector3.Distance(Manager.SpawnPoint[1].position, Player("bob").transform.position) < 0.1f);
    }

    [Fact]
    public void HitsKillTheVictimAndTheLastTeamStandingWinsTheRound()
    {
        // bob waits 7 s, then fires four shots at alice's head and waits 3 s more. alice's
        // eleven-second script outlasts his.
        var screens = Play.Match(new[] { "wait 11" }, ("p2", new[] { "wait 7", "aim alice/Model/Skeleton/Head", "Mouse0", "Mouse0", "Mouse0", "Mouse0", "wait 3" }));
        Assert.All(screens, s => Assert.Matches(@"\[Killer\] bob\s+\[Dead\] alice", s));
        // From 100, four hits leaving -20 fits 30 damage a hit, and the printed value goes below
        // zero.
        Assert.Contains("[Health] -20", screens[0]);
        Assert.Contains("[RedPoints] 4", screens[0]);
        // Each screen must print Respawned exactly twice once the round has ended.
        Assert.All(screens, s => Assert.Equal(2, Regex.Matches(s, "Respawned").Count));
        Assert.Single(GameObject.FindAll("KillNotifi(Clone)"));
        var alice = Player("alice");
        Assert.Equal((1, 1, 0f), (Player("bob").KillCount.GetValue(), alice.KillerNo, alice.targetAlpha));
        // After the round restarts, alice is alive again at full health and the round counter
        // reads 1.
        Assert.Equal((100, false, 1), (alice.health.GetValue(), alice.IsDead, Manager.Round.GetValue()));
        Assert.Empty(GameObject.FindGameObjectsWithTag("bulletHole"));
    }

    [Fact]
    public void HoldingFOnADeadPlayersBoneRevivesItOnEveryClient()
    {
        var shots = new[] { "wait 7", "aim carol/Model/Skeleton/Head", "Mouse0", "Mouse0", "Mouse0", "Mouse0", "wait 5" };
        // screens come out as alice, carol (p3) and bob (p2). bob kills carol at about 7 s, and
        // alice then holds F on carol's head for 2.5 s.
        var screens = Play.Match(new[] { "wait 9", "aim carol/Model/Skeleton/Head", "F for 2.5" }, ("p3", new[] { "wait 5", "W for 0.3", "wait 7" }), ("p2", shots));
        var carol = Player("carol");
        Assert.Equal((false, 100, 200, 2), (carol.IsDead, carol.health.GetValue(), carol.Revivevalue, carol.lives));
        // The last health value on carol's own screen must be back to 100.
        Assert.Equal("[Health] 100", Regex.Matches(screens[1], @"\[Health\] -?\d+").Last().Value);
        Assert.Contains("[Dead] carol", screens[2]);
    }

    [Fact]
    public void ChatSendsNameAndTextToEveryoneAndEscapeCancels()
    {
        // T opens chat and Return sends the message. The second T then Escape opens the input and
        // cancels it without sending.
        var screens = Play.Match(new[] { "wait 5", "T", "set MessageInput hi", "Return", "wait 0.5", "T", "Escape" }, ("p2", Stay));
        Assert.All(screens, s => Assert.Contains("[Message] alice: hi", s));
        Assert.Null(GameObject.Find("MessageInput"));
        Assert.Single(GameObject.FindAll("MessagePrefab(Clone)"));
        // Cancelling must hand control back to the player.
        Assert.True(Player("alice").CanPlay);
    }

    [Fact]
    public void TabListsEveryPlayersNameAndKillsAndVSwapsTheShoulder()
    {
        // Holding Tab for 0.5 s shows the list, which must be gone once Tab is released. V mirrors
        // the chest by flipping its x scale to -1.
        var screen = Play.Match(new[] { "wait 5", "Tab for 0.5", "V" }, ("p2", Stay))[0];
        Assert.Matches(@"\[PlayerName\] alice\s+\[KillTXT\] 0\s+\[PlayerName\] bob\s+\[KillTXT\] 0", screen);
        Assert.Null(GameObject.Find("PlayerInfo(Clone)"));
        Assert.Equal(-1, Player("alice").Chest.localScale.x);
    }

    [Fact]
    public void RoundPointsGoToTheWinnerAndTheMostKillsOnceAWindowAndHolesStayUnderAHundred()
    {
        var screen = Play.Run("Launcher", Play.Data("p1"), "wait 2.5", "J", "wait 0.5", "J", "wait 0.5");
        var manager = Manager;
        // Two J presses half a second apart are expected to leave blue at 2 points and the round
        // still at 1.
        Assert.Equal((2, 1), (manager.BlueTeamWins.GetValue(), manager.Round.GetValue()));
        manager.RedTeamKills.SetValue(1);
        Play.Run(null, null, "wait 3.5");
        // With red holding the only kill, this call must give red 2 points, leave blue at 2, move
        // to round 2 and reset red's kills.
        manager.TeamWinsv(0, true);
        Assert.Equal((2, 2, 2, 0), (manager.BlueTeamWins.GetValue(), manager.RedTeamWins.GetValue(), manager.Round.GetValue(), manager.RedTeamKills.GetValue()));
        manager.BlueTeamKills.SetValue(1);
        manager.YellowTeamKills.SetValue(1);
        Play.Run(null, null, "wait 4.1");
        // With blue and yellow tied at one kill each, neither gains points, but the round still
        // moves to 3.
        manager.TeamWinsv(0, true);
        Assert.Equal((2, 0, 3), (manager.BlueTeamWins.GetValue(), manager.YellowTeamWins.GetValue(), manager.Round.GetValue()));
        // 101 holes push the count past a hundred. After 0.2 s at least one must remain, and fewer
        // than a hundred.
        for (var i = 0; i < 101; i++) PhotonNetwork.Instantiate("BulletHole", Vector3.zero, Quaternion.identity);
        Play.Run(null, null, "wait 0.2");
        Assert.InRange(GameObject.FindGameObjectsWithTag("bulletHole").Length, 1, 99);
    }

    [Fact]
    public void TwelfthRoundPostsTheTeamPointsOnceAndShowsTheEndPanel()
    {
        Play.Run("Launcher", Play.Data("p1"), "wait 2.5");
        // Setting Round to 11 makes the next J the twelfth round, which must post the points.
        Manager.Round.SetValue(11);
        var screen = Play.Run(null, null, "J", "wait 1");
        // The upload must appear exactly once, with the token from p1's data.json as the bearer.
        Assert.Single(Regex.Matches(screen, "result: team1Point=2, team2Point=0, team3Point=0, team4Point=0, gameId=g1, userId=u1; Authorization: Bearer p1.token"));
        Assert.NotNull(GameObject.Find("ErrorUI"));
    }

    [Theory]
    [InlineData("room")]
    [InlineData("lobby")]
    [InlineData("full")]
    public void LostRoomLostLobbyAndFullRoomShowConnectionLost(string how)
    {
        int api = Play.FreePort(), photon = Play.FreePort();
        var server = Play.Start("Server", new string[0], null, api + " " + photon);
        // Reading the first line of output blocks until the server prints something, and the code
        // goes on only after that.
        server.StandardOutput.ReadLine();
        Environment.SetEnvironmentVariable("GAME_API", "http://127.0.0.1:" + api);
        Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + photon);
        try
        {
            // For "full", 16 bare clients fill the room with a maximum of 16 before the game tries
            // to join.
            for (var i = 0; how == "full" && i < 16; i++)
                JoinRoom(photon);
            var screen = Play.Run("Launcher", Play.Data(how == "lobby" ? "p9" : "p1"), "wait 2.5");
            // Killing the server while the game runs is what should cut the connection.
            server.Kill();
            // The error may appear before the kill or within the next half second, so both screens
            // are searched together.
            Assert.Contains("[ErrorText] Connection Lost", screen + Play.Run(null, null, "wait 0.5"));
        }
        finally
        {
            server.Kill();
            // Points the environment back at the shared servers so later cases are not left on the
            // dead one.
            Environment.SetEnvironmentVariable("GAME_API", Play.Api);
            Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + Play.PhotonPort);
        }
    }
}
