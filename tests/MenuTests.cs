/*
 * Drives the shooting range through Play.Range to check the escape menu, with its settings, volume
 * and quit button. It also checks the skin reroll, the aim rig's weight and its target following,
 * and the training target rising and sinking.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using UnityEngine.Audio;
using Xunit;

public class MenuTests
{
    [Fact]
    public void EscapeMenuSettingsVolumeAndQuit()
    {
        Play.Range("Escape");
        // Escape must free and show the cursor and stop the player from playing.
        Assert.Equal((CursorLockMode.None, true, false), (Cursor.lockState, Cursor.visible, Play.Me.CanPlay));
        Assert.Contains("[SensTXT] 5", Play.Run(null, null, "set Resolution 0", "set Quality 0", "set Fullscreen false", "click Grass", "set Volume -20", "set SensSlider 5"));
        // Resolution index 0 is expected to be 1280 wide. Clicking Grass must drop the terrain's
        // detail density to 0.
        Assert.Equal((1280, false, 0), (Screen.currentResolution.width, Screen.fullScreen, QualitySettings.GetQualityLevel()));
        Assert.Equal(0, GameObject.Find("MapTerrain").GetComponent<Terrain>().detailObjectDensity);
        Assert.True(GameObject.Find("SoundManager").GetComponent<SoundManager>().mixer.GetFloat("volume", out var volume) && volume == -20);
        Play.Run(null, null, "Escape");
        Assert.Equal((CursorLockMode.Locked, false, true), (Cursor.lockState, Cursor.visible, Play.Me.CanPlay));
        // Quit must both request an exit and disconnect from Photon within the ten-second wait.
        Play.Run(null, null, "Escape", "click Quit", "wait 10");
        Assert.True(Application.quitRequested);
        Assert.False(PhotonNetwork.IsConnected);
    }

    [Fact]
    public void SkinsRerollRigFollowsItsTargetAndTrainingTargetRisesAndSinks()
    {
        Play.Range("wait 1");
        var skin = GameObject.Find("test/Model").GetComponent<SetSkin>();
        // A copy, so the old ids can still be compared after C even if skinId is changed in place.
        var before = skin.skinId.ToArray();
        Play.Run(null, null, "C");
        Assert.NotEqual(before, skin.skinId);
        // Every part's material must be named "skin" plus its id, in the same order.
        Assert.Equal(skin.skinId.Select(i => "skin" + i), skin.Parts.Select(p => p.material.name));

        var rig = Play.Me.GetComponentInChildren<targetLerp>();
        var door = GameObject.Find("Door").transform;
        rig.TargetChange(door);
        Play.Run(null, null, "wait 2");
        // Within 2 s the rig weight must reach almost 1, with the rig sitting on the door.
        Assert.True(rig.gunrig.weight > 0.99f && Vector3.Distance(rig.transform.position, door.position) < 0.01f);
        rig.TargetNull();
        Play.Run(null, null, "wait 1");
        Assert.True(rig.gunrig.weight < 0.01f);

        var target = GameObject.Find("TRTarget").GetComponent<TRTarget>();
        Assert.InRange(target.transform.position.y, -0.4f, -0.3f);
        // Step 1 is expected to sink the target from about -0.35 to about -3.95 within 2 s.
        target.Step = 1;
        Play.Run(null, null, "wait 2");
        Assert.InRange(target.transform.position.y, -4f, -3.9f);
    }
}
