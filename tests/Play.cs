using UnityEngine;

/// <summary>Plays a scene of the example through its own input lines, as the start does.</summary>
public abstract class Play
{
    protected string Screen;

    protected void Start(string scene = "Main Scene", int seed = 1)
    {
        Random.InitState(seed);
        Program.Start(scene);
        Run("1");
    }

    protected string Run(params string[] lines)
    {
        foreach (var line in lines) Screen = Program.Step(line);
        return Screen;
    }

    protected bool Shows(string text) => Screen.Contains(text);

    protected static PlyrCtrl Player => GameObject.Find("{Duck Controller}").GetComponent<PlyrCtrl>();

    protected static Transform PlayerBody => GameObject.Find("Player").transform;

    protected static GunShooting Gun => GameObject.Find("GunPosition").transform.GetChild(0).GetComponent<GunShooting>();

    /// <summary>Walks to the start gun and picks it up.</summary>
    protected void PickUpGun() => Run("30 Vertical=1", "1 F", "1");
}
