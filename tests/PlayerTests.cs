/*
 * Checks the player in the shooting range: firing and reloading, walking, looking, the weapon
 * turning after the view, jumping, peeking, crouching and sliding. Each step goes on from where
 * the previous one left off.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void GunFiresWhileBulletsLastLeavesTeamColouredHolesAndReloads()
    {
        // 31 clicks on a 30-round magazine: the last must fire nothing and leave the count at 0,
        // not -1.
        var screen = Play.Range(Enumerable.Repeat("Mouse0", 31).ToArray());
        Assert.Contains("[Ammo] 0 30", screen);
        Assert.DoesNotContain("[Ammo] -1 30", screen);
        var holes = GameObject.FindGameObjectsWithTag("bulletHole");
        Assert.Equal(30, holes.Length);
        Assert.All(holes, h => Assert.Equal(Play.Me.teamColor, h.GetComponent<SpriteRenderer>().color));
        Assert.Contains("[Ammo] 30 30", Play.Run(null, null, "R"));
    }

    [Fact]
    public void MovesLooksJumpsPeeksCrouchesAndSlides()
    {
        Play.Range("W for 1");
        var me = Play.Me.transform;
        // Walking forward moves along -z, so distance walked is the negative z.
        var walked = -me.position.z;
        Assert.InRange(walked, 3, 6);
        Play.Run(null, null, "MouseX=10");
        // One MouseX=10 step is expected to leave the body facing yaw 215.
        Assert.InRange(Vector3.Dot(me.forward, Quaternion.Euler(0, 215, 0) * Vector3.forward), 0.99f, 1.01f);
        var weapon = GameObject.Find("test/Camera/FPSCamera/Weapon").transform;
        Play.Run(null, null, "MouseX=10 for 0.5");
        // After 0.5 s the weapon must be close to the view but not yet aligned. After 2 s more it
        // must have caught up fully.
        Assert.InRange(Vector3.Dot(weapon.forward, weapon.parent.right), 0.99f, 0.9995f);
        Play.Run(null, null, "wait 2");
        Assert.InRange(Vector3.Dot(weapon.forward, weapon.parent.right), 0.9999f, 1.01f);
        Play.Run(null, null, "Space");
        Assert.True(me.position.y > 0);
        Play.Run(null, null, "Q for 0.5");
        Assert.True(Play.Me.Chest.localRotation.z > 0.1f);
        var start = me.position;
        Play.Run(null, null, "wait 1", "LeftControl W for 1");
        // Crouch-walking for a second must cover at least 0.5 but no more than half the first
        // walk.
        Assert.InRange(Vector3.Distance(start, me.position), 0.5f, walked / 2);
        Play.Run(null, null, "wait 0.5", "W LeftShift");
        Assert.True(me.GetComponent<PlayerSlidingAndCrouching>().isSliding);
        Assert.NotNull(GameObject.Find("SlideSound(Clone)"));
    }
}
