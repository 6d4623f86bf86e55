// Stand-in for the Unity engine and its Visual Effect Graph and URP packages (not the engine
// itself): nothing is drawn; renderers, property blocks, shader globals, effects and post
// exposure only hold the values they are given.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are ignored and nothing is allocated, unlike Unity, which creates a
        /// texture of that size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public sealed class MaterialPropertyBlock
    {
        internal Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetColor(string name, Color value) => values[name] = value;
        public float GetFloat(string name) => values.TryGetValue(name, out var v) ? (float)v : 0f;
        public Color GetColor(string name) => values.TryGetValue(name, out var v) ? (Color)v : default;
    }

    public class Renderer : Component
    {
        private Dictionary<string, object> block = new Dictionary<string, object>();
        public void SetPropertyBlock(MaterialPropertyBlock properties) => block = new Dictionary<string, object>(properties.values);
        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.values = new Dictionary<string, object>(block);
    }

    public class MeshRenderer : Renderer { }

    public static class Shader
    {
        internal static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
        public static void SetGlobalFloat(string name, float value) => globals[name] = value;
        public static void SetGlobalVector(string name, Vector4 value) => globals[name] = value;
        public static void SetGlobalVectorArray(string name, Vector4[] values) => globals[name] = values.Clone();
        public static void SetGlobalColor(string name, Color value) => globals[name] = value;
        public static void SetGlobalTexture(string name, Texture value) => globals[name] = value;
        public static float GetGlobalFloat(string name) => globals.TryGetValue(name, out var v) ? (float)v : 0f;
        public static Vector4 GetGlobalVector(string name) => globals.TryGetValue(name, out var v) ? (Vector4)v : default;
        public static Vector4[] GetGlobalVectorArray(string name) => globals.TryGetValue(name, out var v) ? (Vector4[])v : null;
        public static Color GetGlobalColor(string name) => globals.TryGetValue(name, out var v) ? (Color)v : default;
        public static Texture GetGlobalTexture(string name) => globals.TryGetValue(name, out var v) ? (Texture)v : null;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}

namespace UnityEngine.VFX
{
    public class VisualEffectAsset : Object { }

    public class VisualEffect : Behaviour
    {
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        public VisualEffectAsset visualEffectAsset { get; set; }
        /// <summary>Nothing is drawn here.</summary>
        public void Play() { }
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
    }
}

namespace UnityEngine.Rendering
{
    public class VolumeComponent : Object { }

    public class FloatParameter
    {
        public FloatParameter(float value) { this.value = value; }
        public float value { get; set; }
        public bool overrideState { get; set; }
        public void Override(float x)
        {
            overrideState = true;
            value = x;
        }
    }

    public class VolumeProfile : Object
    {
        private readonly List<VolumeComponent> components = new List<VolumeComponent>();

        /// <summary>
        /// The overrides argument is ignored and a second component of the same type is added.
        /// Unity instead sets every parameter's overrideState from overrides and throws when that
        /// type is already in the profile.
        /// </summary>
        public T Add<T>(bool overrides = false) where T : VolumeComponent, new()
        {
            var component = new T();
            components.Add(component);
            return component;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.Find(c => c is T) as T;
            return component != null;
        }
    }

    public class Volume : Behaviour
    {
        public VolumeProfile profile { get; set; }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public enum AntialiasingMode { None, FastApproximateAntialiasing, SubpixelMorphologicalAntiAliasing, TemporalAntiAliasing }

    public sealed class ColorAdjustments : VolumeComponent
    {
        public FloatParameter postExposure = new FloatParameter(0f);
    }

    public class DecalProjector : Behaviour
    {
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);
        public float fadeFactor { get; set; } = 1f;
    }
}
