/*
 * Game-state controller for pause, death and menu actions. Each frame, Escape toggles the pause:
 * pausing saves the player's anchor rotation, and PauseGame then stops time, swaps the HUD canvas
 * for the pause canvas and frees the cursor. Resuming reverses this and restores the saved
 * rotation. While the player is dead, the death screen is rebuilt every frame and PauseGame does
 * nothing.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using TMPro;

public class EverythingScript : MonoBehaviour
{

    [Header("Script")]
    [SerializeField] private GameObject gameObjectsEmpty;
    private GameObjects gameObjectsScript;
    [SerializeField] private GameObject normalCanvas;
    [SerializeField] private GameObject pauseCanvas, deathCanvas;
    [SerializeField] private PlyrCtrl plyrCtrl;
    [SerializeField] private CharacterController plyrCharControl;
    [SerializeField] private SkinnedMeshRenderer plyrSkinnedMeshRenderer;

    public GameObject lOne, lTwo, lThree, lFour, lFive, clueText;
    [SerializeField] private GameObject versionText;
    public bool gotClue, gamePaused;
    public Vector3 lastAnchorRotation;
    public void AudioPlaying(string audio) {
    }

    [Header("Audio")]
    [SerializeField] private AudioClip gunShotAudio;

    void Start()
    {
        gameObjectsScript = gameObjectsEmpty.GetComponent<GameObjects>();
    }

    void Update()
    {

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (!gamePaused)
            {
                // Saved before pausing so the camera anchor can be put back exactly on resume;
                // ClueScript saves it the same way when it pauses.
                lastAnchorRotation = plyrCtrl.GetAnchorRotation();

                gamePaused = true;
                PauseGame(gamePaused);
            }
            else
            {
                try
                {
                    // After a clue has been picked up, the first unpause removes its text. gotClue
                    // stays true, so later presses repeat the Destroy inside the try.
                    if (gotClue)
                    {
                        Destroy(clueText);
                    }
                }
                catch { }
                gamePaused = false;
                PauseGame(gamePaused);
                plyrCtrl.SetAnchorRotation(lastAnchorRotation);
            }
        }

        // This runs every frame while the player is dead, not once, so every step of DeathScreen
        // is repeated each frame.
        if (plyrCtrl.isDead)
        {
            DeathScreen();
        }
    }

    public void DeathScoreBoardSet()
    {
        // Fills the first four text children of the death canvas's first child, in the order
        // round, kills, score and shots fired.
        deathCanvas.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "Round:" + (gameObjectsScript.currentRound).ToString();
        deathCanvas.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = "Kills:" + (plyrCtrl.farmersKilled).ToString();
        deathCanvas.transform.GetChild(0).GetChild(2).GetComponent<TextMeshProUGUI>().text = "Score:" + (plyrCtrl.totalScore).ToString();
        deathCanvas.transform.GetChild(0).GetChild(3).GetComponent<TextMeshProUGUI>().text = "ShotsFired:" + (plyrCtrl.shotsFiredNum).ToString();
    }

    public void DeathScreen()
    {
        Destroy(versionText);
        plyrCharControl.enabled = false; 
        plyrSkinnedMeshRenderer.enabled = false;
        normalCanvas.GetComponent<Canvas>().enabled = false;
        // Time scale is not touched here, so the game keeps running behind the death screen unless
        // it was already paused.
        pauseCanvas.SetActive(true);
        DeathScoreBoardSet();
        deathCanvas.SetActive(true);
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    public void PauseGame(bool pausing)
    {
        // Once the player is dead this method changes nothing, so neither Escape nor a clue can
        // pause or unpause the game.
        if (!plyrCtrl.isDead)
        {
            if (pausing)
            {
                Time.timeScale = 0;
                normalCanvas.GetComponent<Canvas>().enabled = false;
                pauseCanvas.SetActive(true);
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
            }
            else
            {
                Time.timeScale = 1;
                pauseCanvas.SetActive(false);
                normalCanvas.GetComponent<Canvas>().enabled = true;
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            }
        }
    }

    public void GoMainMenu()
    {
        // The pause screen stopped time; the loading screen waits on game time.
        Time.timeScale = 1;
        SceneManager.LoadScene("LoadingScreenToMenu");
    }

    public void QuitInGame()
    {
        Application.Quit();
    }
}
