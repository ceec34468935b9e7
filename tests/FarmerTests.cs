/*
 * Drives the main scene frame by frame through the Play helpers to check rounds, farmers chasing
 * and hitting, hit-box damage and scoring, drops, and the player's death. Each test first calls
 * Start, which seeds Random with 1 so spawns and drop rolls repeat, and most then pick up the gun.
 * Input lines go through Run, waits go through RunUntil, and state is read through the helper
 * properties or set by reflection with SetField. ShootAt turns the camera onto a hit box with
 * mouse input and then fires with aim held. LoneFarmer stops spawning so the next steps deal with
 * one farmer.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FarmerTests : Play
{
    /// <summary>Shoots at the farmer's hit box with this tag, aiming down the sights.</summary>
    void ShootAt(FarmerType1 farmer, string tag)
    {
        // Part finds the first transform with this tag in the farmer's tree, and AimAt sends mouse
        // frames until the view is within 0.1 degrees of it.
        AimAt(Part(farmer.transform, tag).position);
        // Aim and fire are held for one frame, then seven more frames run before the caller reads
        // the result.
        Run("1 Aim Fire", "7");
    }

    /// <summary>The one farmer of the round, with spawning stopped behind it.</summary>
    FarmerType1 LoneFarmer()
    {
        // Single throws when there are zero farmers or more than one, so the test fails unless
        // exactly one has spawned by now.
        Rounds.spawningFarmers = false;
        return Farmers().Single();
    }

    [Fact]
    public void J4_AKilledRoundRefillsHealthShowsTheNextNumberThenSpawnsTheNext()
    {
        Start();
        PickUpGun();
        var rounds = Rounds;
        rounds.roundOverride = new[] { 0, 2 };
        // This is the number of farmers the first round spawns in all. For example, with
        // firstRoundSpawnAmount 3 and spawnAmountMult 2, the round ends after 6 spawns with none
        // left standing.
        int quota = rounds.firstRoundSpawnAmount * rounds.spawnAmountMult;
        // The condition runs between steps of 30 frames. It head-shoots each living farmer and
        // sets health to 50, so health can only read 100 at the end if the round's end refilled it
        // during the last step. The round's end returns true before the 50 is set again.
        RunUntil(() =>
        {
            if (rounds.currFarmSpawns == quota && rounds.spawnedFarmers == 0) return true;
            foreach (var farmer in Farmers().Where(f => f.currentHealth > 0)) ShootAt(farmer, "HB Head");
            Player.currentHealth = 50;
            return false;
        }, "30");
        Assert.Equal(100, Player.currentHealth);
        // After 70 more frames the round banner shows the next number.
        Run("70");
        Assert.True(Shows("text Round Text: \"2\""));

        // Round 2 is listed in roundOverride: it spawns no farmer and ends, and round 3 follows.
        Run("600");
        Assert.Equal(2, rounds.currentRound);
        Assert.Empty(Farmers());
        Run("600");
        Assert.Equal(3, rounds.currentRound);
        quota = rounds.firstRoundSpawnAmount * rounds.spawnAmountMult;
        // Round 3 spawns the same quota as the first round, and by then the banner is hidden.
        RunUntil(() => rounds.currFarmSpawns == quota, "60");
        Assert.Equal(quota, Farmers().Count);
        Assert.False(Shows("Round Text"));
    }

    [Fact]
    public void J5_AFarmerChasesHitsOncePerSwingShowsItsBarDiesAndDrops()
    {
        Start();
        PickUpGun();
        var farmer = LoneFarmer();
        // The starting distance is taken so the chase can be measured: the farmer must close in by
        // more than 1 unit over 60 frames.
        float distance = DistanceToPlayer(farmer);
        Run("60");
        Assert.True(DistanceToPlayer(farmer) < distance - 1);
        // Single frames up to 1200 pin the first hit to an exact frame, so the swing timing below
        // can be counted from it.
        RunUntil(() => Player.tookDmgCheck == 1, "1", 1200);
        // No second hit comes within 60 frames, but one comes within 80, and two hits leave health
        // at 80.
        Run("60");
        Assert.Equal(1, Player.tookDmgCheck);
        Run("20");
        Assert.Equal(2, Player.tookDmgCheck);
        Assert.Equal(80, Player.currentHealth);

        // H turns on the HUD images (see J15), then the view is aimed at the farmer's head.
        Run("1 H");
        AimAt(Part(farmer.transform, "HB Head").position);
        Run("1");
        // Pointing at the farmer shows its empty health bar, turning 30 mouse units away hides it,
        // and aiming at a leg shows it again.
        Assert.True(farmer.healthBarEmpty.activeSelf);
        Run("1 MouseX=30", "1");
        Assert.False(farmer.healthBarEmpty.activeSelf);
        AimAt(Part(farmer.transform, "HB Left Leg").position);
        Run("1");
        Assert.True(farmer.healthBarEmpty.activeSelf);

        // Despite the names, with these two values both an ammo stash and a bonus are expected to
        // drop, as the last asserts check.
        SetField(farmer, "ammoStashDropChanceOneInNum", 1000000);
        SetField(farmer, "bonusDropChanceOneInNum", 1);
        ShootAt(farmer, "HB Head");
        // The killing shot scores 100 whatever part it hits, and 90 frames later the farmer is
        // destroyed. Unity's overloaded == makes a destroyed object equal null.
        Assert.Equal((1, 100f), (Player.farmersKilled, Player.score));
        Run("90");
        Assert.True(farmer == null);
        Assert.Equal(0, Rounds.spawnedFarmers);
        Assert.NotNull(GameObject.Find("Ammo Stash(Clone)"));
        Assert.NotNull(GameObject.Find("Bonus(Clone)"));
    }

    [Fact]
    public void HitBoxes_EachTagDamagesByItsMultiplierAndScoresWhileTheFarmerLives()
    {
        Start();
        PickUpGun();
        var farmer = LoneFarmer();
        Run("60");
        // Each tuple holds a tag, its damage and its points. Damage is 25 times the part's
        // multiplier: head 4 × 25 = 100, and limbs 0.75 × 25 = 18.75.
        foreach (var (tag, damage, points) in new[] { ("HB Body", 25f, 10f), ("HB Head", 100f, 20f), ("HB Left Arm", 18.75f, 5f),
                     ("HB Right Arm", 18.75f, 5f), ("HB Left Leg", 18.75f, 5f), ("HB Right Leg", 18.75f, 5f) })
        {
            // Health of 1000 keeps every shot from killing, so the drop in health is exactly that
            // hit's damage.
            farmer.currentHealth = 1000;
            float score = Player.score;
            ShootAt(farmer, tag);
            Assert.Equal((1000 - damage, score + points), (farmer.currentHealth, Player.score));
        }
        Assert.NotNull(GameObject.Find("Blood(Clone)"));

        // A wall between the gun and the farmer stops the shot.
        farmer.currentHealth = 1000;
        var body = Part(farmer.transform, "HB Body");
        AimAt(body.position);
        var wall = new GameObject("Wall");
        // The wall's collider sits halfway between the camera and the farmer's body, on the line
        // of fire.
        wall.AddComponent<BoxCollider>().transform.position = (GameObject.Find("Camera").transform.position + body.position) / 2;
        Run("1 Aim Fire", "7");
        Assert.Equal(1000f, farmer.currentHealth);
        Object.Destroy(wall);

        // A body hit of 25 kills a farmer at 20. The score is the earlier 50 (10 + 20 + 4 × 5)
        // plus 100 for the kill, giving 150.
        farmer.currentHealth = 20;
        ShootAt(farmer, "HB Body");
        Assert.Equal((1, 150f), (Player.farmersKilled, Player.score));
    }

    [Fact]
    public void J13_AnAmmoStashBlinksAndGoesOrAddsToTheReserve()
    {
        Start();
        PickUpGun();
        var farmer = LoneFarmer();
        // The first farmer is killed within 6 units and the player does not move, so its stash is
        // left to time out.
        RunUntil(() => DistanceToPlayer(farmer) < 6, "5");
        SetField(farmer, "ammoStashDropChanceOneInNum", 1000000);
        ShootAt(farmer, "HB Head");
        RunUntil(() => GameObject.Find("Ammo Stash(Clone)") != null, "1");
        var stash = GameObject.Find("Ammo Stash(Clone)");
        var box = stash.transform.GetChild(0).gameObject;
        // The stash's first child stays visible for 1795 frames after the drop and is hidden
        // within the next 10. The whole stash is gone within 300 more frames.
        Run("1795");
        Assert.True(box.activeSelf);
        Run("10");
        Assert.False(box.activeSelf);
        Run("300");
        Assert.True(stash == null);

        // Spawning is turned back on only until one new farmer exists, then LoneFarmer turns it
        // off again.
        Rounds.spawningFarmers = true;
        RunUntil(() => Farmers().Count == 1, "1");
        farmer = LoneFarmer();
        // The kill happens within 1.6 units so that the stash lies where the 30 frames of forward
        // walking below reach it; such a walk covers 1.5 units in J6.
        RunUntil(() => DistanceToPlayer(farmer) < 1.6f, "5");
        SetField(farmer, "ammoStashDropChanceOneInNum", 1000000);
        ShootAt(farmer, "HB Head");
        RunUntil(() => GameObject.Find("Ammo Stash(Clone)") != null, "1");
        stash = GameObject.Find("Ammo Stash(Clone)");
        Run("30 Vertical=1", "1");
        // Walking onto the stash raises the reserve from 120 to 150 and removes the stash.
        Assert.Equal(150, Gun.ammoLeft);
        Assert.True(stash == null);
    }

    [Fact]
    public void J14_BonusesGiveMaxAmmoHealthAndInstaKillThenBlinkAndVanish()
    {
        Start();
        PickUpGun();
        var farmer = LoneFarmer();
        // Bonuses are made directly here, so each type can be checked without rolling a farmer's
        // drop.
        GameObject Drop(int type, Vector3 at)
        {
            // As a farmer drops one: under spawn point 2, its type set before its Start.
            var bonus = Object.Instantiate(farmer.Bonus, at, Quaternion.identity, GameObject.Find("Enemies").transform.GetChild(2));
            bonus.GetComponent<BonusesScript>().bonusType = type;
            return bonus;
        }
        // This bonus lies far from the player and is never picked up; its drop time is kept to
        // time its blinking and removal.
        var leftAlone = Drop(1, new Vector3(20, 0.55f, -20));
        float dropped = Time.time;
        // Firing for 30 frames spends 5 rounds (see J8), so the max-ammo bonus has a magazine to
        // refill.
        Run("30 Fire", "1");
        Drop(1, PlayerBody.position);
        Run("1");
        // Bonus type 1 restores the magazine to 30 and the reserve to 120, and it leaves a reserve
        // of 150 unchanged.
        Assert.Equal((30, 120), (Gun.roundsLeft, Gun.ammoLeft));
        Gun.ammoLeft = 150;
        Drop(1, PlayerBody.position);
        Run("1");
        Assert.Equal(150, Gun.ammoLeft);
        // Bonus type 2 raises health from 60 to 100, and a second one takes it from 100 to 150.
        Player.currentHealth = 60;
        Drop(2, PlayerBody.position);
        Run("1");
        Assert.Equal(100, Player.currentHealth);
        Drop(2, PlayerBody.position);
        Run("1");
        Assert.Equal(150, Player.currentHealth);

        Drop(3, PlayerBody.position);
        Run("2");
        float instaKill = Time.time;
        Assert.True(Player.hasInstaKill && Shows("image Skull Icon"));
        // With insta-kill on, a leg shot that would do 18.75 leaves health at 0 and counts a kill.
        ShootAt(farmer, "HB Left Leg");
        Assert.Equal((0f, 1), (farmer.currentHealth, Player.farmersKilled));

        // Single frames up to 2000 track the far bonus: by 30.2 seconds after its drop its third
        // child's mesh is hidden.
        RunUntil(() => Time.time > dropped + 30.2f, "1", 2000);
        Assert.False(leftAlone.transform.GetChild(2).GetComponent<MeshRenderer>().enabled);
        // Insta-kill and its skull icon end 30 seconds after pickup, and the far bonus is
        // destroyed by 35.1 seconds after its drop.
        RunUntil(() => Time.time > instaKill + 30, "1");
        Assert.False(Player.hasInstaKill || Shows("Skull Icon"));
        RunUntil(() => Time.time > dropped + 35.1f, "1");
        Assert.True(leftAlone == null);
    }

    [Fact]
    public void J19_DeathShowsTheScoreboardFarmersCheerAndTheGunDrops()
    {
        Start();
        PickUpGun();
        // One shot is fired and the player then stands still until the farmers kill them, over
        // steps of 30 frames.
        Run("1 Fire", "7");
        RunUntil(() => Player.isDead, "30");
        Run("1");
        // The scoreboard shows round 1, no kills, one shot fired and the running total score,
        // while the ammo and version texts are hidden.
        Assert.True(Shows("text Round: \"Round:1\"") && Shows("text Kills: \"Kills:0\"") && Shows("text Shots Fired: \"ShotsFired:1\""));
        Assert.True(Shows($"text Score: \"Score:{Player.totalScore}\"") && Shows("Pause Buttons"));
        Assert.False(Shows("Ammo Text") || Shows("Version Text"));
        // Every farmer's animator has Win set, the gun lies on the ground as a clone, and the
        // player's controller and duck model are turned off.
        Assert.All(Farmers(), f => Assert.True(f.GetComponentInChildren<Animator>().GetBool("Win")));
        Assert.False(Player.hasGun);
        Assert.NotNull(GameObject.Find("M16 (Ground)(Clone)"));
        Assert.False(PlayerBody.GetComponent<CharacterController>().enabled);
        Assert.False(GameObject.Find("Duck Model").GetComponent<SkinnedMeshRenderer>().enabled);

        // The menu button passes through the loading scene, and 250 frames are enough to reach the
        // main menu (see J20).
        Run("1 click:GoMainMenu", "250");
        Assert.Equal("Main Menu", Engine.SceneName);
    }
}
