/*
 * Runs the farmer wave loop. Update calls Rounds while spawningFarmers is set. Rounds opens a
 * round, spawns its farmers one at a time through SpawnFarmer, then waits for spawnedFarmers to
 * reach zero. It then heals the player and schedules the next round. The flags startedRound,
 * ongoingRound, finishedRound and waitedForFarmer carry this state across frames, and the looping
 * coroutines set them back after a delay until StopAllCoroutines ends them.
 */
using TMPro;
using UnityEngine;

using Random = UnityEngine.Random;

public class GameObjects : MonoBehaviour
{
    [Header("Control")]
    [SerializeField] private bool isOnOff1;
    [SerializeField] private PlyrCtrl plyrCtrl;
    [SerializeField] private TextMeshProUGUI roundText;
    private int outerInnerChance;
    private int innerChanceNum;
    private int outerChanceNum;


    [Header("Object Assigning")]
    [SerializeField] private GameObject farmerPrefab;
    [SerializeField] private GameObject farmerSPrefab;
    /// <summary>
    /// Holds the spawn points; SpawnFarmer needs at least nine children, indexed 0 to 8.
    /// </summary>
    [SerializeField] private GameObject enemiesEmpty;
    private Transform currSpawnPoint;

    [Header("Rounds")]
    [SerializeField] private float secondsBetweenRounds;
    public int currentRound = 0;
    public int firstRoundSpawnAmount;
    public int spawnAmountMult;
    public int[] roundOverride;
    public bool spawningFarmers = true;
    /// <summary>
    /// Farmers alive: SpawnFarmer adds one for each farmer and each farmer's death takes one away,
    /// so it is back at 0 once the whole round is killed.
    /// </summary>
    public int spawnedFarmers = 0;
    private bool startedRound = true;
    private bool ongoingRound;
    private bool finishedRound;
    /// <summary>
    /// Cleared after each spawn and set again two seconds later by WaitForSpawningFarmers, which
    /// spaces the spawns out.
    /// </summary>
    private bool waitedForFarmer = true;
    public int currFarmSpawns = 0;
    private int currShownRound = 1;

    /// <summary>
    /// Finds the player controller by a fixed child path, replacing any value set in the inspector.
    /// </summary>
    void AllStartCommands()
    {
        //declaring references
        plyrCtrl = transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<PlyrCtrl>();

        //extras
        currShownRound = 1;
    }

    private System.Collections.IEnumerator WaitForSpawningFarmers(float secs)
    {
        while (true)
        {
            yield return new WaitForSeconds(secs);
            if (roundText.enabled)
            {
                roundText.enabled = false;
            }
            waitedForFarmer = true;
        }
    }

    void Rounds()
    {
        if (startedRound)
        {
            if (!ongoingRound)
            {
                currFarmSpawns = 0;
                // Integer Random.Range excludes the max, so this is a 1 in 5 roll that resets the
                // multiplier to 2; otherwise it grows by one, e.g. 3 becomes 4.
                if (Random.Range(1, 6) == 2)
                {
                    spawnAmountMult = 1;
                    spawnAmountMult *= 2;
                }
                else
                {
                    spawnAmountMult++;
                }
                currentRound++;
                // Ends the looping WaitForNextRound and RoundTextShow left over from the break; if
                // they kept running they would keep resetting the round flags.
                StopAllCoroutines();
            }
            ongoingRound = true;
            // A round listed in roundOverride spawns nothing and counts as fully spawned, so it ends
            // at once; a farmer spawns only once the whole list is checked. With an empty
            // roundOverride the loop body never runs and no farmer ever spawns.
            for (int x = 0; x < roundOverride.Length; ++x)
            {
                if (waitedForFarmer && currFarmSpawns < firstRoundSpawnAmount * spawnAmountMult && currentRound == roundOverride[x])
                {
                    Debug.Log("override");
                    currFarmSpawns = firstRoundSpawnAmount * spawnAmountMult;
                    break;
                }
                else if (waitedForFarmer && currFarmSpawns < firstRoundSpawnAmount * spawnAmountMult && roundOverride[x] != currentRound && x == roundOverride.Length - 1)
                {
                    // The fresh two-second timer must expire before the next spawn:
                    // firstRoundSpawnAmount 4 with multiplier 3 means 12 spawns, the last about 22
                    // seconds after the first.
                    StopAllCoroutines();
                    waitedForFarmer = false;
                    StartCoroutine(WaitForSpawningFarmers(2));
                    SpawnFarmer();
                    currFarmSpawns++;
                    break;
                }
            }
        }

        // Spawning is done; the round ends only when spawnedFarmers is back at zero. finishedRound
        // then keeps this block from stopping the two coroutines started below.
        if (currFarmSpawns == firstRoundSpawnAmount * spawnAmountMult && !finishedRound && startedRound)
        {
            StopAllCoroutines();
            if(spawnedFarmers == 0)
            {
                startedRound = false;
                finishedRound = true;
                plyrCtrl.currentHealth = plyrCtrl.maxHealth;
                // After secondsBetweenRounds the flags reset and the next Update opens the new
                // round.
                StartCoroutine(WaitForNextRound(secondsBetweenRounds));
                StartCoroutine(RoundTextShow());
            }
        }
    }

    private System.Collections.IEnumerator WaitForNextRound(float secs)
    {
        while (true)
        {
            yield return new WaitForSeconds(secs);
            startedRound = true;
            ongoingRound = false;
            finishedRound = false;
            waitedForFarmer = true;
        }
    }

    /// <summary>
    /// Re-enables the text each second and shows the upcoming round, e.g. 4 after round 3;
    /// WaitForSpawningFarmers hides it two seconds into the next round.
    /// </summary>
    private System.Collections.IEnumerator RoundTextShow()
    {
        while (true)
        {
            roundText.enabled = true;
            yield return new WaitForSeconds(1);
            currShownRound = currentRound + 1;
            roundText.text = currShownRound.ToString();
        }
    }

    void SpawnFarmer()
    {
        // A roll of 3, one chance in three, picks one of children 0 to 4 with equal odds; 1 or 2
        // picks one of children 5 to 8.
        outerInnerChance = Random.Range(1, 4);
        if (outerInnerChance == 3)
        {
            innerChanceNum = Random.Range(1, 6);
            switch (innerChanceNum)
            {
                case 1:
                    currSpawnPoint = enemiesEmpty.transform.GetChild(0).gameObject.transform;
                    break;
                case 2:
                    currSpawnPoint = enemiesEmpty.transform.GetChild(1).gameObject.transform;
                    break;
                case 3:
                    currSpawnPoint = enemiesEmpty.transform.GetChild(2).gameObject.transform;
                    break;
                case 4:
                    currSpawnPoint = enemiesEmpty.transform.GetChild(3).gameObject.transform;
                    break;
                case 5:
                    currSpawnPoint = enemiesEmpty.transform.GetChild(4).gameObject.transform;
                    break;
                default:
                    break;
            }
        }
        else
        {
            innerChanceNum = Random.Range(1, 5);
            switch (innerChanceNum)
            {
                case 1:
                    currSpawnPoint = enemiesEmpty.transform.GetChild(5).gameObject.transform;
                    break;
                case 2:
                    currSpawnPoint = enemiesEmpty.transform.GetChild(6).gameObject.transform;
                    break;
                case 3:
                    currSpawnPoint = enemiesEmpty.transform.GetChild(7).gameObject.transform;
                    break;
                case 4:
                    currSpawnPoint = enemiesEmpty.transform.GetChild(8).gameObject.transform;
                    break;
                default:
                    break;
            }
        }

        GameObject farmer;
        // The prefab follows the player's farmerS flag at spawn time, and the farmer is parented
        // to its spawn point.
        if(!plyrCtrl.farmerS)
        {
            farmer = Instantiate(farmerPrefab, currSpawnPoint);
        }
        else
        {
            farmer = Instantiate(farmerSPrefab, currSpawnPoint);
        }
        spawnedFarmers++;
    }
    void Start()
    {
        AllStartCommands();
    }

    // Update is called once per frame
    void Update()
    {
        // Clearing spawningFarmers pauses the whole loop, including the end-of-round check.
        if (spawningFarmers == true)
        {
            Rounds();
        }
    }
}
