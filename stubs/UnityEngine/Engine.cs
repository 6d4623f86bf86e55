// Stand-in for the Unity engine (not the engine itself): the player loop that the host steps,
// coroutines, Invoke, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Coroutine waitingFor;
        internal double resumeAt;
        internal int lastFrame;
        internal bool done, stopped;
    }

    /// <summary>
    /// The engine's own part, driven by the host: reset the world, run the start-up methods and
    /// step frames. Also sets and reads serialized fields as an inspector would.
    /// </summary>
    public static class Engine
    {
        private const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly List<Component> components = new List<Component>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour target, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static double now;
        private static bool cloning;

        public static void Reset()
        {
            components.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            now = 0;
            Time.time = Time.deltaTime = 0f;
            Time.frameCount = 0;
            SceneManager.Reset();
            InputSystem.InputSystem.actions = new InputActionAsset();
            PlayerPrefs.DeleteAll();
            Shader.globals.Clear();
            Application.ResetLog();
            Random.InitState(0);
        }

        public static void RunInitializeOnLoadMethods(Assembly assembly)
        {
            foreach (var method in assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
            {
                // These methods run only when the host calls this; Unity calls them itself while
                // the game loads.
                if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))) Call(method, null);
            }
        }

        /// <summary>One frame: Start, FixedUpdate and physics, Update, Invokes, coroutines, then what Destroy marked.</summary>
        public static void Step(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            now += deltaTime;
            Time.time = (float)now;

            foreach (var behaviour in Live<MonoBehaviour>())
            {
                if (behaviour.awoken && !behaviour.started && behaviour.gameObject.activeCache)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            // FixedUpdate runs exactly once per Step with the frame's deltaTime, while Unity runs
            // it zero or more times per frame on its own fixed timestep.
            Send("FixedUpdate");
            foreach (var body in Live<Rigidbody>()) body.Simulate(deltaTime);
            Send("Update");

            foreach (var call in invokes.Where(i => i.at <= now + 1e-6).ToList())
            {
                invokes.Remove(call);
                if (call.target) Send(call.target, call.method);
            }
            foreach (var coroutine in coroutines.ToList())
            {
                if (coroutine.done || coroutine.stopped || coroutine.lastFrame == Time.frameCount) continue;
                // WaitForSeconds is measured against the stepped clock, which has no time scale,
                // while in Unity it follows Time.timeScale.
                if (coroutine.waitingFor != null ? coroutine.waitingFor.done || coroutine.waitingFor.stopped : now + 1e-6 >= coroutine.resumeAt) Advance(coroutine);
            }
            coroutines.RemoveAll(c => c.done || c.stopped);

            foreach (var obj in destroyQueue.ToList()) DestroyNow(obj);
            destroyQueue.Clear();
            components.RemoveAll(c => c.destroyed);
        }

        /// <summary>Steps frames of deltaTime until seconds have passed.</summary>
        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            for (int i = 0; i < Mathf.RoundToInt(seconds / deltaTime); i++) Step(deltaTime);
        }

        /// <summary>The live components of a type, in the order they were added.</summary>
        public static List<T> Live<T>() => components.Where(c => !c.destroyed).OfType<T>().ToList();

        public static void Set(object target, string field, object value) => Field(target.GetType(), field).SetValue(target, value);
        public static T Get<T>(object target, string field) => (T)Field(target.GetType(), field).GetValue(target);

        private static FieldInfo Field(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var field = t.GetField(name, AllInstance);
                if (field != null) return field;
            }
            throw new MissingFieldException(type.Name, name);
        }

        #region Messages
        internal static void Register(Component component) => components.Add(component);

        private static void Send(string message)
        {
            foreach (var behaviour in Live<MonoBehaviour>())
            {
                if (behaviour.started && behaviour.gameObject.activeCache) Send(behaviour, message);
            }
        }

        private static void Send(MonoBehaviour behaviour, string message)
        {
            var key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var t = behaviour.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, AllInstance, null, Type.EmptyTypes, null);
                }
                messages[key] = method;
            }
            if (method != null && Call(method, behaviour) is IEnumerator routine) StartCoroutine(behaviour, routine);
        }

        private static object Call(MethodInfo method, object target)
        {
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        internal static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.gameObject.activeCache && !behaviour.destroyed) Send(behaviour, "OnEnable");
        }

        /// <summary>Announces a change of active-in-hierarchy to the object's and its children's components.</summary>
        internal static void RefreshActivity(GameObject go)
        {
            if (cloning) return;
            bool active = go.activeInHierarchy;
            if (active != go.activeCache)
            {
                go.activeCache = active;
                foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
                {
                    if (active)
                    {
                        Wake(behaviour);
                    }
                    else
                    {
                        Send(behaviour, "OnDisable");
                        StopCoroutines(behaviour);
                    }
                }
            }
            foreach (var child in go.transform.children.ToList()) RefreshActivity(child.gameObject);
        }
        #endregion Messages

        #region Coroutines and Invoke
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        private static void Advance(Coroutine coroutine)
        {
            coroutine.lastFrame = Time.frameCount;
            if (!coroutine.routine.MoveNext())
            {
                coroutine.done = true;
                return;
            }
            var yielded = coroutine.routine.Current;
            coroutine.waitingFor = yielded as Coroutine;
            coroutine.resumeAt = yielded is WaitForSeconds wait ? now + wait.seconds : now;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var coroutine in coroutines)
            {
                if (coroutine.owner == (object)owner) coroutine.stopped = true;
            }
        }

        internal static void Invoke(MonoBehaviour target, string method, float time) => invokes.Add((target, method, now + time));
        #endregion Coroutines and Invoke

        #region Destroy
        internal static void MarkDestroyed(Object obj)
        {
            if (obj) destroyQueue.Add(obj);
        }

        /// <summary>
        /// No OnDestroy message is ever sent here, while Unity calls OnDestroy on destroyed
        /// behaviours that were awoken.
        /// </summary>
        private static void DestroyNow(Object obj)
        {
            if (!obj) return;
            // Destroying a Transform here destroys its whole game object, while Unity refuses to
            // destroy a Transform and logs an error.
            if (obj is Component component && !(obj is Transform))
            {
                if (component is MonoBehaviour behaviour)
                {
                    if (component.gameObject.activeCache) Send(behaviour, "OnDisable");
                    StopCoroutines(behaviour);
                }
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                return;
            }
            var go = obj as GameObject ?? ((Component)obj).gameObject;
            go.destroyed = true;
            RefreshActivity(go);
            go.transform.SetParent(null, true);
            MarkTree(go);
        }

        private static void MarkTree(GameObject go)
        {
            go.destroyed = true;
            foreach (var component in go.components) component.destroyed = true;
            foreach (var child in go.transform.children) MarkTree(child.gameObject);
        }
        #endregion Destroy

        #region Instantiate
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            // Only game objects and components can be cloned in this stub, while Unity's
            // Instantiate also copies other objects such as ScriptableObjects.
            if (source == null) throw new NotSupportedException("Only game objects and components are instantiated here.");

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            cloning = true;
            var copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
            }
            cloning = false;
            copy.transform.SetParent(parent, false);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var transform = source.transform is RectTransform ? new RectTransform() : new Transform();
            transform.localPosition = source.transform.localPosition;
            transform.localRotation = source.transform.localRotation;
            transform.localScale = source.transform.localScale;
            var copy = new GameObject(source.name, transform, source.activeSelf) { layer = source.layer };
            map[source] = copy;
            map[source.transform] = transform;
            foreach (var component in source.components)
            {
                if (component is Transform || component.destroyed) continue;
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(clone);
                map[component] = clone;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(transform, false);
            }
            return copy;
        }

        /// <summary>Copies what the engine would serialize: public and [SerializeField] fields, and every field of the engine's own types.</summary>
        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t.Assembly != typeof(object).Assembly && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(AllInstance))
                {
                    bool engineType = t.Assembly == typeof(Engine).Assembly;
                    bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField));
                    if ((engineType || serialized) && !field.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(to, CopyValue(field.GetValue(from), map));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string) return value;
            if (value is Object obj) return map.TryGetValue(obj, out var mapped) ? mapped : obj;
            var type = value.GetType();
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            // Dictionaries are copied here, though Unity does not serialize them; after Unity's
            // Instantiate such a field keeps what its initializer gives.
            if (value is IDictionary dictionary)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary) copy[entry.Key] = CopyValue(entry.Value, map);
                return copy;
            }
            if (!type.IsPrimitive && !type.IsEnum && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
            {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
        #endregion Instantiate
    }
}
