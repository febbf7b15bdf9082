// The player, driven through the example's TrainScene: walking and sprinting on the carriage floor, crouch,
// mouse look (inverted too), damage with regeneration, falling out of the level, and death.
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PlayerTests : GameTest
{
    /// <summary>
    /// Every test's level reads default settings, so crouch is held, the look is not inverted, and
    /// the sensitivity is at its default.
    /// </summary>
    public PlayerTests() => SettingsSerialization.SaveSettingsData(SettingsSerialization.GetDefaultSettings());

    /// <summary>Holds an input axis for a while, then lets it go.</summary>
    internal static void HoldAxis(string axis, float value, float seconds)
    {
        // The axis is zeroed afterwards so it cannot leak into later steps.
        Rewired.ReInput.SetAxis(axis, value);
        Engine.Run(seconds);
        Rewired.ReInput.SetAxis(axis, 0f);
    }

    static Transform Camera => Player.instance.normalCamera.transform;

    /// <summary>The camera's pitch in degrees, positive when looking up.</summary>
    static float Pitch => -Mathf.DeltaAngle(0f, Camera.localEulerAngles.x);

    /// <summary>How far the view pitches while the mouse moves up for a third of a second and then settles.</summary>
    static float PitchOfALookUp()
    {
        // Pitch turns localEulerAngles.x (0 to 360) into a signed angle and flips it, because a
        // positive x looks down. For example, x = 350 gives DeltaAngle -10 and so a pitch of +10.
        // The extra half second lets the view settle before the change is measured.
        float before = Pitch;
        HoldAxis("Look Vertical", 0.5f, 0.33f);
        Engine.Run(0.5f);
        return Pitch - before;
    }

    [Fact]
    public void PlayerWalksCrouchesLooksAndDiesOfDamage()
    {
        Player player = StartLevel();
        var controller = player.GetComponent<CharacterController>();
        // Sprinting backwards for half a second moves z by -0.8 × 12 × 0.5 = -4.8, checked to one
        // decimal.
        Rewired.ReInput.HoldButton("Sprint");
        HoldAxis("Move Vertical", -1f, 0.5f);
        Rewired.ReInput.ReleaseButton("Sprint");
        Assert.Equal(-0.8f * 12f * 0.5f, player.transform.position.z, 1);
        Assert.Equal(0f, player.transform.position.y, 2);
        Assert.True(player.IsGrounded);

        // Crouch is held (the default setting): the view and the capsule go down, and up again on release.
        Transform cameraHolder = PlayerExtraMovement.instance.transform;
        // Holding crouch for a second lowers the camera holder to 0.6, the capsule to height 1 and
        // the head to 0.8. Releasing it returns them to 1.6 and 1.8.
        Rewired.ReInput.HoldButton("Crouch");
        Engine.Run(1f);
        Assert.True(PlayerExtraMovement.instance.isCrouching);
        Assert.Equal(0.6f, cameraHolder.localPosition.y, 3);
        Assert.Equal(1f, controller.height, 3);
        Assert.Equal(0.8f, player.headTransform.localPosition.y);
        Rewired.ReInput.ReleaseButton("Crouch");
        Engine.Run(1f);
        Assert.False(PlayerExtraMovement.instance.isCrouching);
        Assert.Equal(1.6f, cameraHolder.localPosition.y, 3);
        Assert.Equal(1.8f, controller.height, 3);

        // Half a second of horizontal look at 0.5, then settling, turns the player to 45°, checked
        // to the nearest degree.
        HoldAxis("Look Horizontal", 0.5f, 0.5f);
        Engine.Run(0.5f);
        Assert.Equal(45f, player.transform.eulerAngles.y, 0);
        Assert.InRange(PitchOfALookUp(), 10f, 40f);

        // A guard's bullet, fired at the player from 3 m ahead.
        var bullet = Object.FindObjectOfType<AssaultRifle>().projectilePrefab;
        Vector3 chest = player.centerOfBodyTransform.position;
        // The bullet is spawned 3 m in front of the chest and faces back along `-forward`, so it
        // flies straight into the player.
        Object.Instantiate(bullet, chest + player.transform.forward * 3f, Quaternion.LookRotation(-player.transform.forward));
        Engine.Run(0.2f);
        PlayerHealth health = player.playerHealthSystem;
        // One hit takes 25 health. It is still 75 after 4.5 more seconds, so regeneration has not
        // started yet. It then refills to 100 within the 6 s allowed.
        Assert.Equal(75f, health.dataForSave.currentHealth);
        Engine.Run(4.5f);
        Assert.Equal(75f, health.dataForSave.currentHealth);
        Engine.RunUntil(() => health.dataForSave.currentHealth == 100f, 6f);

        // The player falls into the kill volume under the train.
        var killZone = Add<BoxCollider>("UnderTheTrain", player.transform.position + Vector3.down * 3f);
        killZone.isTrigger = true;
        killZone.gameObject.AddComponent<PlayerKillTrigger>();
        player.transform.position = killZone.transform.position;
        Engine.Run(0.1f);
        Assert.True(GameOverMenu.Instance && GameManager.instance.IsPaused);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void InvertedLookTurnsTheViewTheOtherWayAsFar()
    {
        StartLevel();
        // The same look-up is measured before and after `invertY`. The second pitch must be the
        // negation of the first to one decimal, and the first must exceed 10° so the comparison is
        // not trivially near zero.
        float normal = PitchOfALookUp();
        GameManager.instance.invertY = true;
        float inverted = PitchOfALookUp();
        Assert.True(normal > 10f);
        Assert.Equal(-normal, inverted, 1);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void HeldCrouchStandsUpOnlyOnceThereIsHeadroom()
    {
        StartLevel();
        Rewired.ReInput.HoldButton("Crouch");
        Engine.Run(0.5f);
        Engine.Batch(() =>
        {
            // The 2×2 ceiling spans heights 1.3 to 1.7 over the origin. Standing at 1.8 would hit
            // it, while the crouched height of 1 fits.
            var ceiling = new GameObject("LowCeiling").AddComponent<BoxCollider>();
            ceiling.transform.position = new Vector3(0, 1.5f, 0);
            ceiling.size = new Vector3(2, 0.4f, 2);
        });
        Rewired.ReInput.ReleaseButton("Crouch");
        Engine.Run(0.5f);
        // Releasing crouch under the ceiling leaves the player crouched.
        Assert.True(PlayerExtraMovement.instance.isCrouching);

        // Walking backwards for a second carries the player out from under the ceiling, and the
        // released crouch then lets him stand.
        HoldAxis("Move Vertical", -1f, 1f);
        Engine.Run(0.5f);
        Assert.False(PlayerExtraMovement.instance.isCrouching);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void AJumpComesDownOntoTheFloorAgain()
    {
        Player player = StartLevel();
        Press("Jump");
        Engine.Run(0.3f);
        // Airborne 0.3 s after the jump. Within two more seconds he is grounded again and no more
        // than 0.2 above the floor.
        Assert.False(player.IsGrounded);
        Engine.Run(2f);
        Assert.True(player.IsGrounded, "the player lands again");
        Assert.InRange(player.transform.position.y, 0f, 0.2f);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void FallingOffTheCarriageReturnsThePlayerToTheLastSafePosition()
    {
        Player player = StartLevel();
        Rewired.ReInput.HoldButton("Sprint");
        Rewired.ReInput.SetAxis("Move Vertical", -1f);
        // Sprinting backwards carries the player off the carriage until he is 10 m below it. The
        // axis is zeroed before waiting, so he does not walk off again after being put back.
        Engine.RunUntil(() => player.transform.position.y < -10f, 10f);
        Rewired.ReInput.SetAxis("Move Vertical", 0f);
        Engine.RunUntil(() => player.transform.position.y > -1f, 5f);
        // The last safe position is the starting point at the origin, and the player is put back
        // there exactly.
        Assert.Equal(Vector3.zero, player.transform.position);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ABulletStopsAtCoverInsteadOfHittingThePlayerBehindIt()
    {
        Player player = StartLevel();
        player.transform.position = new Vector3(-6, 0, 4);
        var bullet = Object.FindObjectOfType<AssaultRifle>().projectilePrefab;
        // The shot starts 5 m behind the player along z at x = -6 and flies toward him along
        // `Vector3.back`.
        var shot = Object.Instantiate(bullet, new Vector3(-6, 1, 9), Quaternion.LookRotation(Vector3.back));
        Engine.Run(0.5f);
        // Unity's bool conversion is false once the shot is destroyed. The shot is gone within 0.5
        // s and health is still full, so it stopped before reaching him.
        Assert.False(shot);
        Assert.Equal(100f, player.playerHealthSystem.dataForSave.currentHealth);
        Assert.Empty(Debug.errors);
    }
}
