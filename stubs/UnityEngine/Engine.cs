// Stand-in for Unity: the frame loop, scene loading, messages sent by name, time, input, the
// cursor, the console and quitting. The host registers how each scene is built, sets the input
// state and steps frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Host side of the stand-in: scenes, the frame loop and what a frame left to show.</summary>
    public static class Engine
    {
        public const float FrameSeconds = 1f / 60f;

        /// <summary>How the host builds each scene, by the name that SceneManager.LoadScene gives.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        public static string SceneName { get; private set; }
        public static bool QuitRequested { get; set; }
        public static int frameCount { get; private set; }

        /// <summary>"source: clip" for each sound started since the host last cleared it.</summary>
        public static readonly List<string> Sounds = new List<string>();

        /// <summary>The console: each line with the number of times it came in a row of repeats.</summary>
        public static readonly List<(string line, int count)> Console = new List<(string, int)>();

        internal static readonly List<GameObject> roots = new List<GameObject>();
        public static IReadOnlyList<GameObject> Roots => roots;
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static string pendingScene;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Replaces the scene now with the one built for this name (empty if none is).</summary>
        public static void LoadScene(string name)
        {
            foreach (var root in roots.ToList()) DestroyNow(root);
            roots.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            Physics.Reset();
            pendingScene = null;
            SceneName = name;
            if (Scenes.TryGetValue(name, out var build)) build();
            foreach (var root in roots.ToList()) Awaken(root);
        }

        internal static void RequestScene(string name) { pendingScene = name; }

        /// <summary>One frame: Start, physics, Update, animation, coroutines, then destroys and scene loads.</summary>
        public static void Frame()
        {
            frameCount++;
            Time.deltaTime = FrameSeconds * Time.timeScale;
            Time.exactTime += Time.deltaTime;

            var behaviours = SceneObjects().SelectMany(o => o.components).OfType<Behaviour>().ToList();
            foreach (var b in behaviours.Where(b => !b.started && b.enabled && Live(b)))
            {
                b.started = true;
                Send(b, "Start");
            }
            if (Time.deltaTime > 0) Physics.Step();
            foreach (var b in behaviours.Where(b => b.started)) if (b.enabled && Live(b)) Send(b, "Update");
            foreach (var b in behaviours)
                if (b.enabled && Live(b)) (b as ISteppable)?.Step(Time.deltaTime);
            foreach (var c in coroutines.ToList()) if (c.Due) c.Resume();
            coroutines.RemoveAll(c => c.done);

            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            Input.EndFrame();
            if (pendingScene != null) LoadScene(pendingScene);
        }

        internal interface ISteppable { void Step(float deltaTime); }

        internal static bool Live(Component c) => !c.destroyed && c.gameObject.activeInHierarchy;

        internal static bool InScene(GameObject o)
        {
            while (o.transform.parent != null) o = o.transform.parent.gameObject;
            return roots.Contains(o);
        }

        /// <summary>The scene's active objects, depth first.</summary>
        internal static IEnumerable<GameObject> SceneObjects()
        {
            var stack = new Stack<GameObject>(roots.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                var o = stack.Pop();
                if (!o.active) continue;
                yield return o;
                for (int i = o.transform.children.Count - 1; i >= 0; i--) stack.Push(o.transform.children[i].gameObject);
            }
        }

        /// <summary>Awake, once, on the scripts of the active objects of this tree.</summary>
        internal static void Awaken(GameObject o)
        {
            if (!o.activeInHierarchy) return;
            foreach (var c in o.components.ToList().Where(c => !c.awoken))
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            foreach (var child in o.transform.children.ToList()) Awaken(child.gameObject);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Component component)
            {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                return;
            }
            var o = (GameObject)obj;
            foreach (var child in o.transform.children.ToList()) DestroyNow(child.gameObject);
            foreach (var c in o.components) c.destroyed = true;
            if (o.transform.parent != null) o.transform.parent.children.Remove(o.transform);
            else roots.Remove(o);
            o.destroyed = true;
        }

        /// <summary>Calls a method by name, as Unity sends its messages: private methods too; false if the script has none.</summary>
        internal static bool Send(Component target, string method, params object[] args)
        {
            if (!(target is MonoBehaviour)) return false;
            var key = (target.GetType(), method);
            if (!methods.TryGetValue(key, out var info))
            {
                for (var t = target.GetType(); info == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
                methods[key] = info;
            }
            if (info == null) return false;
            Call(() => info.Invoke(target, args), target, method);
            return true;
        }

        /// <summary>Sends a message to every script of the object; false when none has the method.</summary>
        public static bool SendMessage(GameObject o, string method, params object[] args)
        {
            bool received = false;
            foreach (var c in o.components.ToList()) received |= Send(c, method, args);
            return received;
        }

        /// <summary>A UI click: the message goes to the scripts of the scene's active objects.</summary>
        public static void Click(string method)
        {
            foreach (var o in SceneObjects().ToList()) SendMessage(o, method);
        }

        /// <summary>Runs a script's code; what it throws goes to the console and the loop goes on.</summary>
        internal static T Call<T>(Func<T> code, Component where, string method)
        {
            try { return code(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Log($"{e.GetType().Name}: {e.Message}\n  at {where.GetType().Name}.{method}");
                return default;
            }
        }

        /// <summary>Writes a console line; a repeat of the last line only counts up, as the console folds it.</summary>
        internal static void Log(string line)
        {
            if (Console.Count > 0 && Console[^1].line == line) Console[^1] = (line, Console[^1].count + 1);
            else Console.Add((line, 1));
        }
    }

    public static class Time
    {
        internal static double exactTime;
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
        public static float time => (float)exactTime;
    }

    public enum KeyCode { None, Escape, F, G, H, R }

    /// <summary>Read from the state that the host sets before each frame; keys and buttons go by name.</summary>
    public static class Input
    {
        static HashSet<string> held = new HashSet<string>(), heldLastFrame = new HashSet<string>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();

        public static void SetState(IEnumerable<string> keysAndButtons, IDictionary<string, float> axisValues)
        {
            held = new HashSet<string>(keysAndButtons);
            axes = new Dictionary<string, float>(axisValues);
        }

        internal static void EndFrame() { heldLastFrame = new HashSet<string>(held); }

        public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
        public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
        public static bool GetKeyUp(KeyCode key) => GetButtonUp(key.ToString());
        public static bool GetButtonDown(string button) => held.Contains(button) && !heldLastFrame.Contains(button);
        public static bool GetButtonUp(string button) => !held.Contains(button) && heldLastFrame.Contains(button);
        public static float GetAxis(string axis) => axes.TryGetValue(axis, out var v) ? v : 0f;
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState = CursorLockMode.None;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log(message?.ToString() ?? "Null");

        /// <summary>Drawn only in Unity's editor view; nothing here.</summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public static class Application
    {
        public static void Quit() { Engine.QuitRequested = true; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is replaced at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
    }
}
