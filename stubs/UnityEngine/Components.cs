// Stand-in for Unity: the built-in components that the scripts use (animation, audio, particles,
// renderers, camera, canvas, nav mesh agent, UI and text). Nothing is drawn or heard: sounds
// that start are listed for the host to show.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A clip of the animator's table: plays while its bool parameter is true, or once when its trigger is set.</summary>
    public class AnimationClip
    {
        public string parameter;
        public int layer;
        public float length;
        public bool loop;
        public AnimationEvent[] events;

        public AnimationClip(string parameter, float length, bool loop, int layer, params AnimationEvent[] events)
        {
            this.parameter = parameter;
            this.length = length;
            this.loop = loop;
            this.layer = layer;
            this.events = events;
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public AnimationEvent(float time, string functionName) { this.time = time; this.functionName = functionName; }
    }

    /// <summary>
    /// Keeps its parameters and plays its clip table: on each layer the first clip in the table
    /// whose condition holds plays, and its events are sent by name to this object's scripts.
    /// </summary>
    public class Animator : Behaviour, Engine.ISteppable
    {
        public List<AnimationClip> clips = new List<AnimationClip>();

        readonly Dictionary<string, int> values = new Dictionary<string, int>();
        readonly HashSet<string> triggers = new HashSet<string>();
        readonly Dictionary<AnimationClip, (float time, bool byTrigger, bool done)> playing = new Dictionary<AnimationClip, (float, bool, bool)>();

        public void SetBool(string name, bool value) { values[name] = value ? 1 : 0; }
        public void SetInteger(string name, int value) { values[name] = value; }
        public void SetTrigger(string name) { triggers.Add(name); }
        public bool GetBool(string name) => values.TryGetValue(name, out var v) && v != 0;

        void Engine.ISteppable.Step(float deltaTime)
        {
            var busyLayers = new HashSet<int>();
            foreach (var clip in clips)
            {
                bool on = GetBool(clip.parameter) && !busyLayers.Contains(clip.layer);
                if (!playing.TryGetValue(clip, out var state))
                {
                    if (busyLayers.Contains(clip.layer) || !(on || triggers.Remove(clip.parameter))) continue;
                    state = (0, !on, false);
                }
                else if (!on && !state.byTrigger)
                {
                    playing.Remove(clip);
                    continue;
                }
                busyLayers.Add(clip.layer);
                float from = state.time;
                state.time += deltaTime;
                if (!state.done) Fire(clip, from, state.time);
                if (state.time >= clip.length)
                {
                    if (clip.loop)
                    {
                        state.time -= clip.length;
                        Fire(clip, 0, state.time);
                    }
                    else state.done = true;
                }
                if (state.done && state.byTrigger) playing.Remove(clip);
                else playing[clip] = state;
            }
        }

        void Fire(AnimationClip clip, float from, float to)
        {
            foreach (var e in clip.events.Where(e => e.time > from && e.time <= to))
                if (!Engine.SendMessage(gameObject, e.functionName))
                    Engine.Log($"'{gameObject.name}' AnimationEvent '{e.functionName}' has no receiver!");
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public void Play() => Engine.Sounds.Add($"{name}: {clip?.name}");
        public void PlayOneShot(AudioClip oneShot) => Engine.Sounds.Add($"{name}: {oneShot?.name}");
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.AI
{
    /// <summary>Walks straight toward its destination at its speed, turned to face the way it walks.</summary>
    public class NavMeshAgent : Behaviour, Engine.ISteppable
    {
        public float speed = 3.5f;
        public bool isStopped;
        Vector3? destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        void Engine.ISteppable.Step(float deltaTime)
        {
            if (isStopped || destination == null) return;
            Vector3 here = transform.position, target = destination.Value;
            var way = new Vector3(target.x - here.x, 0, target.z - here.z);
            float distance = way.magnitude;
            if (distance < 1e-4f) return;
            transform.position = here + way * (System.MathF.Min(speed * deltaTime, distance) / distance);
            transform.rotation = Quaternion.LookRotation(way, Vector3.up);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1f;
    }

    public class RawImage : Behaviour { }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
