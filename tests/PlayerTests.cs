/*
 * Checks the player in the main scene by feeding input lines through the Play helpers. The tests
 * cover walking, jumping and looking (inverted when upside down), picking up, firing, aiming,
 * reloading and dropping the gun, the ammo shop, HUD toggles, health effects, pause, the clue and
 * the pause buttons. Most tests start with Start and PickUpGun, then compare the screen text or
 * component state against fixed numbers.
 */
using System;
using UnityEngine;
using Xunit;

public class PlayerTests : Play
{
    /// <summary>
    /// Gives the compass angle of forward in degrees: 0 along +z, 90 along +x.
    /// </summary>
    static float Heading(Transform t) => MathF.Atan2(t.forward.x, t.forward.z) * Mathf.Rad2Deg;

    static Camera Camera => GameObject.Find("Camera").GetComponent<Camera>();

    [Fact]
    public void J6_WalkJumpAndLookInvertedUpsideDown()
    {
        Start();
        var start = PlayerBody.position;
        Run("30 Vertical=1");
        // 30 frames forward move 1.5 units, or 0.05 a frame, checked to two decimals.
        Assert.Equal(start.z + 1.5f, PlayerBody.position.z, 2);
        // A jump rises more than 0.5 within 15 frames and is back on the ground within 60 more.
        Run("1 Jump", "15");
        Assert.True(PlayerBody.position.y > start.y + 0.5f);
        Run("60");
        Assert.Equal(start.y, PlayerBody.position.y, 3);

        var camera = Camera.transform;
        // One frame of MouseX=10 turns the heading from 0 to 20, so the sensitivity is 2.
        Run("1 MouseX=10");
        Assert.Equal(20, Heading(camera), 1);
        // MouseY=-90 flips the view upside down, and the same mouse input then turns -20. The
        // expression wraps the difference into [-180, 180): 350 − 10 + 540 = 880, 880 % 360 = 160,
        // and 160 − 180 = −20.
        Run("1 MouseY=-90", "1");
        Assert.False(Player.isNormal);
        float heading = Heading(camera);
        Run("1 MouseX=10");
        Assert.Equal(-20, (Heading(camera) - heading + 540) % 360 - 180, 1);
    }

    [Fact]
    public void J7_PickUpTheStartGunWithFInsideItsTrigger()
    {
        Start();
        Run("32 Vertical=1", "1");
        // 32 frames of walking end inside the start gun's trigger, where the pick-up prompt shows.
        Assert.True(Shows("text Pick Up Text"));
        Run("1 F", "1");
        Assert.True(Player.hasGun);
        // A fresh gun holds 30 rounds with 120 in reserve.
        Assert.Equal((30, 120), (Gun.roundsLeft, Gun.ammoLeft));
        Assert.Null(GameObject.Find("M16 (Start)"));
        Assert.False(Shows("Pick Up Text"));
    }

    [Fact]
    public void J8_HoldingFireShootsAtTheGunsRate()
    {
        Start();
        PickUpGun();
        float pitch = Player.headAnchor.transform.localRotation.eulerAngles.x;
        Run("30 Fire");
        // 30 frames of held fire give 5 shots, one per 6 frames, and the screen folds the repeated
        // sound into "(x5)".
        Assert.True(Shows("sound M16(Clone): Gun Shot (x5)"));
        Run("1");
        Assert.True(Shows("text Ammo Text: \"25/120\""));
        Assert.Equal(5, Player.shotsFiredNum);
        // The shots lower the head anchor's local x angle by 1 in total. Euler angles read in [0,
        // 360), so a start of 0 reads back as 359.
        Assert.Equal(pitch - 1 + 360, Player.headAnchor.transform.localRotation.eulerAngles.x, 2);
        Assert.True(GameObject.Find("Flash").GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void J9_AimingNarrowsTheViewAndSlowsWalking()
    {
        Start();
        PickUpGun();
        float z = PlayerBody.position.z;
        Run("30 Aim Vertical=1");
        // Aiming narrows the view to 40 and walks a third as fast: 0.5 units in 30 frames against
        // 1.5.
        Assert.Equal(40, Camera.fieldOfView);
        Assert.Equal(z + 0.5f, PlayerBody.position.z, 1);
        Assert.True(Player.animator.GetBool("AimGoForward"));
        // Two frames after aim is released the view is back at 60, and pressing G while aiming
        // also ends aiming.
        Run("1", "1");
        Assert.Equal(60, Camera.fieldOfView);
        Assert.False(Player.animator.GetBool("Aiming"));
        Run("1 Aim", "1 Aim G", "1");
        Assert.Equal(60, Camera.fieldOfView);
        Assert.False(Player.isAiming);
    }

    [Fact]
    public void J10_ReloadRefillsTheMagazineWhenItsAnimationEnds()
    {
        Start();
        PickUpGun();
        // 60 frames after R the magazine still holds 25, and by 40 more it is full at 30 with 5
        // taken from the reserve.
        Run("30 Fire", "1", "1 R", "60");
        Assert.Equal(25, Gun.roundsLeft);
        Run("40");
        Assert.Equal((30, 115), (Gun.roundsLeft, Gun.ammoLeft));
    }

    [Fact]
    public void Reload_TakesWhatTheReserveHasAndNeedsSome()
    {
        Start();
        PickUpGun();
        Run("30 Fire", "1");
        Gun.ammoLeft = 3;
        // A reserve of 3 moves all 3, so 25 becomes 28. With an empty reserve, a reload after one
        // more shot changes nothing.
        Run("1 R", "100");
        Assert.Equal((28, 0), (Gun.roundsLeft, Gun.ammoLeft));
        Run("1 Fire", "1", "1 R", "100");
        Assert.Equal((27, 0), (Gun.roundsLeft, Gun.ammoLeft));
    }

    [Fact]
    public void J11_DropWithGThenPickUpAgainWithItsCounts()
    {
        Start();
        PickUpGun();
        // G drops the gun, and after 60 frames it rests between 0.2 and 0.3 high with the pick-up
        // prompt shown.
        Run("30 Fire", "1", "1 G", "60");
        Assert.False(Player.hasGun);
        Assert.Equal(0, GameObject.Find("GunPosition").transform.childCount);
        var dropped = GameObject.Find("M16 (Ground)(Clone)").transform;
        Assert.InRange(dropped.position.y, 0.2f, 0.3f);
        Assert.True(Shows("text Pick Up Text"));
        Run("1 F", "1");
        // Picking the gun up again keeps the counts it was dropped with.
        Assert.Equal((25, 120), (Gun.roundsLeft, Gun.ammoLeft));
        // Dropping while fire is held stops shooting: the shot count stays fixed over the next 30
        // frames.
        Run("10 Fire", "1 Fire G", "1");
        int shots = Player.shotsFiredNum;
        Run("30");
        Assert.Equal(shots, Player.shotsFiredNum);
        Assert.False(Player.isShooting);
    }

    [Fact]
    public void J12_AmmoShopSellsRefillsAtTieredPrices()
    {
        Start();
        PickUpGun();
        // 80 frames walking right reach the shop's prompt.
        Run("30 Fire", "1", "80 Horizontal=1");
        Assert.True(Shows("text Price Text: \"Buy Ammo (F) ($250)\""));
        // A score equal to the price buys nothing, while 300 buys and leaves 50, so the score must
        // exceed the price. The next price is 500, and a score of 501 leaves 1.
        Player.score = 250;
        Run("1 F", "1");
        Assert.Equal(25, Gun.roundsLeft);
        Player.score = 300;
        Run("1 F", "1");
        Assert.Equal((30, 120, 50f), (Gun.roundsLeft, Gun.ammoLeft, Player.score));
        Assert.False(Shows("Price Text"));

        Run("30 Fire", "1");
        Assert.True(Shows("text Price Text: \"Buy Ammo (F) ($500)\""));
        Player.score = 501;
        Run("1 F", "1");
        Assert.Equal((30, 1f), (Gun.roundsLeft, Player.score));

        // With a full magazine and a reserve of 150, holding F for six frames takes 750 from a
        // score of 2000.
        Gun.ammoLeft = 150;
        Player.score = 2000;
        Run("1", "6 F", "1");
        Assert.Equal(1250f, Player.score);
    }

    [Fact]
    public void J15_HTogglesTheMinimapAndHealthBarImages()
    {
        Start();
        // H shows the minimap and both health bar images, and a second H hides them.
        Assert.False(Shows("Mini Map"));
        Run("1 H");
        Assert.True(Shows("raw image Mini Map") && Shows("image Health Bar Frame") && Shows("image Health Bar Back"));
        Run("1", "1 H");
        Assert.False(Shows("Mini Map") || Shows("Health Bar Frame") || Shows("Health Bar Back"));
    }

    [Fact]
    public void J16_HealthShowsInTheBarTheEffectsAndBlood()
    {
        Start();
        Player.currentHealth = 50;
        Run("1");
        // At 50 health the bar fills to 0.50 and the effects take these values. Pausing raises
        // chromatic and grain to 1 and drops saturation to -100.
        Assert.True(Shows("image Health Bar: fill 0.50"));
        Assert.True(Shows("effects: chromatic 0.50, vignette 0.15, grain 0.75, blur 0.60, depth end 20.0, saturation 0"));
        // Raising tookDmgCheck as a hit would spawns blood, which is gone within 70 frames.
        Player.tookDmgCheck++;
        Run("1");
        Assert.NotNull(GameObject.Find("Blood(Clone)"));
        Run("70");
        Assert.Null(GameObject.Find("Blood(Clone)"));
        Run("1 Escape", "1");
        Assert.True(Shows("effects: chromatic 1.00, vignette 0.15, grain 1.00, blur 0.60, depth end 20.0, saturation -100"));
    }

    [Fact]
    public void J17_EscapePausesOrbitsAndUnpausesToTheSavedView()
    {
        Start();
        Run("1 MouseX=10");
        var anchor = Player.headAnchor.transform;
        var view = anchor.rotation;
        Run("1 Escape", "1");
        // Pausing sets the time scale to 0, shows the buttons and a free cursor, and hides the
        // health bar.
        Assert.Equal(0, Time.timeScale);
        Assert.True(Shows("text Pause Buttons") && Shows("cursor visible, none"));
        Assert.False(Shows("Health Bar"));
        float time = Time.time;
        // Time.time does not advance while paused, yet the head anchor still turns away from the
        // saved view.
        Run("60");
        Assert.Equal(time, Time.time);
        Assert.True(anchor.rotation != view);
        // Unpausing restores the exact saved rotation, hides and locks the cursor, and shows the
        // health bar again.
        Run("1 Escape", "1");
        Assert.Equal(1, Time.timeScale);
        Assert.True(anchor.rotation == view);
        Assert.True(Shows("cursor hidden, locked") && Shows("image Health Bar"));
        Assert.False(Shows("Pause Buttons"));
    }

    [Fact]
    public void J18_WalkingIntoTheCluePausesWithItsTextUntilUnpaused()
    {
        Start();
        // 80 frames walking left reach the clue, which pauses the game, shows its text and
        // destroys the clue object.
        Run("80 Horizontal=-1", "1");
        Assert.True(Shows("text Clue Text: \"clue\""));
        Assert.Equal(0, Time.timeScale);
        Assert.Null(GameObject.Find("Clue"));
        Run("1 Escape", "1");
        Assert.False(Shows("Clue Text"));
        // Pausing and unpausing again does not bring the clue text back.
        Run("1 Escape", "1", "1 Escape", "1");
        Assert.False(Shows("Clue Text"));
    }

    [Fact]
    public void J20_PauseScreenButtonsGoToTheMenuOrQuit()
    {
        Start();
        // The pause screen's menu button loads the menu's loading scene, and that scene reaches
        // the main menu within 250 frames.
        Run("1 Escape", "1", "1 click:GoMainMenu");
        Assert.Equal("LoadingScreenToMenu", Engine.SceneName);
        Run("250");
        Assert.Equal("Main Menu", Engine.SceneName);

        Start();
        // QuitInGame sets the engine's quit request.
        Run("1 Escape", "1", "1 click:QuitInGame");
        Assert.True(Engine.QuitRequested);
    }
}
