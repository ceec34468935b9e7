/*
 * Power-up pickup whose kind comes from bonusType, which the spawner sets after Instantiate
 * returns and before Start reads it: 1 is max ammo, 2 medkit, 3 insta-kill and 4 double points,
 * and each shows its own render. When the player touches it, it applies the effect, disables the
 * collider and runs DestroySelf. DestroySelf hides the renders, plays the child-1 particle burst
 * and destroys the object after 0.8 seconds. If nobody touches it, LifeSpan blinks it for five
 * seconds after 30 and then destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class BonusesScript : MonoBehaviour
{

    [Header("Type")]
    public int lifetime;
    public int bonusType;
    public int bonusesAmount = 2;
    [SerializeField] private bool maxAmmo, medkit, instaKill, doublePoints;

    [Header("Script")]
    [SerializeField] private GameObject[] bonusesRenders;
    private PlyrCtrl plyrCtrl;
    private ParticleSystem particleSys;

    private IEnumerator DestroySelf()
    {
        while (true)
        {
            // Hiding every render and showing child 1 leaves only the particle effect visible
            // during the 0.8 second wait.
            for (int x = 0; x < bonusesRenders.Length; x++)
            {
                bonusesRenders[x].SetActive(false);
            }
            transform.GetChild(1).gameObject.SetActive(true);
            particleSys.Play();
            yield return new WaitForSeconds(0.8f);
            Destroy(this.gameObject);
        }
    }

    private IEnumerator LifeSpan()
    {
        while (true)
        {
            yield return new WaitForSeconds(30);
            // The children from index 2 up to bonusesRenders.Length + 1 must each carry a
            // MeshRenderer; with four renders that is children 2 to 5. The ten toggles alternate
            // off and on at half-second steps.
            for (int x = 2; x < bonusesRenders.Length + 2; x++)
            {
                transform.GetChild(x).GetComponent<MeshRenderer>().enabled = false;
            }
            
            yield return new WaitForSeconds(0.5f);
            for (int x = 2; x < bonusesRenders.Length + 2; x++)
            {
                transform.GetChild(x).GetComponent<MeshRenderer>().enabled = true;
            }

            yield return new WaitForSeconds(0.5f);
            for (int x = 2; x < bonusesRenders.Length + 2; x++)
            {
                transform.GetChild(x).GetComponent<MeshRenderer>().enabled = false;
            }

            yield return new WaitForSeconds(0.5f);
            for (int x = 2; x < bonusesRenders.Length + 2; x++)
            {
                transform.GetChild(x).GetComponent<MeshRenderer>().enabled = true;
            }

            yield return new WaitForSeconds(0.5f);
            for (int x = 2; x < bonusesRenders.Length + 2; x++)
            {
                transform.GetChild(x).GetComponent<MeshRenderer>().enabled = false;
            }

            yield return new WaitForSeconds(0.5f);
            for (int x = 2; x < bonusesRenders.Length + 2; x++)
            {
                transform.GetChild(x).GetComponent<MeshRenderer>().enabled = true;
            }

            yield return new WaitForSeconds(0.5f);
            for (int x = 2; x < bonusesRenders.Length + 2; x++)
            {
                transform.GetChild(x).GetComponent<MeshRenderer>().enabled = false;
            }

            yield return new WaitForSeconds(0.5f);
            for (int x = 2; x < bonusesRenders.Length + 2; x++)
            {
                transform.GetChild(x).GetComponent<MeshRenderer>().enabled = true;
            }

            yield return new WaitForSeconds(0.5f);
            for (int x = 2; x < bonusesRenders.Length + 2; x++)
            {
                transform.GetChild(x).GetComponent<MeshRenderer>().enabled = false;
            }

            yield return new WaitForSeconds(0.5f);
            for (int x = 2; x < bonusesRenders.Length + 2; x++)
            {
                transform.GetChild(x).GetComponent<MeshRenderer>().enabled = true;
            }

            yield return new WaitForSeconds(0.5f);
            Destroy(this.gameObject);
        }
    }

    private void Start()
    {
        StartCoroutine(LifeSpan());
        // The player controller is located by its object name in the scene, so that name must
        // match exactly.
        plyrCtrl = GameObject.Find("{Duck Controller}").transform.GetComponent<PlyrCtrl>();
        particleSys = transform.GetChild(1).GetComponent<ParticleSystem>();

        // A bonusType outside 1 to 4 leaves every flag false and shows no render, so touching the
        // pickup only plays the disappear effect.
        if (bonusType == 1)
        { maxAmmo = true; bonusesRenders[0].SetActive(true); } else { maxAmmo = false; }
        if (bonusType == 2)
        { medkit = true; bonusesRenders[1].SetActive(true); } else { medkit = false; }
        if (bonusType == 3)
        { instaKill = true; bonusesRenders[2].SetActive(true); } else { instaKill = false; }
        if (bonusType == 4)
        { doublePoints = true; bonusesRenders[3].SetActive(true); } else { doublePoints = false; }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            if (maxAmmo)
            {
                try
                {
                    // Same refill as the ammo shop: a full magazine, and the reserve raised to
                    // startAmmo if it is at or below it. The catch covers a missing weapon or gun
                    // component.
                    GunShooting gunScript = plyrCtrl.currentWeapon.GetComponent<GunShooting>();
                    gunScript.roundsLeft = gunScript.magSize;
                    if (gunScript.ammoLeft <= gunScript.startAmmo)
                    {
                        gunScript.ammoLeft = gunScript.startAmmo;
                    }
                    gunScript.magIsOut = false;
                    gunScript.outOfAmmo = false;
                }
                catch { }
            }

            if (medkit)
            {
                // With maxHealth 100 and healthBonusAmount 25, health of 60 becomes 100 and health
                // of 100 becomes 125. Health already at 125 is set to 125 again, so the bonus does
                // not stack.
                if (plyrCtrl.currentHealth >= plyrCtrl.maxHealth)
                {
                    plyrCtrl.currentHealth = (plyrCtrl.maxHealth + plyrCtrl.healthBonusAmount);
                }
                else
                {
                    plyrCtrl.currentHealth = plyrCtrl.maxHealth;
                }
            }

            if (instaKill)
            {
                plyrCtrl.hasInstaKill = true;
                plyrCtrl.newInstaKill = true;
                plyrCtrl.startedInstaKill = true;
            }

            // The collider is disabled, so touching the bonus again before it is destroyed does not
            // apply the effect again.
            GetComponent<Collider>().enabled = false;
            // LifeSpan keeps running alongside this, so whichever Destroy comes first removes the
            // object.
            StartCoroutine(DestroySelf());
        } 
    }
}
