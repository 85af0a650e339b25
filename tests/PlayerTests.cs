/*
 * Each test starts a fresh game through Play, which seeds Unity's random state and starts a host
 * that writes to its own output. The test then drives the game with typed host commands such as
 * hold, wait, turn, key, click and ui, and checks singletons or private fields read through
 * Play.Field. Covered here are the player's movement, jumping, ladder, health, lift, music, pause
 * and settings, compass, map, hunger and the turning model. The assembly turns off parallel test
 * runs, so these singletons are never shared by two tests at once. Many checks depend on exact
 * waits in seconds, so changing a wait changes which state the test sees.
 */
using UnityEngine;
using Xunit;

/// <summary>Jobs 1, 2, 19-21, 23-26: player, health, lift, settings, compass, map, hunger, hp counter, model.</summary>
public class PlayerTests
{
    /// <summary>
    /// Read again on each use, so it always gives the position after the latest command.
    /// </summary>
    static Vector3 Position => Play.Player.position;

    /// <summary>
    /// The keys string goes to the host's hold command as it stands. Speed is the returned distance
    /// divided by 0.5 s; for example 2.0 to 2.2 units means about 4.0 to 4.4 units per second.
    /// </summary>
    static float Walk(Play play, string keys)
    {
        Vector3 start = Position;
        play.Run("hold " + keys + " 0.5");
        return (Position - start).magnitude;
    }

    [Fact]
    public void ThePlayerWalksTurnsAndLooksAtTheSetSpeeds()
    {
        // Turn arguments are relative yaw and pitch in degrees, so 135 turns the player from the
        // start heading to a yaw of 135.
        var play = new Play().Run("turn 135 0");
        Assert.Equal(135, Play.Player.eulerAngles.y, 1);
        // At 135 degrees the forward direction is about (0.707, -0.707). After at least 2.0 units
        // of walking, x has gone past 1.4 and z below -1.4, which the next line checks.
        Assert.InRange(Walk(play, "W"), 2.0f, 2.2f);
        Assert.True(Position.x > 1.4f && Position.z < -1.4f);
        // With LeftControl held the player covers 3.0 to 3.3 units in half a second, about 6.0 to
        // 6.6 per second. With LeftShift it covers 1.0 to 1.1 units, and walking back with S
        // covers 1.2 to 1.35.
        Assert.InRange(Walk(play, "W+LeftControl"), 3.0f, 3.3f);
        Assert.InRange(Walk(play, "W+LeftShift"), 1.0f, 1.1f);
        Assert.InRange(Walk(play, "S"), 1.2f, 1.35f);
        // A vertical turn of 30 stores a pitch of -30, which Unity reports as 330. The next -200
        // would reach 170, but the pitch stops at 80.
        play.Run("turn 0 30");
        Assert.Equal(330, PlayerController.singleton.playerCameraParent.localEulerAngles.x, 1);
        play.Run("turn 0 -200");
        Assert.Equal(80, PlayerController.singleton.playerCameraParent.localEulerAngles.x, 1);
        // After E is pressed, holding W moves the player no distance at all, to three decimals.
        play.Run("key E");
        Assert.Equal(0, Walk(play, "W"), 3);
    }

    [Fact]
    public void SpaceJumpsOnlyFromTheGroundAndAfterTheCooldown()
    {
        // The first jump comes after 0.2 s on the ground and rises above 0.8. A second press while
        // still in the air must not push y to 1.2 or above.
        var play = new Play().Run("wait 0.2", "hold Space 0.1", "wait 0.2");
        Assert.True(Position.y > 0.8f);
        play.Run("hold Space 0.1", "wait 0.2");
        Assert.True(Position.y < 1.2f);
        play.Run("wait 0.16");
        Assert.Equal(0, Position.y, 2);
        // Right after landing, a 0.05 s press does not lift the player. After another 0.2 s the
        // cooldown is over and a press lifts the player above 0.4.
        play.Run("hold Space 0.05", "wait 0.1");
        Assert.Equal(0, Position.y, 2);
        play.Run("wait 0.2", "hold Space 0.1", "wait 0.1");
        Assert.True(Position.y > 0.4f);
    }

    [Fact]
    public void InsideTheLadderWClimbsAndLettingGoSlidesDown()
    {
        var play = new Play();
        // Starting at this point puts the player inside the ladder, so holding W climbs instead of
        // walking.
        Play.Player.position = new Vector3(6, 0, 5.5f);
        play.Run("wait 0.1", "hold W 0.5");
        Assert.True(Position.y > 0.8f);
        play.Run("hold W 4");
        // Four more seconds of W must still leave y plus 1.8 below 6.4, so the climb stops before
        // that height.
        Assert.True(Position.y + 1.8f < 6.4f);
        play.Run("wait 3");
        Assert.Equal(0, Position.y, 2);
    }

    [Fact]
    public void DamageRegenerationDeathAndRespawn()
    {
        var play = new Play();
        PlayerHealth health = PlayerHealth.singleton;
        // 50 damage out of 100 hp shows 50 in bold and scales the bar to 0.5.
        health.GetDamage(50, PlayerHealth.DamageType.Damage);
        Assert.Contains("<b>50</b>", health.Hptext.text);
        Assert.Equal(0.5f, health.HPbar.rectTransform.localScale.x, 3);
        // After 2.6 s of waiting, regeneration has added exactly one hp, from 50 to 51.
        play.Run("wait 2.6");
        Assert.Equal(51, health.hp);
        // 70 damage on 51 hp stops at 0 rather than -19 and opens the death menu. One second later
        // time is stopped.
        health.GetDamage(70, PlayerHealth.DamageType.Damage);
        Assert.Equal(0, health.hp);
        Assert.True(health.DeathMenu.activeSelf);
        play.Run("wait 1");
        Assert.Equal(0, Time.timeScale);
        // The Respawn button replaces the PlayerHealth singleton with a new object at full hp and
        // restores time. The host must have logged no errors.
        play.Run("ui PlayerHealth.Respawn", "wait 0.1");
        Assert.NotSame(health, PlayerHealth.singleton);
        Assert.Equal(100, PlayerHealth.singleton.hp);
        Assert.Equal(1, Time.timeScale);
        Assert.Empty(play.Host.Errors);
    }

    /// <summary>
    /// Each row pairs an hp out of 100 with the band that GetCondition must return. For example 81
    /// still gives 0, 70 gives 1, and 40 and 34 share band 3.
    /// </summary>
    [Theory]
    [InlineData(100, 0)]
    [InlineData(81, 0)]
    [InlineData(80, 5)]
    [InlineData(70, 1)]
    [InlineData(50, 2)]
    [InlineData(40, 3)]
    [InlineData(34, 3)]
    [InlineData(30, 5)]
    [InlineData(20, 4)]
    [InlineData(10, 5)]
    public void HealthBandsFollowFractionsOfMaxHp(int hp, int band)
    {
        // The Play object is not kept; building it sets up the scene and its singletons.
        new Play();
        PlayerHealth.singleton.hp = hp;
        Assert.Equal(band, PlayerHealth.singleton.GetCondition());
    }

    [Fact]
    public void HealingStopsAtMaxHpAndSprintingRegeneratesSlowest()
    {
        var play = new Play();
        PlayerHealth health = PlayerHealth.singleton;
        health.GetDamage(50, PlayerHealth.DamageType.Damage);
        // LeftControl is held through the whole wait, so regeneration runs in its sprinting state.
        // CurrentTimeHeal must then read 10.
        Input.SetKey(KeyCode.LeftControl, true);
        play.Run("wait 3");
        Input.SetKey(KeyCode.LeftControl, false);
        Assert.Equal(10, health.CurrentTimeHeal);
        // Healing 80 on 50 hp stops at the maximum of 100 instead of 130, and the bar returns to
        // full scale.
        health.Heal(80);
        Assert.Equal(100, health.hp);
        Assert.Equal(1, health.HPbar.rectTransform.localScale.x, 3);
    }

    [Fact]
    public void TheLiftCarriesThePlayerUpOutOfTheBunkerAndBackDown()
    {
        // Turning round and walking for 1.6 s brings the player onto the lift. While it moves, the
        // player is parented to the lift object and cannot jump.
        var play = new Play().Run("turn 180 0", "hold W 1.6");
        Assert.True(Lift.singleton.moving);
        Assert.Same(Lift.singleton.LiftObject, Play.Player.parent);
        Assert.False(PlayerController.singleton.ableToJump);
        // After 1.1 s the lift has stopped at the surface height of 6.4 and let the player go, so
        // the player now counts as out of the bunker.
        play.Run("wait 1.1");
        Assert.False(Lift.singleton.moving);
        Assert.Null(Play.Player.parent);
        Assert.False(Lift.singleton.IsInBunker);
        Assert.Equal(6.4f, Position.y, 1);
        // Walking on a little does not lower the player, so the lift does not take the player back
        // down on its own.
        play.Run("hold W 0.5", "wait 0.2");
        Assert.Equal(6.4f, Position.y, 1);
        // Turning back and stepping onto the lift for 0.6 s carries the player down to y 0 within
        // 1.2 s.
        play.Run("turn 180 0", "hold W 0.6", "wait 1.2");
        Assert.True(Lift.singleton.IsInBunker);
        Assert.Equal(0, Position.y, 1);
    }

    [Fact]
    public void TheMusicRestartsEvery140RealSeconds()
    {
        var play = new Play().Run("key E");
        // MusicPlayer is a private field on the lift. Its playCount goes from 1 to 2 only between
        // 139.5 s and 140.5 s.
        AudioSource music = Play.Field<AudioSource>(Lift.singleton, "MusicPlayer");
        Assert.Equal(1, music.playCount);
        play.Run("wait 139.5");
        Assert.Equal(1, music.playCount);
        play.Run("wait 1");
        Assert.Equal(2, music.playCount);
    }

    [Fact]
    public void EscapePausesAndClosesWhatIsOpenThenResumes()
    {
        // Click 1 opens the vendor, and Escape then closes it, shows the pause menu and sets the
        // time scale to 0.
        var play = new Play().Run("click 1", "key Escape");
        Assert.True(Settings.singleton.pause);
        Assert.True(Settings.singleton.PauseMenuObject.activeSelf);
        Assert.False(VendorManager.singleton.opened);
        Assert.Equal(0, Time.timeScale);
        play.Run("ui Settings.OpenSettings");
        Assert.True(Settings.singleton.opened);
        Assert.True(Settings.singleton.Panel.activeSelf);
        // Closing the settings panel goes back to the pause menu, not to the game. Only the second
        // Escape resumes.
        play.Run("ui Settings.CloseSettings");
        Assert.False(Settings.singleton.opened);
        Assert.True(Settings.singleton.PauseMenuObject.activeSelf);
        play.Run("key Escape");
        Assert.False(Settings.singleton.pause);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void TheSettingsSlidersAndTogglesTakeEffect()
    {
        // The zombie is placed only so the shadow toggles have a renderer to change.
        var play = new Play(2);
        ZombieHealth live = Zombies.Place(new Vector3(4, 0, -4));
        // The slider values give these results: sensitivity 8 is shown as "8" but stored as 0.5,
        // graphics 1 is quality level 1 labelled Low, view distance 300 becomes the far clip
        // plane, and volume 50 becomes -30 on the mixer's MusicVolume.
        play.Run("key Escape", "ui Settings.OpenSettings", "slider mouseSensitivitySlider 8", "slider GraphicsSlider 1", "slider distanceOfViewToggle 300", "slider VolumeSlider 50");
        Assert.Equal(0.5f, PlayerController.singleton.Sensitivity);
        Assert.Equal("8", Settings.singleton.mouseSensitivityText.text);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal("Low", Settings.singleton.GraphicsText.text);
        Assert.Equal(300, Camera.main.farClipPlane);
        Play.Field<UnityEngine.Audio.AudioMixerGroup>(Settings.singleton, "Mixer").audioMixer.GetFloat("MusicVolume", out float volume);
        Assert.Equal(-30, volume);
        // Toggles are found by their full label, so "toggle Post" is reported as a bad command
        // while "toggle Post processing" works. The last Escape and 0.3 s let the FPS text show 50
        // fps.
        play.Run("toggle Post", "toggle Post processing", "toggle Real", "toggle Real shadows", "toggle Music", "toggle FPS", "key Escape", "wait 0.3");
        Assert.False(Camera.main.GetComponent<UnityEngine.Rendering.PostProcessing.PostProcessVolume>().enabled);
        Assert.True(live.FakeShadow.activeSelf);
        Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, live.SkinComponents[0].shadowCastingMode);
        Assert.False(Camera.main.GetComponent<AudioListener>().enabled);
        Assert.Equal("50 fps", Settings.singleton.FPSText.text);
        Assert.Contains("bad command 'toggle Post'", play.Output.ToString());
        // F1 and F11 turn on running in the background and full screen. Quit from the pause menu
        // sets the host's Quit flag.
        play.Run("key F1", "key F11");
        Assert.True(Application.runInBackground);
        Assert.True(UnityEngine.Screen.fullScreen);
        play.Run("key Escape", "ui Settings.Quit");
        Assert.True(play.Host.Quit);
    }

    [Fact]
    public void TheCompassShowsTheArrowForTheHeading()
    {
        var play = new Play().Run("wait 0.1");
        // The compass keeps exactly one arrow of its private arrows array active. Heading 0 lights
        // arrow 0 and heading 90 lights arrow 12.
        GameObject[] arrows = Play.Field<GameObject[]>(Object.FindObjectOfType<Compass>(), "arrows");
        Assert.True(arrows[0].activeSelf);
        play.Run("turn 90 0", "wait 0.1");
        Assert.True(arrows[12].activeSelf);
        Assert.Single(arrows, a => a.activeSelf);
        // Turning -112 from 90 leaves a heading of -22, which is 338, and there arrow 1 must be
        // the only one lit.
        play.Run("turn -112 0", "wait 0.1");
        Assert.Single(arrows, a => a.activeSelf);
        Assert.True(arrows[1].activeSelf);
    }

    [Fact]
    public void TheMapRendersOnceIntoItsTexture()
    {
        // The map is built after E through its Create button. Afterwards its camera is switched
        // off, while its render texture and material stay in use.
        new Play().Run("key E", "ui Map.Create");
        Map map = Object.FindObjectOfType<Map>();
        Camera camera = Play.Field<Camera>(map, "mapCamera");
        Assert.False(camera.gameObject.activeSelf);
        Assert.Same(Play.Field<RenderTexture>(map, "renderTexture"), camera.targetTexture);
        Assert.Same(Play.Field<Material>(map, "mapMat"), map.GetComponent<MeshRenderer>().material);
    }

    [Fact]
    public void HungerFallsEvery100TicksAndTheHpCounterShowsTheHp()
    {
        var play = new Play();
        // At the start the counter shows 100 out of 100 in its rich-text form.
        Assert.Equal("hp <size=18>100</size>/100", Object.FindObjectOfType<HpManager>().text.text);
        // Hunger must still read 100 at 24.9 s and 99 at 25.1 s, so its first drop falls in that
        // window.
        play.Run("wait 24.9");
        Assert.Equal(100, Object.FindObjectOfType<Feed>().feed);
        play.Run("wait 0.2");
        Assert.Equal(99, Object.FindObjectOfType<Feed>().feed);
    }

    [Fact]
    public void DraggingTheMouseOverTheModelTurnsIt()
    {
        // Before E, a drag only prints that the model is off screen. After E, a drag of 30 turns
        // the model to a local yaw of 330, which is -30.
        var play = new Play().Run("mousedrag 30");
        Assert.Contains("the player's model is not on the screen", play.Output.ToString());
        play.Run("key E", "mousedrag 30");
        Assert.Equal(330, Inventory.singleton.playerViz.transform.localEulerAngles.y, 1);
    }
}
