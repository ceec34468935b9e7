// The host's part: "Main Scene", with the hierarchy that the scripts' fixed child paths need.
// Placeholders only: empty objects, box colliders, and texts and images for the UI.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public static partial class Scenes
{
    static void MainScene()
    {
        Add<BoxCollider>(Obj("Ground", null, new Vector3(0, -0.5f, 0), "Ground"), new { size = new Vector3(200, 1, 200) });

        var normalCanvas = Obj("NormalCanvas");
        normalCanvas.AddComponent<Canvas>();
        var healthBar = Obj("Health Bar", normalCanvas);
        healthBar.AddComponent<Image>();
        Add<TextMeshProUGUI>(Obj("Pick Up Text", normalCanvas, active: false), new { text = "Pick up (F)" });
        var ammoText = Obj("Ammo Text", normalCanvas).AddComponent<TextMeshProUGUI>();
        var scoreText = Obj("Score Text", normalCanvas, active: false);
        var scoreTMP = scoreText.AddComponent<TextMeshProUGUI>();
        var miniMap = Add<RawImage>(Obj("Mini Map", normalCanvas), new { enabled = false });
        var healthBarImage1 = Add<Image>(Obj("Health Bar Frame", normalCanvas), new { enabled = false });
        var healthBarImage2 = Add<Image>(Obj("Health Bar Back", normalCanvas), new { enabled = false });
        var skullIcon = Obj("Skull Icon", normalCanvas, active: false);
        skullIcon.AddComponent<Image>();
        var roundText = Add<TextMeshProUGUI>(Obj("Round Text", normalCanvas), new { text = "1" });

        var pauseCanvas = Obj("Pause Canvas", active: false);
        pauseCanvas.AddComponent<Canvas>();
        Add<TextMeshProUGUI>(Obj("Pause Buttons", pauseCanvas), new { text = "[Main Menu] [Quit]" });
        var deathCanvas = Obj("Death Canvas", active: false);
        deathCanvas.AddComponent<Canvas>();
        var board = Obj("Scoreboard", deathCanvas);
        foreach (var line in new[] { "Round", "Kills", "Score", "Shots Fired" }) Obj(line, board).AddComponent<TextMeshProUGUI>();
        var versionText = Obj("Version Text");
        Add<TextMeshProUGUI>(versionText, new { text = "version" });
        var clueText = Obj("Clue Text", active: false);
        Add<TextMeshProUGUI>(clueText, new { text = "clue" });

        var blood = GameObject.Prefab("Blood");
        blood.AddComponent<ParticleSystem>();

        // The held gun and the gun lying on the ground, each the other's prefab.
        var weapon = GameObject.Prefab("M16");
        var groundGun = GameObject.Prefab("M16 (Ground)");
        Obj("Gun Model", weapon);
        var muzzle = Obj("Muzzle", weapon);
        Obj("Flash", muzzle).AddComponent<ParticleSystem>();
        Obj("Smoke", muzzle).AddComponent<ParticleSystem>();
        Add<GunShooting>(weapon, new
        {
            roundsLeft = 30, ammoLeft = 120, defaultDamage = 25, range = 300, reloadTime = 1.5, aimingPrecision = 0.002,
            hipFirePrecison = 0.01, camShakeIntensity = -0.2, magSize = 30, startAmmo = 120, headShotMult = 4, bodyShotMult = 1,
            leftArmShotMult = 0.75, rightArmShotMult = 0.75, leftLegShotMult = 0.75, rightLegShotMult = 0.75, fireRateNum = 100,
            groundGun, text = ammoText, audioSrc = weapon.AddComponent<AudioSource>(), gunShotSound = new AudioClip("Gun Shot"),
            scoreText, scoreTMP, bloodEffect = blood,
        });
        GroundGun(groundGun, false, weapon);

        var everything = Obj("Everything");
        var gameObjects = Obj("GameObjects", everything);
        var player = Obj("Player", gameObjects, new Vector3(0, 0.5f, 0), "Player");
        var charController = Add<CharacterController>(player, new { radius = 0.3, height = 1 });
        var rig = Obj("Duck Rig", player);
        var controller = Obj("{Duck Controller}", rig);
        var feet = Obj("Feet", controller, new Vector3(0, -0.4f, 0));
        var profile = new VolumeProfile
        {
            components = { new ChromaticAberration(), new Vignette(), new FilmGrain(), new MotionBlur(), new DepthOfField(), new ColorAdjustments() },
        };
        Add<Volume>(Obj("Global Volume", controller), new { profile });
        var duck = Obj("Duck", rig);
        var model = Obj("Duck Model", duck);
        Add<Animator>(model, new
        {
            clips = new List<AnimationClip>
            {
                new AnimationClip("Running", 0.4f, true, 0, new AnimationEvent(0.2f, "DuckStep")),
                new AnimationClip("Reloading", 1.5f, false, 1, new AnimationEvent(1.5f, "FinishReloading")),
            },
        });
        model.AddComponent<AnimationEventHandler>();
        var skin = model.AddComponent<SkinnedMeshRenderer>();
        var hand = Obj("Hand", model, new Vector3(0.2f, 0, -0.2f));
        var eyeGear = Obj("Eye Gear", duck, new Vector3(0, 0.3f, 0), active: false);
        eyeGear.AddComponent<MeshRenderer>();
        var gunHolder = Obj("Gun Holder", rig);
        var gunPosition = Obj("GunPosition", gunHolder);
        var headAnchor = Obj("Head Anchor", player, new Vector3(0, 0.7f, 0));
        Obj("Up Detector", headAnchor, new Vector3(0, 1, 0));
        Obj("Down Detector", headAnchor, new Vector3(0, -1, 0));
        var camera = Obj("Camera", headAnchor, new Vector3(0, 0.1f, -2.5f));
        camera.AddComponent<Camera>();
        var targetDirection = Obj("Target Direction", camera);
        var groundItems = Obj("Ground Items", gameObjects);
        GroundGun(Obj("M16 (Start)", groundItems, new Vector3(0, 0.3f, 2.5f)), true, weapon);

        var shop = Obj("Ammo Shop", Obj("Shop Stand", gameObjects, new Vector3(4, 1, 0)));
        Add<BoxCollider>(shop, new { isTrigger = true, size = new Vector3(3, 2, 3) });
        var priceCanvas = Obj("Price Canvas", shop, active: false);
        priceCanvas.AddComponent<Canvas>();
        Obj("Price Text", priceCanvas).AddComponent<TextMeshProUGUI>();
        Add<AmmoShop>(shop, new { canvas = priceCanvas, firstAmmoCost = 250, secondAmmoCost = 500, thirdAmmoCost = 750, fourthAmmoCost = 1000, fifthAmmoCost = 1250 });

        var clue = Obj("Clue", null, new Vector3(-5, 1, 0));
        Add<BoxCollider>(clue, new { isTrigger = true, size = new Vector3(2, 2, 2) });
        clue.AddComponent<ClueScript>();

        // The secret targets, four levels below EverythingScript, on an arc behind where the camera starts.
        var barn = Obj("Barn", Obj("Farm", Obj("Targets", everything)));
        var targets = new[] { 0, 20, -20, 40, -40 }.Select((angle, i) =>
        {
            var target = Obj($"L{i + 1}", barn, Quaternion.Euler(0, angle, 0) * new Vector3(0, 1.1f, -10));
            target.AddComponent<BoxCollider>();
            return target;
        }).ToArray();

        var plyrCtrl = controller.AddComponent<PlyrCtrl>();
        var everythingScript = Add<EverythingScript>(everything, new
        {
            gameObjectsEmpty = gameObjects, normalCanvas, pauseCanvas, deathCanvas, plyrCtrl, plyrCharControl = charController,
            plyrSkinnedMeshRenderer = skin, lOne = targets[0], lTwo = targets[1], lThree = targets[2], lFour = targets[3],
            lFive = targets[4], clueText, versionText,
        });
        Set(plyrCtrl, new
        {
            isOnOff1 = true, canMove = true, pauseCameraSpeed = 2, rotateGun = true, playerEmptyObject = player, maxHealth = 100,
            groundGunParent = groundItems.transform, miniMap, healthBarImage1, healthBarImage2, bloodEffect = blood, everythingScript,
            eyeGear, healthBar, healthBonusAmount = 50, killPointsMult = 100, headPointsMult = 20, bodyPointsMult = 10, limbPointsMult = 5,
            currSpeed = 3, aimingSpeed = 1, shootingWalkSpeed = 1.5, reloadingWalkSpeed = 1.5, defaulSpeed = 3, jumpHeight = 1,
            gravity = -9.81, duckObject = duck, mouseSens = 2, headAnchor, groundCheckDistance = 0.2, gunHandObject = hand,
            gunHolderEmpty = gunHolder, gunPosition, skullIcon, playerFieldOfView = 60, aimingFieldOfView = 40, playerCamera = camera,
            targetDirectionObject = targetDirection, standingHoldingGunPriority = 4, runningHoldingGunPriority = 3,
            standingShootingGunPriority = 2, aimingGunPriority = 1, duckFootstep = new AudioClip("Duck Step"),
            feetAudioSrc = feet.AddComponent<AudioSource>(),
        });

        // Nine spawn points in front of where the camera starts: five near, four far.
        var enemiesEmpty = Obj("Enemies", gameObjects);
        for (int point = 0; point < 9; point++)
            Obj($"Spawn Point {point}", enemiesEmpty, point < 5 ? new Vector3(point * 4 - 8, 0, 12) : new Vector3((point - 5) * 6 - 9, 0, 20));

        var ammoStash = GameObject.Prefab("Ammo Stash");
        Add<BoxCollider>(ammoStash, new { isTrigger = true });
        Obj("Ammo Box", ammoStash).AddComponent<MeshRenderer>();
        Add<AmmoStash>(ammoStash, new { plusAmmoAmount = 30 });

        var bonus = GameObject.Prefab("Bonus");
        Add<BoxCollider>(bonus, new { isTrigger = true });
        Obj("Bonus Base", bonus);
        Obj("Pickup Particles", bonus, active: false).AddComponent<ParticleSystem>();
        var renders = new GameObject[4];
        foreach (var (kind, i) in new[] { "Max Ammo", "Medkit", "Insta Kill", "Double Points" }.Select((kind, i) => (kind, i)))
        {
            renders[i] = Obj(kind, bonus, active: false);
            renders[i].AddComponent<MeshRenderer>();
        }
        Add<BonusesScript>(bonus, new { lifetime = 30, bonusesAmount = 3, bonusesRenders = renders });

        Add<GameObjects>(gameObjects, new
        {
            roundText, farmerPrefab = Farmer("Farmer", bonus, ammoStash), farmerSPrefab = Farmer("FarmerS", bonus, ammoStash), enemiesEmpty,
            secondsBetweenRounds = 10, firstRoundSpawnAmount = 3, roundOverride = new[] { 0 },
        });
    }

    /// <summary>A farmer prefab: model with the hit boxes at the depths the scripts climb, health bar, feet and voice.</summary>
    static GameObject Farmer(string name, GameObject bonus, GameObject ammoStash)
    {
        var farmer = GameObject.Prefab(name);
        var model = Obj("Model", farmer);
        Add<Animator>(model, new
        {
            clips = new List<AnimationClip>
            {
                new AnimationClip("IsDead", 1.5f, false, 0, new AnimationEvent(1.5f, "FarmerDeath")),
                new AnimationClip("Win", 2f, true, 0),
                new AnimationClip("Attacking", 1.2f, true, 0, new AnimationEvent(0.4f, "StartMeleeAttack"), new AnimationEvent(0.8f, "FinishMeleeAttack")),
                new AnimationClip("Running", 0.6f, true, 0, new AnimationEvent(0.3f, "FarmerStep")),
            },
        });
        model.AddComponent<AnimationEventHandler>();
        var hips = Obj("Hips", Obj("Armature", model), new Vector3(0, 0.9f, 0));
        var spine = HitBox("Spine", hips, new Vector3(0, 0.35f, 0), "HB Body", new Vector3(0.5f, 0.7f, 0.3f));
        var chest = Obj("Chest", spine, new Vector3(0, 0.3f, 0));
        HitBox("Head", Obj("Neck", chest, new Vector3(0, 0.15f, 0)), new Vector3(0, 0.1f, 0), "HB Head", new Vector3(0.3f, 0.3f, 0.3f));
        foreach (var (side, x) in new[] { ("Left", -1), ("Right", 1) })
        {
            var upperArm = Obj($"Upper Arm {side}", Obj($"Shoulder {side}", chest, new Vector3(0.35f * x, 0, 0)), new Vector3(0, -0.15f, 0));
            HitBox($"Forearm {side}", upperArm, new Vector3(0, -0.3f, 0), $"HB {side} Arm", new Vector3(0.15f, 0.5f, 0.15f));
            HitBox($"Shin {side}", Obj($"Thigh {side}", hips, new Vector3(0.13f * x, 0, 0)), new Vector3(0, -0.45f, 0), $"HB {side} Leg", new Vector3(0.2f, 0.9f, 0.2f));
        }
        var healthBar = Obj("Health Bar", farmer, new Vector3(0, 2.2f, 0), active: false);
        Obj("Green Bar", healthBar).transform.localScale = new Vector3(0.5f, 0.1f, 0.02f);
        farmer.AddComponent<NavMeshAgent>();
        Add<FarmerType1>(farmer, new
        {
            ammoStashDropChanceOneInNum = 4, bonusDropChanceOneInNum = 10, Bonus = bonus, ammoStash, defaultHealth = 100, damage = 10,
            speedMin = 1.5, speedMax = 2.5, attackDistance = 1.5, feetSrc = Obj("Farmer Feet", farmer).AddComponent<AudioSource>(),
            headSrc = Obj("Farmer Voice", farmer).AddComponent<AudioSource>(), footsteps = new[] { new AudioClip("Farmer Step") },
            attacks = new[] { new AudioClip("Farmer Attack") },
        });
        return farmer;
    }

    static GameObject HitBox(string name, GameObject parent, Vector3 at, string tag, Vector3 size)
    {
        var box = Obj(name, parent, at, tag);
        Add<BoxCollider>(box, new { size });
        return box;
    }

    /// <summary>A gun lying on the ground: the pick-up trigger, and the model that its ground check starts from.</summary>
    static void GroundGun(GameObject gun, bool startGun, GameObject weapon)
    {
        Obj("Gun Model", gun);
        Add<BoxCollider>(gun, new { isTrigger = true, size = new Vector3(1.5f, 1.5f, 1.5f) });
        Add<PickableItem>(gun, new { startGun, groundCheckDistance = 0.3, roundsLeftGround = 30, ammoLeftGround = 120, weapon });
    }
}
