/*
 * Shows a loading screen for a random time while cycling dots in a text, then loads the game scene
 * or the main menu depending on startingGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class LoadingScreen : MonoBehaviour
{
    [SerializeField] private bool startingGame;


    [SerializeField] private float loadingSecsMin;
    [SerializeField] private float loadingSecsMax;

    private float loadingSecs;

    [SerializeField] private TextMeshProUGUI dots;

    private Coroutine loadingDots;
    private Coroutine loadingScene;

    void Start()
    {
        // Float Random.Range includes both ends, so the wait can be anywhere from loadingSecsMin
        // to loadingSecsMax.
        loadingSecs = Random.Range(loadingSecsMin, loadingSecsMax);

        loadingDots = StartCoroutine(LoadingDots());

        loadingScene = StartCoroutine(WaitForNextScene());
    }

    IEnumerator WaitForNextScene()
    {
        while (true)
        {
            yield return new WaitForSeconds(loadingSecs);
            if (startingGame)
            {
                SceneManager.LoadScene("Main Scene");
            }
            else
            {
                SceneManager.LoadScene("Main Menu");
            }
        }
    }
    /// <summary>
    /// The pattern changes every half second, so a full cycle takes two seconds.
    /// </summary>
    IEnumerator LoadingDots()
    {
        while (true)
        {
            dots.text = "";
            yield return new WaitForSeconds(0.5f);
            dots.text = ".";
            yield return new WaitForSeconds(0.5f);
            dots.text = "..";
            yield return new WaitForSeconds(0.5f);
            dots.text = "...";
            yield return new WaitForSeconds(0.5f);
        }
    }

    // Update is called once per frame
    void Update()
    {
       
    }
}
