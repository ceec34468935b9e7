/*
 * Shoots the five range targets in a given order, upright or upside down, and checks what each
 * order latches on the gun and player. Only L1 to L5 in order, shot upside down, turn on fireRange
 * and farmerS.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TargetTests : Play
{
    /// <summary>
    /// Each call starts a fresh game with spawning off, flips the view if asked, and shoots each
    /// named target, which must go inactive.
    /// </summary>
    void ShootTargets(bool upsideDown, params string[] names)
    {
        Start();
        PickUpGun();
        Rounds.spawningFarmers = false;
        if (upsideDown) Run("1 MouseY=-90", "1");
        Assert.Equal(!upsideDown, Player.isNormal);
        foreach (var target in names.Select(GameObject.Find))
        {
            AimAt(target.transform.position);
            Run("1 Aim Fire", "7");
            Assert.False(target.activeSelf);
        }
        Run("1");
    }

    [Fact]
    public void J21_TargetsShotInOrderUpsideDownMakeThePlayerFarmerS()
    {
        ShootTargets(true, "L1", "L2", "L3", "L4", "L5");
        // The latch also shows the player's eye gear and makes the next spawns include a FarmerS.
        Assert.True(Gun.fireRange && Player.farmerS);
        Assert.True(Player.eyeGear.activeSelf);
        Rounds.spawningFarmers = true;
        RunUntil(() => Farmers().Count == 2, "10");
        Assert.Equal(new[] { "Farmer(Clone)", "FarmerS(Clone)" }, Farmers().Select(f => f.name).OrderBy(n => n));
    }

    [Fact]
    public void Targets_OutOfOrderOrUprightLatchNothing()
    {
        ShootTargets(true, "L2", "L1", "L3", "L4", "L5");
        // Out of order, the gun's fee field is still set, but nothing latches.
        Assert.True(GetField<bool>(Gun, "fee"));
        Assert.False(Gun.fireRange || Player.farmerS);

        ShootTargets(false, "L1", "L2", "L3", "L4", "L5");
        Assert.False(Gun.fireRange || Player.farmerS);
    }
}
