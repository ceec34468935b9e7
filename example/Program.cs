// The host's part: starts at a scene, reads the player's input from standard input, one line a
// step ("FRAMES [TOKEN...]"), runs the frames with those tokens held and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public static class Program
{
    static readonly string[] Keys = { "F", "G", "H", "R", "Escape", "Fire", "Aim", "Jump" };
    static readonly Dictionary<string, string> Axes = new Dictionary<string, string>
    {
        ["Horizontal"] = "Horizontal", ["Vertical"] = "Vertical", ["MouseX"] = "Mouse X", ["MouseY"] = "Mouse Y",
    };

    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "Main Menu");
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) Console.Write(Step(line));
    }

    public static void Start(string scene)
    {
        Scenes.Register();
        Time.timeScale = 1;
        Engine.QuitRequested = false;
        Engine.LoadScene(scene);
    }

    /// <summary>Runs one line of input and returns the screen after it.</summary>
    public static string Step(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        var held = new List<string>();
        var axes = new Dictionary<string, float>();
        var clicks = new List<string>();
        foreach (var token in words.Skip(1))
        {
            var pair = token.Split('=');
            if (token.StartsWith("click:")) clicks.Add(token.Substring(6));
            else if (pair.Length == 2 && Axes.ContainsKey(pair[0]) && float.TryParse(pair[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                axes[Axes[pair[0]]] = value;
            else if (Keys.Contains(token)) held.Add(token);
            else return $"unknown token '{token}'\n";
        }
        if (!int.TryParse(words[0], out int frames) || frames < 0) return "a line is FRAMES [TOKEN...]\n";
        for (int frame = 0; frame < frames && !Engine.QuitRequested; frame++)
        {
            Input.SetState(held, axes);
            if (frame == 0) clicks.ForEach(Engine.Click);
            Engine.Frame();
        }
        return Screen();
    }

    /// <summary>What the player sees and hears: camera, cursor, effects, visible UI, sounds and the console.</summary>
    public static string Screen()
    {
        var screen = new StringBuilder();
        screen.AppendLine(FormattableString.Invariant($"== {Engine.SceneName}  t={Time.time:F2}s"));
        var objects = new List<GameObject>();
        foreach (var root in Engine.Roots) Visible(root, true, objects);
        var camera = objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        if (camera != null)
        {
            var t = camera.transform;
            var angles = t.rotation.eulerAngles;
            float pitch = angles.x > 180 ? angles.x - 360 : angles.x;
            screen.AppendLine(FormattableString.Invariant(
                $"camera {t.position} yaw {angles.y:F1} pitch {pitch:F1} fov {camera.fieldOfView:F0}{(t.up.y < 0 ? " upside down" : "")}"));
            // What the camera sees: the animated characters in its view, and what lies under the crosshair.
            foreach (var body in objects.Where(o => o.GetComponent<Animator>() != null && o.transform.parent != null))
            {
                var way = t.InverseTransformPoint(body.transform.position);
                float turn = MathF.Atan2(way.x, way.z) * Mathf.Rad2Deg;
                if (way.z <= 0 || MathF.Abs(turn) >= camera.fieldOfView) continue;
                var bar = body.transform.parent.GetComponent<FarmerType1>()?.healthBarEmpty;
                screen.AppendLine(FormattableString.Invariant($"seen {body.transform.parent.name} {way.magnitude:F1} m, {MathF.Abs(turn):F1} {(turn < 0 ? "left" : "right")}")
                    + (bar != null && bar.activeSelf ? FormattableString.Invariant($", health bar {bar.transform.GetChild(0).localScale.x:F2}") : ""));
            }
            var hit = Physics.RaycastAll(t.position, t.forward, 1000).FirstOrDefault();
            if (hit.collider != null) screen.AppendLine(FormattableString.Invariant($"crosshair {hit.collider.name} [{hit.collider.tag}] {hit.distance:F1} m"));
        }
        screen.AppendLine($"cursor {(Cursor.visible ? "visible" : "hidden")}, {Cursor.lockState.ToString().ToLower()}");
        var profile = objects.Select(o => o.GetComponent<Volume>()).FirstOrDefault(v => v != null && v.enabled)?.profile;
        if (profile != null)
        {
            profile.TryGet(out ChromaticAberration chromatic);
            profile.TryGet(out Vignette vignette);
            profile.TryGet(out FilmGrain grain);
            profile.TryGet(out MotionBlur blur);
            profile.TryGet(out DepthOfField depth);
            profile.TryGet(out ColorAdjustments colour);
            screen.AppendLine(FormattableString.Invariant(
                $"effects: chromatic {chromatic?.intensity.value:F2}, vignette {vignette?.intensity.value:F2}, grain {grain?.intensity.value:F2}, blur {blur?.intensity.value:F2}, depth end {depth?.gaussianEnd.value:F1}, saturation {colour?.saturation.value:F0}"));
        }
        foreach (var o in objects)
        {
            var text = o.GetComponent<TextMeshProUGUI>();
            var image = o.GetComponent<Image>();
            var raw = o.GetComponent<RawImage>();
            if (text != null && text.enabled) screen.AppendLine($"text {o.name}: \"{text.text}\"");
            if (image != null && image.enabled) screen.AppendLine(FormattableString.Invariant($"image {o.name}: fill {image.fillAmount:F2}"));
            if (raw != null && raw.enabled) screen.AppendLine($"raw image {o.name}");
        }
        foreach (var sound in Engine.Sounds.GroupBy(s => s))
            screen.AppendLine($"sound {sound.Key}{(sound.Count() > 1 ? $" (x{sound.Count()})" : "")}");
        foreach (var (entry, count) in Engine.Console)
            screen.AppendLine($"console: {entry}{(count > 1 ? $" (x{count})" : "")}");
        Engine.Sounds.Clear();
        Engine.Console.Clear();
        if (Engine.QuitRequested) screen.AppendLine("quit");
        return screen.ToString();
    }

    /// <summary>The active objects, each with whether it is shown: under no disabled Canvas.</summary>
    static void Visible(GameObject o, bool shown, List<GameObject> objects)
    {
        if (!o.activeSelf) return;
        var canvas = o.GetComponent<Canvas>();
        shown &= canvas == null || canvas.enabled;
        if (shown) objects.Add(o);
        for (int i = 0; i < o.transform.childCount; i++) Visible(o.transform.GetChild(i).gameObject, shown, objects);
    }
}
