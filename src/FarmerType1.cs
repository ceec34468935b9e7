/*
 * Melee enemy that chases the player on the NavMesh and attacks in range. Awake subscribes to the
 * child AnimationEventHandler, and Start resolves scene references through fixed hierarchy paths.
 * Update then drives movement, the health bar and damage each frame until the farmer dies or the
 * player's health reaches zero. HealthControl detects death and starts a death animation, whose
 * FarmerDeath event calls OnDeath to roll drops, lower the spawn count and destroy the farmer.
 */
using UnityEngine;
using UnityEngine.AI;

public class FarmerType1 : MonoBehaviour
{
    [Header("Control")]
    [SerializeField] private GameObjects gameObjectsScript;
    [SerializeField] private PlyrCtrl playerCtrlScript;
    [SerializeField] private int ammoStashDropChanceOneInNum;
    [SerializeField] private int bonusDropChanceOneInNum = 10;
    private int bonusChance, ammoStachChance;
    public GameObject Bonus, ammoStash;
    private Transform BonusParent;
    private bool attackDelayDone;
    private Animator animator;
    private bool isExecutingAttack;
    private bool hasHitPlayer;
    private bool isDead;

    [Header("Farmer Stats")]
    [SerializeField] public float defaultHealth;
    [SerializeField] private float damage, speedMin, speedMax, gravity;
    [SerializeField]private float attackDistance = 1;

    [Header("Health Bar")]
    public GameObject healthBarEmpty;
    private GameObject healthBarGreen;
    private float greenBarSize2HealthComparison;

    [Header("Current Stats")]
    public float currentHealth;
    private NavMeshAgent agent;

    [Header("Audio")]
    public AudioSource feetSrc;
    public AudioSource headSrc;
    public AudioClip[] footsteps;
    private int randomStep;
    public AudioClip[] attacks;
    private int randomAttack;

    [Header("Unreachable Player")]
    private float distance;
    public float throwDistance;
    public float timer;
    private float timerCount;
    public bool reachable;

    private void UnreachablePlayer()
    {
        
    }

    private void FarmerAllStartCommands()
    {
        // Script Get
        gameObjectsScript = transform.parent.parent.parent.GetComponent<GameObjects>();
        playerCtrlScript = transform.parent.parent.parent.GetChild(0).GetChild(0).GetChild(0).GetComponent<PlyrCtrl>();

        // Healthbar Stuff
        currentHealth = defaultHealth;
        healthBarEmpty = transform.GetChild(1).gameObject;
        healthBarGreen = transform.GetChild(1).GetChild(0).gameObject;

        // Get Agent
        agent = GetComponent<NavMeshAgent>();
        // Each farmer gets its own speed between speedMin and speedMax.
        agent.speed = Random.Range(speedMin, speedMax);

        // Attack
        attackDelayDone = true;
        animator = transform.GetChild(0).GetComponent<Animator>();

        // Bonus
        BonusParent = transform.parent.parent.GetChild(2).transform;
    }

    private void FarmerMovement()
    {
        // Beyond attackDistance the agent chases the player; within it, the agent stops and the
        // attack animation starts.
        if ((transform.position - playerCtrlScript.playerEmptyObject.transform.position).magnitude > attackDistance)
        {
            agent.isStopped = false;
            agent.SetDestination(playerCtrlScript.playerEmptyObject.transform.position);
            animator.SetBool("Running", true);
            animator.SetBool("Attacking", false);
        }
        else
        {
            agent.isStopped = true;
            animator.SetBool("Running", false);
            if (attackDelayDone)
            {
                animator.SetBool("Attacking", true);
            }
        }
    }

    private void HealthControl()
    {
        if (!playerCtrlScript.lookingAtFarmers)
        {
            healthBarEmpty.SetActive(false);
        }
        // The bar's x scale is health divided by twice defaultHealth, so full health gives 0.5.
        // With defaultHealth 100 and 50 health left, the scale is 0.25.
        greenBarSize2HealthComparison = (defaultHealth * 2);
        healthBarGreen.transform.localScale = new Vector3((currentHealth / greenBarSize2HealthComparison), healthBarGreen.transform.localScale.y, healthBarGreen.transform.localScale.z);
        
        // Setting isDead stops Update from calling this again, so the kill and its points are
        // counted only once.
        if (currentHealth <= 0)
        {
            playerCtrlScript.farmersKilled = playerCtrlScript.farmersKilled + 1;
            agent.isStopped = true;
            // Integer Random.Range excludes its maximum, so this picks one of death animations 1
            // to 5.
            int deathHitNum = Random.Range(1, 6);
            animator.SetBool("IsDead", true);
            animator.SetInteger("DeathAnim", deathHitNum);
            isDead = true;
            playerCtrlScript.score = playerCtrlScript.score + playerCtrlScript.killPointsMult;
            playerCtrlScript.totalScore = playerCtrlScript.totalScore + playerCtrlScript.killPointsMult;
            Destroy(healthBarEmpty);
        }
    }

    private void BonusSpawn()
    {
        // Both rolls give a number from 1 to N. A stash drops whenever its roll is not 1, so with
        // N = 4 three of four deaths drop one. The bonus drops only on a roll of 1, so by default
        // one death in ten drops one.
        ammoStachChance = Random.Range(1, ammoStashDropChanceOneInNum+1);
        if (ammoStachChance != 1)
        {
            GameObject ammoStashBonus = Instantiate(ammoStash, new Vector3(transform.position.x, transform.position.y + 0.15f, transform.position.z), Quaternion.identity, BonusParent);
        }
        bonusChance = Random.Range(1, bonusDropChanceOneInNum+1);
        if (bonusChance == 1)
        {
            GameObject bonusThing = Instantiate(Bonus, new Vector3(transform.position.x, transform.position.y + 0.55f, transform.position.z), Quaternion.identity, BonusParent);
            BonusesScript bonusScript = bonusThing.GetComponent<BonusesScript>();
            // This is set before the bonus's Start runs, which is where the type is applied; with
            // bonusesAmount 2, only types 1 and 2 are picked.
            bonusScript.bonusType = Random.Range(1, bonusScript.bonusesAmount+1);
        }
    }

    private void OnDeath()
    {
        BonusSpawn();
        gameObjectsScript.spawnedFarmers = gameObjectsScript.spawnedFarmers - 1;
        Destroy(this.gameObject);
    }

    private void ExecuteAttack()
    {
        // Damage can land only between AttackTrue and ResetMeleeAttack, and once it has landed
        // nothing more happens, so each swing deals damage at most once.
        if (!isExecutingAttack || hasHitPlayer) return;

        // This uses strict less-than while FarmerMovement uses greater-than, so at exactly
        // attackDistance the farmer stands and swings but does not hit.
        if ((transform.position - playerCtrlScript.playerEmptyObject.transform.position).magnitude < attackDistance)
        {
            playerCtrlScript.tookDmgCheck = playerCtrlScript.tookDmgCheck + 1;
            playerCtrlScript.currentHealth -= damage;
            hasHitPlayer = true;
        }
    }

    private void AttackTrue()
    {
        randomAttack = Random.Range(0, attacks.Length);
        headSrc.PlayOneShot(attacks[randomAttack]);
        isExecutingAttack = true;
    }

    private void ResetMeleeAttack()
    {
        hasHitPlayer = false;
        isExecutingAttack = false;
    }

    private void FarmerFootStep()
    {
        randomStep = Random.Range(0, footsteps.Length);
        feetSrc.PlayOneShot(footsteps[randomStep]);
    }

    private void Awake()
    {
        AnimationEventHandler animationEventHandler = GetComponentInChildren<AnimationEventHandler>();
        // Without a handler the farmer receives no attack, step or death events, so it deals no
        // damage and OnDeath never removes it.
        if (animationEventHandler == null) return;
        animationEventHandler.onStartMeleeAttack += AttackTrue;
        animationEventHandler.onFinishMeleeAttack += ResetMeleeAttack;
        animationEventHandler.onFarmerDeath += OnDeath;
        animationEventHandler.onFarmerStep += FarmerFootStep;
    }

    private void Start()
    {
        FarmerAllStartCommands();
    }

    private void Update()
    {
        UnreachablePlayer();
        // Once the player's health is zero or below, living farmers play the win animation and
        // stop acting.
        if (playerCtrlScript.currentHealth <= 0 && !isDead)
        {
            animator.SetBool("Win", true);
            return;
        }
        if (!isDead)
        {
            // The empty catch drops any error from these three steps for that frame.
            try
            {
                FarmerMovement();
                HealthControl();
                ExecuteAttack();
            }
            catch { }
        }
    }
}
