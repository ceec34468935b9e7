/*
 * Sells ammo refills at a trigger zone, with prices rising over the first four purchases. Update
 * looks up the player's current gun through a fixed hierarchy path each frame and hides the prompt
 * if none is found or the gun already holds full ammo. While the player stays inside,
 * OnTriggerStay shows the prompt and handles the F key. Each purchase refills through AmmoRefill,
 * deducts that tier's cost from the score and shows the next price.
 */
using UnityEngine;
using UnityEngine.AI;
using TMPro;

public class AmmoShop : MonoBehaviour
{

    [Header("ScriptControl")]
    [SerializeField] private PlyrCtrl plyrCtrl;
    [SerializeField] private GunShooting gunScript;
    [SerializeField] private GameObject canvas;
    private TextMeshProUGUI text;
    /// <summary>
    /// One flag per price tier; once a flag is set, this shop never offers that tier again.
    /// </summary>
    private bool boughtFirst, boughtSecond, boughtThird, boughtFourth;
    private bool setCanvAct, gotGunScript;

    public int firstAmmoCost, secondAmmoCost, thirdAmmoCost, fourthAmmoCost, fifthAmmoCost;
    void TriggerEnterFunc()
    {
        if (gotGunScript && gunScript.hasMaxAmmo == false) {
            if (!setCanvAct)
            {
                canvas.SetActive(true);
                setCanvAct = true;
            }

            // The first branch wins whose cost is below the current score and, for the first four
            // tiers, whose flag is unset; after that the fifth price repeats without limit. With
            // costs 500 and 1000 and a score of 700, a press buys the first tier and leaves 200.
            if (Input.GetKeyDown(KeyCode.F))
            {
                if (plyrCtrl.score > firstAmmoCost && !(boughtFirst))
                {
                    AmmoRefill();
                    boughtFirst = true;
                    text.text = "Buy Ammo (F) ($" + (secondAmmoCost).ToString() + ")";
                    plyrCtrl.score = plyrCtrl.score - firstAmmoCost;
                }
                else if (plyrCtrl.score > secondAmmoCost && !(boughtSecond))
                {
                    AmmoRefill();
                    boughtSecond = true;
                    text.text = "Buy Ammo (F) ($" + (thirdAmmoCost).ToString() + ")";
                    plyrCtrl.score = plyrCtrl.score - secondAmmoCost;
                }
                else if (plyrCtrl.score > thirdAmmoCost && !(boughtThird))
                {
                    AmmoRefill();
                    boughtThird = true;
                    text.text = "Buy Ammo (F) ($" + (fourthAmmoCost).ToString() + ")";
                    plyrCtrl.score = plyrCtrl.score - thirdAmmoCost;
                }
                else if (plyrCtrl.score > fourthAmmoCost && !(boughtFourth))
                {
                    AmmoRefill();
                    boughtFourth = true;
                    text.text = "Buy Ammo (F) ($" + (fifthAmmoCost).ToString() + ")";
                    plyrCtrl.score = plyrCtrl.score - fourthAmmoCost;
                }
                else if (plyrCtrl.score > fifthAmmoCost)
                {
                    AmmoRefill();
                    plyrCtrl.score = plyrCtrl.score - fifthAmmoCost;
                }
            }
        }
    }

    private void AmmoRefill()
    {
        try
        {
            gunScript.roundsLeft = gunScript.magSize;
            // Reserve ammo is raised to startAmmo only when it is at or below it, so a larger
            // reserve is kept: with startAmmo 120, a reserve of 40 becomes 120 while 200 stays
            // 200.
            if (gunScript.ammoLeft <= gunScript.startAmmo)
            {
                gunScript.ammoLeft = gunScript.startAmmo;
            }
            gunScript.magIsOut = false;
            gunScript.outOfAmmo = false;
        }
        catch { }
    }

    void TriggerExitFunc()
    {
        canvas.SetActive(false);
        setCanvAct = false;
    }

    private void Start()
    {
        plyrCtrl = (transform.parent.parent.GetChild(0).GetChild(0).GetChild(0).GetComponent<PlyrCtrl>());
        text = (canvas.transform.GetChild(0).GetComponent<TextMeshProUGUI>());
        text.text = "Buy Ammo (F) ($" + (firstAmmoCost).ToString() + ")";
    }

    void Update()
    {
        try
        {
            gunScript = transform.parent.parent.GetChild(0).GetChild(0).GetChild(2).GetChild(0).GetChild(0).GetComponent<GunShooting>();
            gotGunScript = true;
            if (gunScript.hasMaxAmmo == true)
            {
                TriggerExitFunc();
            }
        }
        catch
        {
            gunScript = null;
            gotGunScript = false;
            TriggerExitFunc();
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player")
        {
            TriggerEnterFunc();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Any collider leaving hides the prompt, not only the player.
        TriggerExitFunc();
    }
}
