// Stand-in for Unity: the post-processing volume of the render pipeline, with the effects and
// parameters that the scripts set. Nothing is rendered; the values are kept for the host to show.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Holds post-processing settings as plain objects and renders nothing. A volume points to a
    /// profile, whose TryGet returns the first component of the asked type or a subclass, and
    /// clamped and minimum parameters limit each value assigned to them.
    /// </summary>
    public class Volume : Behaviour
    {
        public VolumeProfile profile;
    }

    public class VolumeProfile
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public class VolumeComponent { }

    public class FloatParameter
    {
        protected float current;
        public FloatParameter(float value) { current = value; }
        public virtual float value { get => current; set => current = value; }
    }

    public class ClampedFloatParameter : FloatParameter
    {
        public readonly float min, max;
        public ClampedFloatParameter(float value, float min, float max) : base(value) { this.min = min; this.max = max; }
        public override float value { get => current; set => current = System.Math.Clamp(value, min, max); }
    }

    public class MinFloatParameter : FloatParameter
    {
        public readonly float min;
        public MinFloatParameter(float value, float min) : base(value) { this.min = min; }
        public override float value { get => current; set => current = System.Math.Max(value, min); }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class ChromaticAberration : VolumeComponent { public ClampedFloatParameter intensity = new ClampedFloatParameter(0, 0, 1); }

    public class Vignette : VolumeComponent { public ClampedFloatParameter intensity = new ClampedFloatParameter(0, 0, 1); }

    public class FilmGrain : VolumeComponent { public ClampedFloatParameter intensity = new ClampedFloatParameter(0, 0, 1); }

    public class MotionBlur : VolumeComponent { public ClampedFloatParameter intensity = new ClampedFloatParameter(0, 0, 1); }

    public class DepthOfField : VolumeComponent { public MinFloatParameter gaussianEnd = new MinFloatParameter(30, 0); }

    public class ColorAdjustments : VolumeComponent { public ClampedFloatParameter saturation = new ClampedFloatParameter(0, -100, 100); }
}
