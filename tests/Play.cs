using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>Plays a scene of the example through its own input lines, as the start does.</summary>
public abstract class Play
{
    protected string Screen;

    protected void Start(string scene = "Main Scene", int seed = 1)
    {
        UnityEngine.Random.InitState(seed);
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

    protected static GameObjects Rounds => GameObject.Find("GameObjects").GetComponent<GameObjects>();

    /// <summary>The farmers standing at the spawn points, dying ones included.</summary>
    protected static List<FarmerType1> Farmers()
    {
        var enemies = GameObject.Find("Enemies").transform;
        return Enumerable.Range(0, 9).Select(enemies.GetChild)
            .SelectMany(point => Enumerable.Range(0, point.childCount).Select(point.GetChild))
            .Select(t => t.GetComponent<FarmerType1>()).Where(f => f != null).ToList();
    }

    /// <summary>The farmer's hit box with this tag.</summary>
    protected static Transform Part(Transform t, string tag)
    {
        if (t.tag == tag) return t;
        return Enumerable.Range(0, t.childCount).Select(i => Part(t.GetChild(i), tag)).FirstOrDefault(p => p != null);
    }

    protected static float DistanceToPlayer(Component c) => (c.transform.position - PlayerBody.position).magnitude;

    protected static void SetField(object target, string name, object value) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

    protected static T GetField<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

    /// <summary>Turns the view with the mouse, a frame at a time, until the crosshair is on the point (mouse sensitivity 2, inverted upside down).</summary>
    protected void AimAt(Vector3 point)
    {
        for (int i = 0; i < 10; i++)
        {
            var camera = GameObject.Find("Camera").transform;
            Vector3 now = camera.forward, wanted = (point - camera.position).normalized;
            float turn = (Yaw(wanted) - Yaw(now) + 540) % 360 - 180;
            float tilt = (MathF.Asin(wanted.y) - MathF.Asin(now.y)) * Mathf.Rad2Deg;
            if (MathF.Abs(turn) + MathF.Abs(tilt) < 0.1f) return;
            float sign = Player.isNormal ? 0.5f : -0.5f;
            Run(FormattableString.Invariant($"1 MouseX={turn * sign} MouseY={tilt * sign}"));
        }
    }

    static float Yaw(Vector3 v) => MathF.Atan2(v.x, v.z) * Mathf.Rad2Deg;

    /// <summary>Waits, a line of frames at a time, until the condition holds.</summary>
    protected void RunUntil(Func<bool> condition, string line = "10", int lines = 300)
    {
        for (int i = 0; i < lines && !condition(); i++) Run(line);
        if (!condition()) throw new TimeoutException("the condition never held");
    }
}
