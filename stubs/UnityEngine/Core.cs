// Stand-in for the Unity engine (not the engine itself): time, logging, settings storage, JSON,
// audio sources that play nothing, animation curves and the attributes the scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Application.Write(message, LogType.Log);
        public static void LogWarning(object message) => Application.Write(message, LogType.Warning);
        public static void LogError(object message) => Application.Write(message, LogType.Error);
        /// <summary>
        /// Draws nothing in this stub, while Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static bool isEditor => false;

        /// <summary>
        /// A Nordetor folder under the system temp directory, created again on every read, while
        /// Unity gives a fixed folder per application.
        /// </summary>
        public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Nordetor")).FullName;

        internal static void Write(object message, LogType type)
        {
            Console.WriteLine((type == LogType.Log ? "" : type + ": ") + message);
            // Listeners always get an empty stack trace here.
            logMessageReceived?.Invoke(message?.ToString(), "", type);
        }

        internal static void ResetLog() => logMessageReceived = null;
    }

    /// <summary>Held in memory for the run.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() => values.Clear();
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        public static int GetInt(string key) => values.TryGetValue(key, out var v) && v is int i ? i : 0;
        public static float GetFloat(string key) => values.TryGetValue(key, out var v) && v is float f ? f : 0f;
        public static string GetString(string key) => values.TryGetValue(key, out var v) && v is string s ? s : "";
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json writes public fields and public properties and skips private
        /// [SerializeField] fields, while Unity's JsonUtility writes public and [SerializeField]
        /// fields and ignores properties.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint = false) => JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions { IncludeFields = true, WriteIndented = prettyPrint });
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>Plays nothing: it holds what it was told to play.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true once Play is called, because nothing ends playback here; Unity
        /// clears it when the clip finishes or the source is stopped.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value, float inTangent = 0f, float outTangent = 0f)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    /// <summary>Cubic Hermite between keys, held at the end values outside them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] curveKeys;

        public AnimationCurve(params Keyframe[] keys) { curveKeys = (Keyframe[])keys.Clone(); }

        public Keyframe[] keys => (Keyframe[])curveKeys.Clone();
        public int length => curveKeys.Length;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public float Evaluate(float time)
        {
            if (curveKeys.Length == 0) return 0f;
            if (time <= curveKeys[0].time) return curveKeys[0].value;
            int i = 0;
            while (i < curveKeys.Length - 1 && time >= curveKeys[i + 1].time) i++;
            if (i == curveKeys.Length - 1) return curveKeys[i].value;

            Keyframe k0 = curveKeys[i], k1 = curveKeys[i + 1];
            float span = k1.time - k0.time, t = (time - k0.time) / span, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * k0.outTangent * span
                + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * k1.inTangent * span;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MinAttribute : Attribute { public MinAttribute(float min) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class ColorUsageAttribute : Attribute { public ColorUsageAttribute(bool showAlpha, bool hdr) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>Scenes are not written: loading one only makes it the active scene.</summary>
    public static class SceneManager
    {
        private static Scene active;
        public static event Events.UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            var previous = active;
            // The scene change and the event happen inside this call, and an Additive load also
            // becomes the active scene. Unity finishes the load on a later frame, and an additive
            // load leaves the active scene unchanged.
            active = new Scene { name = sceneName };
            activeSceneChanged?.Invoke(previous, active);
        }

        internal static void Reset()
        {
            active = default;
            activeSceneChanged = null;
        }
    }
}

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        public static InputActionAsset actions { get; internal set; } = new InputActionAsset();
    }

    public class InputActionAsset : Object
    {
        internal bool enabled;

        public void Enable() => enabled = true;
        public InputAction AddAction(string actionName) => new InputAction(actionName) { asset = this };
    }

    /// <summary>Reads the value the host's device set, or the default until enabled.</summary>
    public sealed class InputAction
    {
        private object value;
        internal InputActionAsset asset;

        public InputAction(string name) { this.name = name; }

        public string name { get; }
        public bool enabled => asset != null && asset.enabled;
        public TValue ReadValue<TValue>() where TValue : struct => enabled && value is TValue v ? v : default;

        /// <summary>The host's device: what the control currently reports.</summary>
        public void SetDeviceValue<TValue>(TValue deviceValue) where TValue : struct => value = deviceValue;
    }

    public struct InputActionProperty
    {
        public InputActionProperty(InputAction action) { this.action = action; }
        public InputAction action { get; }
    }
}
