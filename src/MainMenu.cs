/*
 * Main menu: frees the cursor, sets a random start angle for the slowly spinning camera, starts
 * one random song, and loads the loading screen or quits when its buttons are pressed.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    [Header("Control")]

    [SerializeField] private float cameraSpeed;

    int randSongNum;

    int songAmount = 0;

    [Header("Declare")]

    [SerializeField] private GameObject headAnchor;

    [SerializeField] private GameObject farmers;

    [SerializeField] private GameObject music;

    [SerializeField] private List<AudioSource> songs;

    void Start()
    {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;


        // Integer Random.Range excludes the max, so the start angle is 1 to 360 degrees.
        int randFloat = Random.Range(1, 361);
        headAnchor.transform.Rotate(transform.up, randFloat);
       

        // GetChild throws once x passes the child count, and the catch then plays one of the
        // collected songs at random.
        for (int x = 0; x < 100; ++x)
        {
            try
            {
                songs.Add(music.transform.GetChild(x).gameObject.GetComponent<AudioSource>());
                songAmount = songAmount + 1;
            }
            catch
            {
                randSongNum = Random.Range(0, songAmount);
                songs[randSongNum].Play();
                break;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Turns 0.1 × cameraSpeed degrees per second; a cameraSpeed of 50 gives a full turn in 72
        // seconds.
        headAnchor.transform.Rotate(0, (0.1f * cameraSpeed) * Time.deltaTime, 0);
    }

    public void PlayGame()
    {
        SceneManager.LoadScene("LoadingScreenToGame");
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
