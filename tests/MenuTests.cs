/*
 * Checks the main menu and the two loading scenes through the Play helpers. The menu plays one
 * song, turns its head anchor and faces its farmers, and its buttons either change
 * Engine.SceneName or set Engine.QuitRequested. The loading scenes cycle their dots and then load
 * their target scene.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MenuTests : Play
{
    [Fact]
    public void J1_MenuSpinsPlaysOneSongThenPlayAndQuit()
    {
        Start("Main Menu");
        // Of all lines on the first screen, exactly one is a song sound.
        Assert.Single(Screen.Split('\n'), l => l.StartsWith("sound Song "));
        var anchor = GameObject.Find("Head Anchor").transform;
        float yaw = anchor.rotation.eulerAngles.y;
        Run("60");
        // Over 60 frames the anchor turns 10 degrees. The modulo keeps a start near 355 comparable
        // with a result past 360, and the check is to one decimal place.
        Assert.Equal((yaw + 10) % 360, anchor.rotation.eulerAngles.y, 1);

        Run("1 click:PlayGame");
        Assert.Equal("LoadingScreenToGame", Engine.SceneName);

        Start("Main Menu");
        // Run returns the last screen, whose last line reads "quit" once QuitGame is clicked.
        Assert.EndsWith("quit\n", Run("5 click:QuitGame"));
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void J2_RotatingMenuFarmersFaceTheDuck()
    {
        Start("Main Menu");
        var duck = GameObject.Find("Duck").transform.position;
        var farmer = GameObject.Find("Farmer 1").transform;
        var toDuck = (duck - farmer.position).normalized;
        // Farmer 1's forward matches the unit vector to the duck within 1e-4, while Farmer 3 keeps
        // the identity rotation.
        Assert.True((farmer.forward - toDuck).magnitude < 1e-4f);
        Assert.True(GameObject.Find("Farmer 3").transform.rotation == Quaternion.identity);
    }

    [Fact]
    public void J3_LoadingDotsCycleThenTheNextSceneLoads()
    {
        Start("LoadingScreenToGame");
        var dots = GameObject.Find("Dots").GetComponent<TextMeshProUGUI>();
        Assert.Equal("", dots.text);
        // Each step of 30 frames adds a dot, and the fourth step clears them.
        var seen = Enumerable.Range(0, 4).Select(_ => { Run("30"); return dots.text; }).ToList();
        Assert.Equal(new[] { ".", "..", "...", "" }, seen);
        // 130 more frames load the main scene, and the menu's loading scene needs up to 240.
        Run("130");
        Assert.Equal("Main Scene", Engine.SceneName);

        Start("LoadingScreenToMenu");
        Assert.Equal("LoadingScreenToMenu", Engine.SceneName);
        Run("240");
        Assert.Equal("Main Menu", Engine.SceneName);
    }
}
