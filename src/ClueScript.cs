/*
 * When anything enters its trigger, it saves the player's anchor rotation, pauses the game through
 * EverythingScript with gotClue set, shows the clue text and destroys itself. The collider must
 * sit two levels below EverythingScript.
 */
using UnityEngine;
using UnityEngine.AI;

public class ClueScript : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        var everythingScript = other.transform.parent.parent.GetComponent<EverythingScript>();
        var plyrCtrl = other.transform.GetChild(0).GetChild(0).GetComponent<PlyrCtrl>();
        everythingScript.lastAnchorRotation = plyrCtrl.GetAnchorRotation();
        everythingScript.gotClue = true;
        everythingScript.gamePaused = true;
        everythingScript.PauseGame(everythingScript.gamePaused);
        everythingScript.clueText.SetActive(true);
        Destroy(this.gameObject);
    }
}
