/*
 * Drives a third-person duck player each frame: it reads keyboard and mouse input, moves a
 * CharacterController, turns the duck model and a head anchor, handles gun reload, drop and
 * automatic fire, and maps health onto post-processing and UI. Update calls the helpers in a fixed
 * order, and Needs2GoFirst runs first to refresh the state the others share: player and feet
 * position, the held gun's script and particles, the death flag and the default speed.
 * RotateObject is reset at the start of every frame and then asked for gun-hand poses by several
 * steps, and the lowest priority seen in a frame picks the pose applied in the next one. Scene
 * objects are found by fixed child indices, and animation events for reload end and footsteps are
 * hooked up in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public class PlyrCtrl : MonoBehaviour
{
    private bool done2 = true;

    /// <summary>
    /// When false, GroundChecking and Jumping do nothing at all, so there is no gravity and no
    /// jump.
    /// </summary>
    [Header("ScriptControl")]
    [SerializeField]
    private bool isOnOff1;
    /// <summary>
    /// Gates only the horizontal CharacterController move; the movement vector is still computed
    /// and still drives animation and turning.
    /// </summary>
    [SerializeField]
    private bool canMove;
    /// <summary>
    /// While paused the head anchor turns by 0.1 times this value, in degrees each frame, around
    /// world up.
    /// </summary>
    [SerializeField]
    private float pauseCameraSpeed;
    /// <summary>
    /// RotateObject writes the gun-hand pose only when this is true; the priority bookkeeping runs
    /// either way.
    /// </summary>
    [SerializeField]
    private bool rotateGun;

    public bool canPickUpItem = false;
    public GameObject playerEmptyObject;
    public Animator animator;

    /// <summary>
    /// The health bar fills with currentHealth / maxHealth, but the effect formulas in
    /// UserInterfaceCode use currentHealth directly and are tuned to a 0..100 range.
    /// </summary>
    public float maxHealth = 100;

    [SerializeField]
    private GameObject groundGun;
    [SerializeField]
    private Transform groundGunParent;

    [SerializeField]
    private RawImage miniMap;

    [SerializeField]
    private Image healthBarImage1;
    [SerializeField]
    private Image healthBarImage2;

    [SerializeField]
    private GameObject bloodEffect;

    [SerializeField]
    private EverythingScript everythingScript;

    public GameObject eyeGear;
    private Volume globalVolume;

    private bool enemyHealthBarsOn;

    public bool isDead;
    public int farmersKilled;
    public bool farmerS = false;


    [Header("User Interface")]
    public GameObject userInterface;
    [SerializeField]
    private GameObject healthBar;
    [SerializeField]
    private GameObject gameOverText;

    private float healthBarSliderMult;


    [Header("Health")]
    public float currentHealth;
    public float healthBonusAmount;
    /// <summary>
    /// Acts as a hit counter: whenever it differs from pastTookDmg, Needs2GoFirst spawns one blood
    /// effect and catches up, so two hits between frames give only one effect.
    /// </summary>
    public int tookDmgCheck;
    private int pastTookDmg;

    [Header("Score")]
    public float score;
    public float totalScore;
    public float killPointsMult;
    public float meleePointsMult;
    public float headPointsMult;
    public float bodyPointsMult;
    public float limbPointsMult;
    private int scoreAtDeath;

    [Header("Ground Movement")]
    [SerializeField]
    private float currSpeed;
    [SerializeField]
    private float aimingSpeed;
    [SerializeField]
    private float shootingWalkSpeed;
    [SerializeField]
    private float reloadingWalkSpeed;
    [SerializeField]
    private float defaulSpeed;
    [SerializeField]
    private float turningSpeed = 500f;
    [SerializeField]
    private float aimTurningSpeed = 500f;
    [SerializeField]
    private float jumpHeight;
    /// <summary>
    /// Jumping takes Mathf.Sqrt(-2 * gravity * jumpHeight), so gravity must be negative; for
    /// example -9.81 with jumpHeight 1 gives a takeoff speed of about 4.43.
    /// </summary>
    [SerializeField]
    private float gravity;
    [SerializeField]
    private GameObject duckObject;

    private bool isJumping;
    private float verticalSpeed;


    private float lateralAxis;
    private float forwardBackwardAxis;

    private Vector3 movement;
    private Vector3 verticalMovement;

    private int lookRot;
    private int duckRot;


    [Header("Mouse Movement")]
    [SerializeField]
    private float mouseSens;
    public GameObject headAnchor;
    /// <summary>
    /// Overwritten from the detector objects' world heights on every unpaused frame, so the
    /// inspector values only last until the first frame.
    /// </summary>
    [SerializeField]
    private float upDetectLevel;
    [SerializeField]
    private float downDetectLevel;

    private float mouseHorizontal;
    private float mouseVertical;


    [Header("Ground Checking")]
    public bool isDetectingGround;
    public bool isInGround;
    [SerializeField]
    private float groundCheckDistance;

    private bool enteredGround;

    private Vector3 playerPosition;
    private Vector3 feetPosition;

    private RaycastHit[] raycastGroundCheck;


    [Header("Weapons")]
    public GameObject currentWeapon;
    public GunShooting currGunShoot;

    public bool hasGun;
    [SerializeField]
    private GameObject gunHandObject;


    [SerializeField]
    private GameObject gunHolderEmpty;

    [SerializeField]
    private bool isUsingWeapon;
    public bool isAiming;
    [SerializeField]
    private GunShooting gunShootingScript;

    /// <summary>
    /// Filled every frame in Needs2GoFirst from the held gun's hierarchy, and both entries are
    /// played on each shot.
    /// </summary>
    private ParticleSystem[] gunShootParticles = new ParticleSystem[2];
    [SerializeField]
    private GameObject gunRotationObject;
    [SerializeField]
    private GameObject gunPosition;

    private Coroutine shootingCoroutine;

    private float weaponFireRateSecs;
    /// <summary>
    /// False while automaticShooting waits out the fire rate; a Fire press made during that wait is
    /// ignored and does not start a burst.
    /// </summary>
    private bool shootingDelayDone = true;
    /// <summary>
    /// Loop condition of automaticShooting; clearing it ends the loop after the wait that is
    /// already running.
    /// </summary>
    private bool enumeratorBool;

    public bool isShooting;
    private bool isReloading;
    private bool died;
    private bool stoppedShooting;
    private bool stoppedCoroutine;
    private bool done1;

    private Coroutine instaKillCoroutine;

    public GameObject skullIcon;
    public bool hasInstaKill;
    /// <summary>
    /// Set to true to restart the 30-second insta-kill timer; Weapons clears it once the timer has
    /// been restarted.
    /// </summary>
    public bool newInstaKill;
    public bool startedInstaKill;
    public bool done3;

    public int shotsFiredNum;


    [Header("Looking")]
    [SerializeField]
    private float playerFieldOfView;
    [SerializeField]
    private float aimingFieldOfView;
    /// <summary>
    /// Added to the head yaw plus 180 to give the duck's facing while a weapon is in use.
    /// </summary>
    [SerializeField]
    private int aimingAngle;


    public GameObject playerCamera;
    [SerializeField]
    private GameObject targetDirectionObject;
    [SerializeField]
    private FarmerType1 lookedFarmerScript;

    public Vector3 originalCamRot;


    private bool toggledHealthBars;

    private bool isForward;
    public bool lookingAtFarmers;
    public bool isNormal = false;
    private RaycastHit[] currentLookDirection;

    [Header("GunPositionPriorities")]
    [SerializeField]
    private int standingHoldingGunPriority;
    [SerializeField]
    private int runningHoldingGunPriority;
    [SerializeField]
    private int standingShootingGunPriority;
    [SerializeField]
    private int aimingGunPriority;

    private CharacterController charController;


    private GameObject upDetector;

    private GameObject downDetector;

    /// <summary>
    /// rotateObjectCurrent collects the lowest priority asked for this frame (100 means none yet);
    /// rotateObjectPriority holds last frame's winner.
    /// </summary>
    private int rotateObjectCurrent;
    private int rotateObjectPriority;

    [Header("Global Volume")]

    ClampedFloatParameter chromAber;
    ClampedFloatParameter vignette;
    ClampedFloatParameter filmGrain;
    ClampedFloatParameter motionBlur;
    MinFloatParameter depthOfField;
    ClampedFloatParameter saturation;

    [Header("AudioPlaying")]
    public AudioSource camAudioSource;
    [SerializeField]
    private AudioClip duckFootstep;
    [SerializeField]
    private AudioClip DuckSongStart;
    [SerializeField]
    private AudioClip DuckSongMid;
    [SerializeField]
    private AudioClip DuckSongLoop;
    public AudioSource feetAudioSrc;

    public AudioSource upDetectAudioSource;

    public AudioSource downDetectAudioSource;


    /// <summary>
    /// The try block means the first missing child or component skips every later step and logs one
    /// message, so fields assigned after that point stay unset.
    /// </summary>
    private void PlayerAllStartCommands()
    {
        try
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
            isDead = false;


            currentHealth = maxHealth;
            // The Animator sits on the duck object's first child, not on the duck object itself.
            animator = duckObject.transform.GetChild(0).GetComponent<Animator>();
            charController = playerEmptyObject.GetComponent<CharacterController>();


            // These two detectors, children of the grandparent's second child, are compared by
            // world height in MouseMovement to tell whether the rig is upright.
            upDetector = base.transform.parent.parent.GetChild(1).GetChild(0).gameObject;
            downDetector = base.transform.parent.parent.GetChild(1).GetChild(1).gameObject;




            // Started once and never stopped; it only draws a debug ray.
            StartCoroutine(drawRaycastLook());

            globalVolume = base.transform.GetChild(1).gameObject.GetComponent<Volume>();

            originalCamRot = playerCamera.transform.rotation.eulerAngles;
        }
        catch
        {
            Debug.Log("Error At Start Commands");
        }
    }

    /// <summary>
    /// Each effect is a linear function of health. At 100 health: aberration 0, vignette 0, grain
    /// 0.5, motion blur 0.2, blur end 40, saturation 100. At 50 health: 0.5, 0.15, 0.75, 0.6, 20,
    /// 0. At 0 health: 1, 0.3, 1, 1, 0, -100.
    /// </summary>
    private void UserInterfaceCode()
    {
        if (!everythingScript.gamePaused)
        {
            healthBar.GetComponent<Image>().fillAmount = currentHealth / maxHealth;


            if (globalVolume.profile.TryGet(out ChromaticAberration chromaticAberration))
            {
                chromaticAberration.intensity.value = (-0.01f * (currentHealth)) + 1;
            }
            if (globalVolume.profile.TryGet(out Vignette vignetteEffect))
            {
                vignetteEffect.intensity.value = (-0.003f * currentHealth) + 0.3f;
            }
            if (globalVolume.profile.TryGet(out FilmGrain filmGrainEffect))
            {
                filmGrainEffect.intensity.value = (-0.005f * currentHealth) + 1;
            }
            if (globalVolume.profile.TryGet(out MotionBlur motionBlurEffect))
            {
                motionBlurEffect.intensity.value = (-0.008f * currentHealth) + 1;
            }

            if (globalVolume.profile.TryGet(out DepthOfField depthOfFieldEffect))
            {
                depthOfFieldEffect.gaussianEnd.value = 0.4f * currentHealth;
            }
            if (globalVolume.profile.TryGet(out ColorAdjustments colorAdjustments))
            {
                colorAdjustments.saturation.value = (2f * currentHealth) - 100f;
            }
        }
        else
        {
            // While paused, grain and aberration are forced to full and colour to fully grey;
            // vignette, motion blur and depth of field keep their last unpaused values.
            if (globalVolume.profile.TryGet(out FilmGrain filmGrainEffect))
            {
                filmGrainEffect.intensity.value = 1;
            }
            if (globalVolume.profile.TryGet(out ChromaticAberration chromaticAberration))
            {
                chromaticAberration.intensity.value = 1;
            }
            if (globalVolume.profile.TryGet(out ColorAdjustments colorAdjustments))
            {
                colorAdjustments.saturation.value = -100f;
            }

        }
    }

    private void playerGroundMovement()
    {
        lateralAxis = Input.GetAxis("Horizontal");
        forwardBackwardAxis = Input.GetAxis("Vertical");


        // Input is taken relative to this transform and then normalized so that diagonals are no
        // faster; both axes at 1 give a unit vector before scaling by currSpeed * deltaTime.
        movement = ((base.transform.right * lateralAxis) + (base.transform.forward * forwardBackwardAxis)).normalized * (currSpeed * Time.deltaTime);
        if (canMove && currentHealth > 0)
        {
            charController.Move(movement);

        }
        // After the move only the direction is kept; normalizing a zero vector leaves it zero,
        // which AnimationPlaying relies on to detect standing still.
        movement.Normalize();
        lookRot = Mathf.RoundToInt(Mathf.Abs(from360To0(headAnchor.transform.rotation.eulerAngles.y + 180f)));
        duckRot = Mathf.RoundToInt(Mathf.Abs(from360To0(duckObject.transform.rotation.eulerAngles.y)));




        if (movement != Vector3.zero && !isUsingWeapon)
        {
            {
                if(!isAiming)
                {
                    // Asks RotateObject for the running pose; whether it applies depends on the
                    // priority that won last frame.
                    RotateObject(false, runningHoldingGunPriority, gunHandObject, new Vector3(311.74908f, 47.78697f, 234.72995f));

                }
            }

            // The duck is turned toward the reverse of the movement vector, by at most
            // turningSpeed degrees per second.
            Quaternion QuaternionRot = Quaternion.LookRotation(movement * -1, Vector3.up);


            duckObject.transform.localRotation = Quaternion.RotateTowards(duckObject.transform.localRotation, QuaternionRot, turningSpeed * Time.deltaTime);


        }
        else if (isUsingWeapon)
        {
            // Target yaw is head yaw + 180 + aimingAngle; for example a head yaw of 30 and an
            // aimingAngle of 10 give 220 degrees.
            Quaternion QuaternionRot = Quaternion.Euler(0, headAnchor.transform.rotation.eulerAngles.y + 180f + aimingAngle, 0);


            if (isNormal)
            {
                
                duckObject.transform.localRotation = Quaternion.RotateTowards(duckObject.transform.localRotation, QuaternionRot, aimTurningSpeed * Time.deltaTime);

                

                // isForward turns true only once the rotation matches the target exactly, which
                // RotateTowards reaches in its final step.
                if (duckObject.transform.localRotation == QuaternionRot)
                    isForward = true;
                else if (duckObject.transform.localRotation != QuaternionRot)
                    isForward = false;
            }

            else if (!isNormal)
            {
              
                duckObject.transform.localRotation = Quaternion.RotateTowards(duckObject.transform.localRotation, QuaternionRot, aimTurningSpeed * Time.deltaTime);



                if (duckObject.transform.localRotation == QuaternionRot)
                    isForward = true;
                else if (duckObject.transform.localRotation != QuaternionRot)
                    isForward = false;
            }


        }
    }

    /// <summary>
    /// GroundChecking runs after Needs2GoFirst has cleared isInGround, so a frame needs a fresh
    /// Ground-tagged hit to count as grounded.
    /// </summary>
    private void GroundChecking()
    {
        if (isOnOff1)
        {

            raycastGroundCheck = Physics.RaycastAll(feetPosition, base.transform.up * -1, groundCheckDistance);

            // When the ray hits only untagged colliders, isInGround stays false, but the animator
            // flags and enteredGround are left as they were; they are reset only when nothing at
            // all is hit.
            if (raycastGroundCheck.Length != 0)
            {
                for (int i = 0; i < raycastGroundCheck.Length; i++)
                {

                    if (raycastGroundCheck[i].collider.gameObject.CompareTag("Ground"))
                    {
                        isInGround = true;
                        animator.SetBool("IsGrounded", true);
                        if (enteredGround == false)
                        {
                            enteredGround = true;
                        }
                        return;
                    }
                    ;


                }
            }


            else if (raycastGroundCheck.Length == 0)
            {
                isInGround = false;
                animator.SetBool("IsGrounded", false);
                animator.SetBool("Jumped", false);
                enteredGround = false;
            }


        }
    }

    /// <summary>
    /// Runs after GroundChecking in Update, so isInGround reflects this frame's ray.
    /// </summary>
    private void Jumping(bool startJump)
    {
        if (isOnOff1)
        {
            // A jump replaces whatever vertical speed there was with the takeoff speed.
            if (startJump && isInGround)
            {

                animator.SetBool("Jumped", true);
                verticalSpeed = 0;
                verticalSpeed = Mathf.Sqrt(-2f * gravity * jumpHeight);
            }
            else if (!isInGround)
            {
                verticalSpeed += gravity * Time.deltaTime;

            }
            verticalMovement = (base.transform.up * verticalSpeed * Time.deltaTime);
            // Any exception from Move, for example when the controller was never found, is
            // swallowed.
            try
            {
                charController.Move(verticalMovement);
            }
            catch
            { }
        }

    }


    private void MouseMovement()
    {

        if (!everythingScript.gamePaused)
        {
            if (done2 == false)
            {
                done2 = true;
            }



            mouseHorizontal = Input.GetAxis("Mouse X");
            mouseVertical = Input.GetAxis("Mouse Y");

            upDetectLevel = upDetector.transform.position.y;
            downDetectLevel = downDetector.transform.position.y;

            // If the up detector sits below the down detector, the rig is taken to be flipped and
            // the horizontal input is negated, so mouse turning keeps the same screen direction.
            if (upDetectLevel > downDetectLevel)
            {
                isNormal = true;
                base.transform.Rotate(0, mouseHorizontal * mouseSens, 0);
                // The body yaws in its own space and the head yaws around world up, then pitches
                // locally; pitch has no limit here.
                headAnchor.transform.Rotate(new Vector3(0, mouseHorizontal * mouseSens, 0), Space.World);
                headAnchor.transform.Rotate(-mouseVertical * mouseSens, 0, 0);
            }
            else
            {
                isNormal = false;
                base.transform.Rotate(0, mouseHorizontal * mouseSens * -1, 0);
                headAnchor.transform.Rotate(new Vector3(0, (mouseHorizontal * mouseSens) * -1, 0), Space.World);
                headAnchor.transform.Rotate(-mouseVertical * mouseSens, 0, 0);
            }


        }
        else if (everythingScript.gamePaused)
        {
            done2 = false;
            headAnchor.transform.Rotate(0, (0.1f) * (-pauseCameraSpeed), 0, Space.World);
        }

    }

    public Vector3 GetAnchorRotation()
    {
        return headAnchor.transform.rotation.eulerAngles;

    }

    public void SetAnchorRotation(Vector3 newRot)
    {
        headAnchor.transform.rotation = Quaternion.Euler(newRot);

    }

    /// <summary>
    /// Does nothing without a gun. If start and stop both arrive in one frame, stop runs second and
    /// wins.
    /// </summary>
    private void Aiming(bool startAim, bool stopAim)
    {
        if (hasGun)
        {
            if (startAim && !everythingScript.gamePaused)
            {
                isUsingWeapon = true;
                isAiming = true;

                playerCamera.GetComponent<Camera>().fieldOfView = aimingFieldOfView;
            }

            if (stopAim)
            {
                // Still counts as using the weapon if firing goes on after aiming stops.
                isUsingWeapon = isShooting;
                isAiming = false;
                playerCamera.GetComponent<Camera>().fieldOfView = playerFieldOfView;
            }
        }
    }

    private void Weapons()
    {
        // A new pickup stops any running timer and starts a fresh one, so the 30 seconds count
        // from the latest pickup.
        if (hasInstaKill == true)
        {
            if (newInstaKill == true)
            {
                try
                {
                    StopCoroutine(instaKillCoroutine);
                    skullIcon.gameObject.SetActive(false);
                }
                catch
                { }
                skullIcon.gameObject.SetActive(true);
                instaKillCoroutine = StartCoroutine(instaKillTime());
                newInstaKill = false;
            }

        }
        else if (hasInstaKill == false)
        {
            // Runs on every frame without insta-kill, hiding the icon; exceptions from the stop
            // are swallowed.
            try
            {
                StopCoroutine(instaKillCoroutine);
                skullIcon.gameObject.SetActive(false);
            }
            catch
            { }
        }

        
        try
        {
            // The held weapon is the first child of gunPosition; when there is none, GetChild
            // throws before the assignments, so both fields keep their previous values.
            currentWeapon = gunPosition.transform.GetChild(0).gameObject;
            currGunShoot = currentWeapon.GetComponent<GunShooting>();
            // Reload starts only with a partly used magazine and ammo left; ReloadFinish, called
            // by an animation event, ends it.
            if (Input.GetKeyDown(KeyCode.R) && currGunShoot.roundsLeft != currGunShoot.magSize && currGunShoot.outOfAmmo == false)
            {
                isReloading = true;
                currSpeed = reloadingWalkSpeed;
                animator.SetTrigger("Reloading");
            }
        }
        catch
        { }

        // The holder copies the hand's pose every frame.
        gunHolderEmpty.transform.position = gunHandObject.transform.position;
        gunHolderEmpty.transform.rotation = gunHandObject.transform.rotation;

        if (Input.GetKeyDown(KeyCode.G))
        {
            if (hasGun)
            {
                groundGun = currGunShoot.groundGun;
                Debug.Log(groundGun);
                // The pickup spawns at the player's cached position with the duck's local
                // rotation, and the rounds and ammo are taken from gunShootingScript, the one
                // found in the player hierarchy.
                PickableItem groundItem = GameObject.Instantiate(groundGun, playerPosition, duckObject.transform.localRotation, groundGunParent).GetComponent<PickableItem>();

                groundItem.roundsLeftGround = gunShootingScript.roundsLeft;
                groundItem.ammoLeftGround = gunShootingScript.ammoLeft;

                gunShootingScript.gettingDestroyed = true;
                // Firing and aiming end with the gun, as releasing their buttons would end them.
                Shooting(false, true);
                Aiming(false, true);

                hasGun = false;
            }
        }

        // died is set only inside the gun branch, so the death drop happens once.
        if (isDead && died == false)
        {
            if (hasGun)
            {
                groundGun = currGunShoot.groundGun;

                died = true;
                PickableItem groundItem = GameObject.Instantiate(groundGun, playerPosition, duckObject.transform.localRotation, groundGunParent).GetComponent<PickableItem>();
                gunShootingScript.gettingDestroyed = true;
                // Firing and aiming end with the gun, as releasing their buttons would end them.
                Shooting(false, true);
                Aiming(false, true);

                hasGun = false;
            }
        }


    }

    /// <summary>
    /// Waits 30 seconds and then clears the flag, which ends the loop; Weapons then hides the icon.
    /// </summary>
    public IEnumerator instaKillTime()
    {
        while (hasInstaKill == true)
        {
            if (hasInstaKill == true)
            {
                yield return new WaitForSeconds(30f);
                hasInstaKill = false;
            }
        }

    }

    /// <summary>
    /// Hooked to the reload-finished animation event in Awake.
    /// </summary>
    private void ReloadFinish()
    {
        isReloading = false;
        currSpeed = defaulSpeed;
    }

    /// <summary>
    /// Reacts only to button edges from Update; holding Fire keeps the coroutine looping until the
    /// release clears enumeratorBool.
    /// </summary>
    private void Shooting(bool startFire, bool stopFire)
    {
        if (hasGun)
        {
            if (isShooting && !currGunShoot.magIsOut)
            {
                RotateObject(false, standingShootingGunPriority, gunHandObject, new Vector3(311.64078f, 75.74197f, 208.67914f));
            }
            // The first shot fires at once, because the coroutine shoots before its first wait.
            if (startFire && shootingDelayDone && !currGunShoot.magIsOut && !isReloading)
            {


                enumeratorBool = true;
                isShooting = true;
                StartCoroutine(automaticShooting());

                isUsingWeapon = true;

                isUsingWeapon = true;
                if (!isAiming && !isReloading)
                {
                    // AnimationPlaying runs earlier in Update and sets currSpeed as well, so this
                    // lower speed stands until its next pass.
                    currSpeed = shootingWalkSpeed;

                }
            }

            if (stopFire)
            {
                // Clearing the flag is what stops the burst: the loop exits after its current
                // fire-rate wait.
                enumeratorBool = false;
                isShooting = false;
                StopCoroutine(automaticShooting());


                if (!isReloading)
                {
                    currSpeed = defaulSpeed;
                }

                {
                    // Weapon use ends only when neither aiming nor reloading; while aiming it
                    // stays on.
                    if (!isAiming && !isReloading)
                    {
                        isUsingWeapon = false;
                        currSpeed = defaulSpeed;

                    }
                }
            }
        }
    }

    private void LookingDirection()
    {
        // The flag is set when any hit on the view's ray is a hit box, whatever else the ray hits;
        // RaycastAll does not return hits in any guaranteed order.
        lookingAtFarmers = false;
        currentLookDirection = Physics.RaycastAll(playerCamera.transform.position, playerCamera.transform.forward, 1000);


        for (int i = 0; i < currentLookDirection.Length; i++)
        {
            // Only checked after H has switched enemy health bars on. Each hit box sits at a
            // different depth under the enemy root: head 7 parents up, body 4, arms 8, legs 5.
            if (enemyHealthBarsOn == true)
            {
                switch (currentLookDirection[i].collider.gameObject.tag)
                {
                    case ("HB Head"):
                        lookingAtFarmers = true;
                        lookedFarmerScript = currentLookDirection[i].collider.gameObject.transform.parent.parent.parent.parent.parent.parent.parent.GetComponent<FarmerType1>();

                        try
                        {
                            // Bars are only switched on here; lookedFarmerScript keeps the last
                            // enemy matched along the ray.
                            lookedFarmerScript.healthBarEmpty.SetActive(true);
                        }
                        catch
                        { }
                        continue;
                    case ("HB Body"):
                        lookingAtFarmers = true;
                        lookedFarmerScript = currentLookDirection[i].collider.gameObject.transform.parent.parent.parent.parent.GetComponent<FarmerType1>();

                        try
                        {
                            lookedFarmerScript.healthBarEmpty.SetActive(true);
                        }
                        catch
                        { }
                        continue;
                    case ("HB Left Arm"):
                        lookingAtFarmers = true;
                        lookedFarmerScript = currentLookDirection[i].collider.gameObject.transform.parent.parent.parent.parent.parent.parent.parent.parent.GetComponent<FarmerType1>();

                        try
                        {
                            lookedFarmerScript.healthBarEmpty.SetActive(true);
                        }
                        catch
                        { }
                        continue;
                    case ("HB Right Arm"):
                        lookingAtFarmers = true;
                        lookedFarmerScript = currentLookDirection[i].collider.gameObject.transform.parent.parent.parent.parent.parent.parent.parent.parent.GetComponent<FarmerType1>();

                        try
                        {
                            lookedFarmerScript.healthBarEmpty.SetActive(true);
                        }
                        catch
                        { }
                        continue;
                    case ("HB Left Leg"):
                        lookingAtFarmers = true;
                        lookedFarmerScript = currentLookDirection[i].collider.gameObject.transform.parent.parent.parent.parent.parent.GetComponent<FarmerType1>();

                        try
                        {
                            lookedFarmerScript.healthBarEmpty.SetActive(true);
                        }
                        catch
                        { }
                        continue;
                    case ("HB Right Leg"):
                        lookingAtFarmers = true;
                        lookedFarmerScript = currentLookDirection[i].collider.gameObject.transform.parent.parent.parent.parent.parent.GetComponent<FarmerType1>();

                        try
                        {
                            lookedFarmerScript.healthBarEmpty.SetActive(true);
                        }
                        catch
                        { }
                        continue;
                    default:
                        continue;
                }
            }
        }

    }


    /// <summary>
    /// Runs before GroundChecking, Aiming and Shooting, so it sees last frame's aiming and shooting
    /// state.
    /// </summary>
    private void AnimationPlaying()
    {
        if (hasGun == true)
        {
            animator.SetBool("Has Gun", true);
        }
        else if (hasGun == false)
        {
            animator.SetBool("Has Gun", false);
        }
        // Running is set true here only while moving and not using a weapon, and set false only
        // once movement is zero, so while moving with a weapon it keeps its previous value.
        if (movement != Vector3.zero && !isUsingWeapon)
        {
            animator.SetBool("Running", true);
        }



        if (isShooting && !currGunShoot.magIsOut)
        {

            animator.SetBool("Shooting", true);
        }
        else
        {
            animator.SetBool("Shooting", false);
        }



        if (isAiming)
        {
            // Aiming overrides every other walk speed each frame, reload speed included.
            currSpeed = aimingSpeed;
            RotateObject(false, aimingGunPriority, gunHandObject, new Vector3(302.8271f, 70.06714f, 217.27707f));





            animator.SetBool("Aiming", true);
            // AimIdle is set true only when both axes are exactly 0; any direction clears it. For
            // example, forward plus right sets AimGoForward and AimGoRight and clears the rest.
            if (forwardBackwardAxis == 0 && lateralAxis == 0)
            {
                animator.SetBool("AimIdle", true);
            }
            if (forwardBackwardAxis > 0)
            {

                animator.SetBool("AimGoForward", true);

                animator.SetBool("AimIdle", false);
                animator.SetBool("AimGoBackward", false);
            }
            else
            {
                animator.SetBool("AimGoForward", false);
            }
            if (forwardBackwardAxis < 0)
            {

                animator.SetBool("AimGoBackward", true);
                animator.SetBool("AimIdle", false);
                animator.SetBool("AimGoForward", false);
            }
            else
            {
                animator.SetBool("AimGoBackward", false);
            }
            if (lateralAxis > 0)
            {

                animator.SetBool("AimGoRight", true);
                animator.SetBool("AimIdle", false);
                animator.SetBool("AimGoLeft", false);
            }
            else
            {
                animator.SetBool("AimGoRight", false);
            }
            if (lateralAxis < 0)
            {

                animator.SetBool("AimGoLeft", true);
                animator.SetBool("AimIdle", false);
                animator.SetBool("AimGoRight", false);
            }
            else
            {
                animator.SetBool("AimGoLeft", false);
            }
        }
        else if (!isAiming)
        {
            animator.SetBool("Aiming", false);


            // Without aiming, the default speed comes back unless a reload or burst is holding its
            // own speed.
            if (!isReloading && !isShooting)
            {
                currSpeed = defaulSpeed;
            }


        }





        if (movement == Vector3.zero)
        {
            animator.SetBool("Running", false);

            {
                if (!isAiming)
                {
                    RotateObject(false, standingHoldingGunPriority, gunHandObject, new Vector3(320.65796f, 33.627808f, 245.1357f));
                }
            }


        }


    }

    /// <summary>
    /// Hooked to the duck-step animation event in Awake.
    /// </summary>
    private void DuckFootsteps()
    {

        feetAudioSrc.PlayOneShot(duckFootstep);
    }

    private IEnumerator BloodSelfDestroy(GameObject instance)
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            Destroy(instance.gameObject);
            yield break;
        }
    }

    /// <summary>
    /// The effect spawns 0.8 below the player, parented to this transform so it follows the player,
    /// and is destroyed after one second.
    /// </summary>
    public void BloodEffectSpawn()
    {
        GameObject instance = Instantiate(bloodEffect, new Vector3(playerPosition.x, playerPosition.y - 0.8f, playerPosition.z), Quaternion.identity, base.transform);
        StartCoroutine(BloodSelfDestroy(instance));
        StopCoroutine(BloodSelfDestroy(instance));
    }

    /// <summary>
    /// Runs first in Update so that every later step sees this frame's position, gun script, death
    /// flag and cleared ground flag.
    /// </summary>
    private void Needs2GoFirst()
    {
        try
        {
            // Shake decays by one per frame while not firing; a value of 5 is gone after 5 frames.
            if (isShooting == false && currGunShoot.timesShaken > 0)
            {
                currGunShoot.timesShaken = currGunShoot.timesShaken - 1;
            }
        }
        catch
        { }


        // H toggles the minimap, both bar images and enemy bar detection together.
        if (Input.GetKeyDown(KeyCode.H))
        {
            if (toggledHealthBars == true)
            {
                enemyHealthBarsOn = false;
                toggledHealthBars = false;
                miniMap.enabled = false;
                healthBarImage1.enabled = false;
                healthBarImage2.enabled = false;
            }
            else if (toggledHealthBars == false)
            {
                enemyHealthBarsOn = true;
                toggledHealthBars = true;
                miniMap.enabled = true;
                healthBarImage1.enabled = true;
                healthBarImage2.enabled = true;
            }
        }

        if (farmerS == true)
        {
            eyeGear.gameObject.SetActive(true);
            ColorAdjustments colorAdjust;
            globalVolume.profile.TryGet<ColorAdjustments>(out colorAdjust);

        }


        
        if (tookDmgCheck != pastTookDmg)
        {
            pastTookDmg = tookDmgCheck;
            BloodEffectSpawn();
        }

        if (currentHealth <= 0)
        {

            isDead = true;
        }
        // The default walk speed is 3 without a gun and 2 with one.
        if (hasGun == false)
        {
            defaulSpeed = 3;
        }
        else if (hasGun == true)
        {
            defaulSpeed = 2;
        }

        try
        {
            // farmerS is only ever set true here; once set, eyeGear is activated on every frame.
            if (currGunShoot.fireRange == true)
            {
                farmerS = true;
            }
        }
        catch
        { }


        // The gun script and particles are looked up fresh each frame; if any lookup throws, the
        // rest of this block is skipped and the fields keep their earlier values.
        try
        {
            gunShootingScript = base.gameObject.transform.parent.GetChild(2).GetChild(0).GetChild(0).GetComponent<GunShooting>();
            
            gunShootParticles[0] = gunPosition.transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<ParticleSystem>();
            gunShootParticles[1] = gunPosition.transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<ParticleSystem>();
            weaponFireRateSecs = gunShootingScript.fireRateSecs;
        }
        catch
        { }


        // Cached for ground rays, gun drops and blood spawns later in the frame.
        playerPosition = base.transform.position;
        feetPosition = base.transform.GetChild(0).transform.position;

        isInGround = false;
    }
    /// <summary>
    /// When reset, the lowest priority from last frame becomes this frame's winner and the tracker
    /// goes back to 100. Otherwise a caller records its priority and applies its pose only if it
    /// matches last frame's winner, so a new pose shows up one frame late. Nothing happens while
    /// paused.
    /// </summary>
    void RotateObject(bool reset, int priority, GameObject Object, Vector3 Rotation)
    {
        if (!everythingScript.gamePaused)
        {
            if (reset == true)
            {
                rotateObjectPriority = rotateObjectCurrent;
                rotateObjectCurrent = 100;
            }
            else if (reset == false)
            {
                if (priority < rotateObjectCurrent)
                {
                    rotateObjectCurrent = priority;
                }

                if (priority == rotateObjectPriority)
                {
                    if (rotateGun == true)
                    {
                        Object.transform.localRotation = Quaternion.Euler(Rotation);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Wraps by a single 360 step: 540 gives 180 and -30 gives 330; exactly 360 is kept. One step
    /// is enough for eulerAngles + 180, which lies in 0..540.
    /// </summary>
    private float from360To0(float numb)
    {
        if (numb > 360)
        {
            numb = numb - 360f;
        }
        if (numb < 0)
        {
            numb = numb + 360f;
        }
        return numb;
    }

    /// <summary>
    /// Each pass fires once through gunShootingScript, counts the shot, plays the muzzle particles
    /// if a magazine is in, then waits. The delay is read at each wait, so it follows the fire rate
    /// refreshed each frame.
    /// </summary>
    private IEnumerator automaticShooting()
    {
        while (enumeratorBool == true)
        {
            gunShootingScript.ShootGun();
            shotsFiredNum++;
            if (!currGunShoot.magIsOut)
            {
                foreach (ParticleSystem particle in gunShootParticles)
                {
                    particle.Play();
                }
            }
            shootingDelayDone = false;
            yield return new WaitForSeconds(weaponFireRateSecs);

            shootingDelayDone = true;
        }

    }
    private IEnumerator drawRaycastLook()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            // Draws a one-unit debug line along the camera's forward, lasting 0.1 seconds, so a
            // new one replaces each as it fades.
            Debug.DrawRay(targetDirectionObject.transform.position, playerCamera.transform.forward, Color.blue, 0.1f);
        }
    }

    void Awake()
    {
        // Delegate.Combine appends to any existing subscribers. Doing this in Awake means the
        // hooks exist before the first animation event can fire.
        AnimationEventHandler eventHandler = base.transform.parent.GetChild(1).GetChild(0).transform.GetComponent<AnimationEventHandler>();
        eventHandler.onFinishReload = (Action)Delegate.Combine(eventHandler.onFinishReload, new Action(ReloadFinish));
        eventHandler.onDuckStep = (Action)Delegate.Combine(eventHandler.onDuckStep, new Action(DuckFootsteps));
    }
    void Start()
    {
        PlayerAllStartCommands();
    }

    // Update is called once per frame
    void Update()
    {
        // Order matters: state refresh first, then the UI and pose reset before any pose request,
        // ground check before jump, Weapons before Shooting so currGunShoot is current, and the
        // look ray last.
        Needs2GoFirst();
        UserInterfaceCode();
        // Resets the pose priority; the priority and object arguments are ignored when resetting.
        RotateObject(true, 1, null, new Vector3(0, 0, 0));
        playerGroundMovement();
        AnimationPlaying();
        GroundChecking();
        Jumping(Input.GetButtonDown("Jump"));
        MouseMovement();
        Aiming(Input.GetButtonDown("Aim"), Input.GetButtonUp("Aim"));
        Weapons();
        Shooting(Input.GetButtonDown("Fire"), Input.GetButtonUp("Fire"));
        LookingDirection();

    }











}
