/*
 * Ammo pickup that adds plusAmmoAmount to the touching player's reserve and then removes itself,
 * or expires on its own. Start launches LifeSpan, which waits 30 seconds, then toggles the first
 * child off and on five times at half-second steps, then destroys the object about 35 seconds
 * after spawning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class AmmoStash : MonoBehaviour
{

    public int plusAmmoAmount;
    private GunShooting gunScript;

    private void Start()
    {
        StartCoroutine(LifeSpan());
    }
    private void OnTriggerEnter(Collider other)
    {
        try
        {
            // The gun is looked up through a fixed child path before the tag check, so colliders
            // without that path throw and the empty catch ignores them.
            gunScript = other.transform.GetChild(0).GetChild(2).GetChild(0).GetChild(0).GetComponent<GunShooting>();
            if (other.tag == "Player")
            {
                // The reserve grows with no upper limit, unlike the shop and bonus refills, which
                // set it to startAmmo.
                gunScript.ammoLeft = gunScript.ammoLeft + plusAmmoAmount;
                Destroy(this.gameObject);
            }
        }
        catch { }
    }

    private IEnumerator LifeSpan()
    {
        while (true)
        {
            yield return new WaitForSeconds(30);
            transform.GetChild(0).gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f);
            transform.GetChild(0).gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            transform.GetChild(0).gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f);
            transform.GetChild(0).gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            transform.GetChild(0).gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f);
            transform.GetChild(0).gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            transform.GetChild(0).gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f);
            transform.GetChild(0).gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            transform.GetChild(0).gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f);
            transform.GetChild(0).gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            Destroy(this.gameObject);
        }
    }
} 
