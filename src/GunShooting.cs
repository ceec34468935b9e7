/*
 * Handles one held gun. Each Update refreshes the ammo flags, the ammo text, the shot origin and
 * fireRateSecs, lets FireRange check the L1 to L5 sequence, and shows the score. ShootGun spends
 * one round and casts a spread ray. The nearest hit box tag decides which FarmerType1 loses
 * health, how much it loses and what score the player earns, unless a solid collider comes first.
 * Objects named L1 to L5 track whether they were shot in order. ReloadGun refills the magazine
 * from the reserve when the reload animation signals its end, hooked up in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GunShooting : MonoBehaviour
{
    [Header("GunSpecs")]
    public int roundsLeft = 30;
    public int ammoLeft = 120;
    public float damage;

    public float defaultDamage;
    [SerializeField] private float range;
    public float reloadTime;
    [SerializeField] private float aimingPrecision;
    [SerializeField] private float hipFirePrecison;

    public float camShakeIntensity;

    public int magSize;
    public int startAmmo;





    /// <summary>
    /// Combined with fireRateNum in MainUpdateCode to give fireRateSecs.
    /// </summary>
    private float fireRateNum2Secs = 1000f;


    /// <summary>
    /// Each multiplier scales damage for the hit box tag of the same body part in ShootGun.
    /// </summary>
    [Header("DamageMultipliers")]
    [SerializeField] private float headShotMult;
    [SerializeField] private float bodyShotMult;
    [SerializeField] private float leftArmShotMult;
    [SerializeField] private float rightArmShotMult;
    [SerializeField] private float leftLegShotMult;
    [SerializeField] private float rightLegShotMult;
    public bool magIsOut;
    public bool outOfAmmo;
    public bool isReloading;
    [SerializeField] private float fireRateNum;
    public float fireRateSecs;
    public bool hasMaxAmmo;

    [Header("Script")]
    [SerializeField] PlyrCtrl plyrCtrl;
    EverythingScript eS;

    [SerializeField] public GameObject groundGun;
    [SerializeField] private TextMeshProUGUI text;
    public bool fireRange;
    [SerializeField] private GameObject targetDirection;
    [SerializeField] private GameObject objectBulletSpawn;
    /// <summary>
    /// Overwritten on every hit box hit with the FarmerType1 found a fixed number of parents above
    /// that hit box.
    /// </summary>
    [SerializeField] private FarmerType1 hitFarmerScript;
    [SerializeField] private AudioSource audioSrc;
    [SerializeField] private AudioClip gunShotSound;
    [SerializeField] private GameObject scoreText;
    [SerializeField] private TextMeshProUGUI scoreTMP;
    public GameObject bloodEffect;

    public bool gettingDestroyed;


    private Vector3 bulletSpawn;
    private string lName;
    /// <summary>
    /// hitL1 to hitL5 form the in-order chain through L1 to L5, advanced only while
    /// plyrCtrl.isNormal is false; hitNL1 to hitNL4 record any hit on L1 to L4. fee is set once a
    /// later object is hit before an earlier one, and nothing here clears it.
    /// </summary>
    bool hitL1;
    bool hitL2;
    bool hitL3;
    bool hitL4;
    bool hitL5;
    bool hitNL1;
    bool hitNL2;
    bool hitNL3;
    bool hitNL4;
    bool fee;
    private float y;
    private Coroutine showScoreVar;
    private Coroutine bloodSelfD;
    public int timesShaken;

    /// <summary>
    /// Finds the player controller and the aim object by fixed parent and child paths, overriding
    /// inspector values; shots start at the aim object's position and travel along its forward
    /// axis.
    /// </summary>
    void StartCommands()
    {
        damage = defaultDamage;

        plyrCtrl = transform.parent.parent.parent.GetChild(0).GetComponent<PlyrCtrl>();
        targetDirection = transform.parent.parent.parent.parent.GetChild(1).GetChild(2).GetChild(0).gameObject;
        objectBulletSpawn = targetDirection;
    }

    void MainUpdateCode()
    {
        // Full only when the magazine holds magSize and the reserve equals startAmmo.
        if(roundsLeft == magSize && ammoLeft == startAmmo)
        {
            hasMaxAmmo = true;
        }
        else
        {
            hasMaxAmmo = false;
        }

        text.text = roundsLeft.ToString() + "/" + ammoLeft.ToString();

        // Only the reserve counts here: with a reserve of 0, outOfAmmo is set even if the magazine
        // is loaded, and ReloadGun does nothing while it is set.
        if (ammoLeft < 1)
        {
            outOfAmmo = true;
        }
        else
        {
            outOfAmmo = false;
        }

        // Setting this public flag destroys the gun; Destroy takes effect after the current frame,
        // so the lines below still run once.
        if (gettingDestroyed)
        {
            gettingDestroyed = false;
            Destroy(gameObject);
        }

        bulletSpawn = objectBulletSpawn.transform.position;

        // fireRateSecs works out to 10 / fireRateNum: 600 gives 1000 / 600 ≈ 1.667, then about
        // 0.0167 seconds. A fireRateNum of 0 gives infinity, since float division does not throw.
        y = fireRateNum2Secs / fireRateNum;
        fireRateSecs = y / 100;
    }

    /// <summary>
    /// Takes the missing rounds from the reserve; if the reserve is short, the magazine gets
    /// whatever was left. For example, magSize 30, roundsLeft 10 and ammoLeft 12 give ammoLeft -8,
    /// so roundsLeft becomes -8 + 30 = 22 and ammoLeft is clamped to 0. The outOfAmmo it reads
    /// comes from the last MainUpdateCode.
    /// </summary>
    void ReloadGun()
    {
        if (roundsLeft != magSize && !outOfAmmo)
        {
            
            ammoLeft -= magSize - roundsLeft;
            if (ammoLeft < 0)
            {
                roundsLeft = ammoLeft + magSize;
                ammoLeft = Mathf.Max(0, ammoLeft);
            }
            else
            {
                roundsLeft = magSize;
            }
            magIsOut = false;
        }
    }

    /// <summary>
    /// Waits one second, destroys the effect and ends; the loop never makes a second pass.
    /// </summary>
    private IEnumerator BloodSelfDestroy(GameObject instance)
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            Destroy(instance.gameObject);
            yield break;
        }
    }
    void BloodEffectSpawn(RaycastHit hitLimb)
    {
        // Parenting to the hit's transform keeps the effect on the part that was hit.
        GameObject instance = Instantiate(bloodEffect, hitLimb.transform);
        bloodSelfD = StartCoroutine(BloodSelfDestroy(instance));
    }

    /// <summary>
    /// Hides the score after two seconds and stops the coroutine held in showScoreVar, so that
    /// field must hold this coroutine's own handle.
    /// </summary>
    IEnumerator ShowScoreTime()
    {
        while (true)
        {
            yield return new WaitForSeconds(2);
            scoreText.SetActive(false);
            StopCoroutine(showScoreVar);
        }
    }

    /// <summary>
    /// Called every Update, so the score text stays active and is refreshed each frame.
    /// </summary>
    void ShowScore()
    {
        scoreText.SetActive(true);
        scoreTMP.text = plyrCtrl.score.ToString();
    }

    /// <summary>
    /// Turns fireRange on once L5 is reached in order with fee never set; nothing here turns it off
    /// again.
    /// </summary>
    public void FireRange()
    {
        if(hitL5 == true && fee == false)
        {
            fireRange = true;
        }
    }

    /// <summary>
    /// Each axis is uniform in [-deviation, deviation]. ShootGun adds this to a unit forward vector
    /// before normalizing, so 0.05 tilts the shot by up to about 3 degrees per axis.
    /// </summary>
    Vector3 GetRandomizedVector(float deviation)
    {
        float x = Random.Range(-deviation, deviation);
        float y = Random.Range(-deviation, deviation);
        float z = Random.Range(-deviation, deviation);
        return new Vector3(x, y, z);
    }

    /// <summary>
    /// Each call pitches the head anchor by shakeIntensity degrees and counts it in timesShaken,
    /// but only while plyrCtrl.isShooting is set.
    /// </summary>
    public void CameraShake(float shakeIntensity)
    {
        if(plyrCtrl.isShooting)
        {
            timesShaken++;
            plyrCtrl.headAnchor.transform.Rotate(shakeIntensity, 0, 0);
        }
    }
    public void ShootGun()
    {
        // The sound, shake, spread and raycast all happen only when a round is actually fired.
        if (roundsLeft > 0)
        {
            magIsOut = false;
            audioSrc.PlayOneShot(gunShotSound);
            roundsLeft--;
            CameraShake(camShakeIntensity);
            Vector3 desiredBulletSpread;
            if (plyrCtrl.isAiming)
            {
                desiredBulletSpread = GetRandomizedVector(aimingPrecision);
            }
            else
            {
                desiredBulletSpread = GetRandomizedVector(hipFirePrecison);
            }
            
            // RaycastAll returns hits in no guaranteed order, so they are sorted nearest first: the
            // nearest hit box takes the shot, and each branch breaks after one hit.
            RaycastHit[] raycastHit = Physics.RaycastAll(bulletSpawn, (targetDirection.transform.forward + desiredBulletSpread).normalized, range);
            System.Array.Sort(raycastHit, (a, b) => a.distance.CompareTo(b.distance));
            Debug.DrawRay(bulletSpawn, (targetDirection.transform.forward + desiredBulletSpread).normalized, Color.red, 10);
            for (int x = 0; x < raycastHit.Length; x++)
            {
                lName = raycastHit[x].collider.gameObject.name.ToString();
                
                // The number of parent steps from the hit box to FarmerType1 depends on the part:
                // seven for the head, four for the body, eight for the arms and five for the legs.
                // Changing the farmer's hierarchy changes these lookups.
                if (raycastHit[x].collider.gameObject.tag.Equals("HB Head"))
                {
                    hitFarmerScript = raycastHit[x].collider.gameObject.transform.parent.parent.parent.parent.parent.parent.parent.GetComponent<FarmerType1>();
                    // Insta-kill zeroes health and leaves the loop at once, with no score and no
                    // blood effect.
                    if (plyrCtrl.hasInstaKill)
                    {
                        hitFarmerScript.currentHealth = 0;
                        break;
                    }
                    // Damage is scaled by the part's multiplier, e.g. damage 20 with headShotMult
                    // 2 removes 40 health. Score is added only when the farmer survives the hit.
                    hitFarmerScript.currentHealth -= damage * headShotMult;
                    if (hitFarmerScript.currentHealth > 0)
                    {
                        plyrCtrl.score += plyrCtrl.headPointsMult;
                        plyrCtrl.totalScore += plyrCtrl.headPointsMult;
                    }
                    BloodEffectSpawn(raycastHit[x]);
                    break;
                }
                else if (raycastHit[x].collider.gameObject.tag.Equals("HB Body"))
                {
                    hitFarmerScript = raycastHit[x].collider.gameObject.transform.parent.parent.parent.parent.GetComponent<FarmerType1>();
                    if (plyrCtrl.hasInstaKill)
                    {
                        hitFarmerScript.currentHealth = 0;
                        break;
                    }
                    hitFarmerScript.currentHealth -= damage * bodyShotMult;
                    if (hitFarmerScript.currentHealth > 0)
                    {
                        plyrCtrl.score += plyrCtrl.bodyPointsMult;
                        plyrCtrl.totalScore += plyrCtrl.bodyPointsMult;
                    }
                    BloodEffectSpawn(raycastHit[x]);
                    break;
                }
                else if (raycastHit[x].collider.gameObject.tag.Equals("HB Left Arm"))
                {
                    hitFarmerScript = raycastHit[x].collider.gameObject.transform.parent.parent.parent.parent.parent.parent.parent.parent.GetComponent<FarmerType1>();
                    if (plyrCtrl.hasInstaKill)
                    {
                        hitFarmerScript.currentHealth = 0;
                        break;
                    }
                    hitFarmerScript.currentHealth -= damage * leftArmShotMult;
                    if (hitFarmerScript.currentHealth > 0)
                    {
                        plyrCtrl.score += plyrCtrl.limbPointsMult;
                        plyrCtrl.totalScore += plyrCtrl.limbPointsMult;
                    }
                    BloodEffectSpawn(raycastHit[x]);
                    break;
                }
                else if (raycastHit[x].collider.gameObject.tag.Equals("HB Right Arm"))
                {
                    hitFarmerScript = raycastHit[x].collider.gameObject.transform.parent.parent.parent.parent.parent.parent.parent.parent.GetComponent<FarmerType1>();
                    if (plyrCtrl.hasInstaKill)
                    {
                        hitFarmerScript.currentHealth = 0;
                        break;
                    }
                    hitFarmerScript.currentHealth -= damage * rightArmShotMult;
                    if (hitFarmerScript.currentHealth > 0)
                    {
                        plyrCtrl.score += plyrCtrl.limbPointsMult;
                        plyrCtrl.totalScore += plyrCtrl.limbPointsMult;
                    }
                    BloodEffectSpawn(raycastHit[x]);
                    break;
                }
                else if (raycastHit[x].collider.gameObject.tag.Equals("HB Left Leg"))
                {
                    hitFarmerScript = raycastHit[x].collider.gameObject.transform.parent.parent.parent.parent.parent.GetComponent<FarmerType1>();
                    if (plyrCtrl.hasInstaKill)
                    {
                        hitFarmerScript.currentHealth = 0;
                        break;
                    }
                    hitFarmerScript.currentHealth -= damage * leftLegShotMult;
                    if (hitFarmerScript.currentHealth > 0)
                    {
                        plyrCtrl.score += plyrCtrl.limbPointsMult;
                        plyrCtrl.totalScore += plyrCtrl.limbPointsMult;
                    }
                    BloodEffectSpawn(raycastHit[x]);
                    break;
                }
                else if (raycastHit[x].collider.gameObject.tag.Equals("HB Right Leg"))
                {
                    hitFarmerScript = raycastHit[x].collider.gameObject.transform.parent.parent.parent.parent.parent.GetComponent<FarmerType1>();
                    if (plyrCtrl.hasInstaKill)
                    {
                        hitFarmerScript.currentHealth = 0;
                        break;
                    }
                    hitFarmerScript.currentHealth -= damage * rightLegShotMult;
                    if (hitFarmerScript.currentHealth > 0)
                    {
                        plyrCtrl.score += plyrCtrl.limbPointsMult;
                        plyrCtrl.totalScore += plyrCtrl.limbPointsMult;
                    }
                    BloodEffectSpawn(raycastHit[x]);
                    break;
                }
                else
                {
                    // Not a hit box: the farmer is cleared, and an EverythingScript is looked up
                    // four parents above the collider. The empty catch swallows a failed climb,
                    // which leaves eS as it was after an earlier shot.
                    hitFarmerScript = null;
                    try {
                    eS = raycastHit[x].collider.gameObject.transform.parent.parent.parent.parent.gameObject.GetComponent<EverythingScript>();
                    }
                    catch{}
                    // Each named object is hidden when hit. hitNL records the hit whatever the
                    // mode, while hitL extends the in-order chain only if the previous hitL is set
                    // and plyrCtrl.isNormal is false.
                    if(lName == "L1")
                    {   
                        eS.lOne.SetActive(false);
                        hitNL1 = true;
                        if(plyrCtrl.isNormal == false)
                        {
                            hitL1 = true;
                        }
                    }
                    if(lName == "L2")
                    {
                        eS.lTwo.SetActive(false);
                        hitNL2 = true;
                        if(hitL1 == true && plyrCtrl.isNormal == false)
                        {
                            hitL2 = true;
                        }
                    }
                    if(lName == "L3" )
                    {
                        eS.lThree.SetActive(false);
                        hitNL3 = true;
                        if(hitL2 == true && plyrCtrl.isNormal == false)
                        {
                            hitL3 = true;
                        }
                    }
                    if(lName == "L4")
                    {
                        eS.lFour.SetActive(false);
                        hitNL4 = true;
                        if(hitL3 == true && plyrCtrl.isNormal == false)
                        {
                            hitL4 = true;
                        }
                    }
                    if(lName == "L5")
                    {
                        eS.lFive.SetActive(false);
                        if(hitL4 == true && plyrCtrl.isNormal == false)
                        {
                            hitL5 = true;
                        }
                    }
                    // fee problem fix
                    if(lName == "L2" || lName == "L3" || lName == "L4" || lName == "L5")
                    {
                        // Hitting L2 to L5 while L1 has no hit recorded at all sets fee, and the
                        // checks below do the same for L2 to L4. For example, with L1 then L3, at
                        // L3 neither hitL2 nor hitNL2 is set, so fee becomes true.
                        if(hitL1 == false && fee == false && hitNL1 == false)
                        {
                            fee = true;
                        }
                    }
                    if(lName == "L3" || lName == "L4" || lName == "L5")
                    {
                        if(hitL2 == false && fee == false && hitNL2 == false)
                        {
                            fee = true;
                        }
                    }
                    if(lName == "L4" || lName == "L5")
                    {
                        if(hitL3 == false && fee == false && hitNL3 == false)
                        {
                            fee = true;
                        }
                    }
                    if(lName == "L5")
                    {
                        if(hitL4 == false && fee == false && hitNL4 == false)
                        {
                            fee = true;
                        }
                    }
                    // Any other solid collider, such as a wall, stops the bullet; triggers and the
                    // player's own body do not.
                    if (!raycastHit[x].collider.isTrigger && raycastHit[x].collider.gameObject.tag != "Player")
                    {
                        break;
                    }
                }
            }
                
            
        }
        else
        {
            // An empty magazine sets magIsOut, which ReloadGun and the next fired round clear.
            magIsOut = true;
        }
    }
    void Awake()
    {
        // The handler sits at a fixed path among the gun's ancestors; if it is absent, ReloadGun
        // is never hooked to onFinishReload.
        AnimationEventHandler animationEventHandler = transform.parent.parent.parent.GetChild(1).GetChild(0).transform.GetComponent<AnimationEventHandler>();

        if (animationEventHandler == null)
            return;

        animationEventHandler.onFinishReload += ReloadGun;
    }
    void Start()
    {
        StartCommands();
    }

    void Update()
    {
        MainUpdateCode();
        FireRange();
        ShowScore();
    }
}
