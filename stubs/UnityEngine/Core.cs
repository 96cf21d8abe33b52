// Plain stand-in for the Unity engine, not the engine itself: objects and components, their
// lifecycle, the step loop with coroutines and Invoke, scenes loaded by build index, Time,
// Application, PlayerPrefs and Random, only as far as the game's scripts and the start use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

    public class Object
    {
        public string name;
        internal bool destroyed;

        public static void Destroy(GameObject target) { Engine.Destroy(target); }
        public static void DontDestroyOnLoad(GameObject target) { target.persistent = true; }

        /// <summary>Copies the whole hierarchy; references inside it point at the copies.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, null, copies);
            foreach (KeyValuePair<Object, Object> pair in copies)
                if (pair.Key is Component source && !(source is Transform))
                    for (Type type = source.GetType(); type != typeof(Component); type = type.BaseType)
                        foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (!field.IsNotSerialized) field.SetValue(pair.Value, Remap(field.GetValue(source), copies));
            copy.transform.position = position;
            if (copy.activeInHierarchy) Engine.Enable(copy);
            return copy;
        }

        private static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            copy.transform.Attach(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components)
            {
                var made = (Component)Activator.CreateInstance(component.GetType(), true);
                made.owner = copy;
                copy.components.Add(made);
                copies[component] = made;
            }
            foreach (Transform child in source.transform.children) Copy(child.gameObject, copy.transform, copies);
            return copy;
        }

        private static object Remap(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object reference) return copies.TryGetValue(reference, out Object copy) ? copy : reference;
            if (!(value is Object[] array)) return value;
            Array mapped = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
            for (int i = 0; i < array.Length; i++) mapped.SetValue(Remap(array[i], copies), i);
            return mapped;
        }

        // A destroyed object equals null, as in the engine.
        public static bool operator ==(Object a, Object b) =>
            ReferenceEquals(a, b) || (a is null ? b.destroyed : b is null && a.destroyed);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }
        internal bool active = true, persistent, dying;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { owner = this };
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) Engine.Enable(this);
            if (was && !activeInHierarchy) Engine.Disable();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { owner = this };
            components.Add(component);
            if (activeInHierarchy) Engine.Enable(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : Component =>
            GetComponent<T>() ?? transform.children.Where(c => c.gameObject.activeInHierarchy)
                .Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);

        /// <summary>Calls the named method, private or not, on each script of this object.</summary>
        internal void Send(string method, params object[] arguments)
        {
            foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToArray()) script.Call(method, arguments);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public T GetComponent<T>() where T : Component => owner.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : Component => owner.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public Vector3 lossyScale => parentTransform is null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get { return parentTransform is null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition); }
            set { localPosition = parentTransform is null ? value : Divide(value - parentTransform.position, parentTransform.lossyScale); }
        }

        public Transform GetChild(int index) => children[index];

        /// <summary>Keeps the world position and scale, as the engine does.</summary>
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position, worldScale = lossyScale;
            Attach(newParent);
            localScale = newParent is null ? worldScale : Divide(worldScale, newParent.lossyScale);
            position = worldPosition;
        }

        internal void Attach(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        private static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(string methodName) => Engine.StartRoutine(this, methodName, (IEnumerator)Call(methodName));
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, null, routine);
        public void StopCoroutine(string methodName) => Engine.StopRoutines(r => r.owner == this && r.name == methodName);
        public void Invoke(string methodName, float time) => Engine.Schedule(this, time, () => Call(methodName));

        internal object Call(string method, params object[] arguments)
        {
            MethodInfo found = Engine.Method(GetType(), method, arguments.Length);
            try { return found?.Invoke(this, arguments); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal string name;
        internal IEnumerator body;
        internal long wakeFrame;
        internal double wakeTime;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    /// <summary>
    /// The engine's part that the host drives: scene builders by build index, the step, and what
    /// the host reads back (the scene's objects, the last sound, whether Quit was called).
    /// </summary>
    public static class Engine
    {
        public const float StepTime = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> routines = new List<Coroutine>();
        private static readonly List<(double time, Component owner, Action call)> timers = new List<(double, Component, Action)>();
        private static readonly List<GameObject> doomed = new List<GameObject>();
        private static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static bool building;
        private static long frame;
        internal static int pendingScene = -1;
        internal static AsyncOperation loading;

        public static int scene { get; private set; }
        public static bool quitCalled { get; internal set; }
        public static string lastSound { get; internal set; }
        public static IEnumerable<GameObject> Objects => objects;

        public static void RegisterScene(int buildIndex, Action build) { builders[buildIndex] = build; }

        /// <summary>Starts afresh at a scene: every object goes, persistent ones too.</summary>
        public static void Boot(int buildIndex)
        {
            foreach (GameObject o in objects) o.persistent = false;
            routines.Clear();
            timers.Clear();
            doomed.Clear();
            Time.now = 0;
            Time.timeScale = 1;
            Physics2D.Reset();
            quitCalled = false;
            lastSound = null;
            loading = null;
            pendingScene = -1;
            Load(buildIndex);
        }

        /// <summary>One frame of StepTime: Start, FixedUpdate and physics, Invoke, coroutines, then
        /// Destroy and a scene load.</summary>
        public static void Step()
        {
            foreach (MonoBehaviour script in Scripts())
                if (!script.started && !script.gameObject.dying) { script.started = true; script.Call("Start"); }
            float delta = StepTime * Time.timeScale;
            Time.deltaTime = delta;
            if (delta > 0)
            {
                foreach (MonoBehaviour script in Scripts())
                    if (script.started && script.gameObject.activeInHierarchy) script.Call("FixedUpdate");
                Physics2D.Simulate(delta);
            }
            Time.now += delta;
            foreach (var timer in timers.Where(t => t.time <= Time.now + 1e-6).ToList())
            {
                timers.Remove(timer);
                if (timer.owner.gameObject.activeInHierarchy) timer.call();
            }
            foreach (Coroutine routine in routines.ToArray())
                if (!routine.done && frame >= routine.wakeFrame && Time.now >= routine.wakeTime - 1e-6) Advance(routine);
            frame++;
            if (loading != null) loading.progress = Math.Min(0.9f, loading.progress + 0.05f);
            if (loading != null && loading.progress == 0.9f && loading.allowSceneActivation)
            {
                loading.isDone = true;
                loading.progress = 1;
                pendingScene = loading.scene;
                loading = null;
            }
            foreach (GameObject o in doomed.ToArray()) if (!o.destroyed) Kill(o);
            doomed.Clear();
            Disable();
            if (pendingScene >= 0)
            {
                int next = pendingScene;
                pendingScene = -1;
                Load(next);
            }
        }

        private static IEnumerable<MonoBehaviour> Scripts() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(s => s.awoken).ToArray();

        private static void Load(int buildIndex)
        {
            foreach (GameObject o in objects.ToArray())
                if (!o.persistent && o.transform.parent is null && !o.destroyed) Kill(o);
            Disable();
            int first = objects.Count;
            scene = buildIndex;
            building = true;
            try { builders[buildIndex](); }
            finally { building = false; }
            foreach (GameObject o in objects.Skip(first).ToArray())
                if (o.transform.parent is null && o.activeInHierarchy) Enable(o);
        }

        internal static void Destroy(GameObject target)
        {
            target.dying = true;
            doomed.Add(target);
        }

        private static void Kill(GameObject o)
        {
            foreach (Transform child in o.transform.children.ToArray()) Kill(child.gameObject);
            foreach (MonoBehaviour script in o.components.OfType<MonoBehaviour>().Where(s => s.awoken)) script.Call("OnDestroy");
            o.destroyed = true;
            objects.Remove(o);
            o.transform.Attach(null);
        }

        /// <summary>Awake (once) and OnEnable on an object that becomes active, then its children.</summary>
        internal static void Enable(GameObject o)
        {
            if (building) return;
            foreach (Component component in o.components.ToArray()) Enable(component);
            foreach (Transform child in o.transform.children.ToArray())
                if (child.gameObject.active) Enable(child.gameObject);
        }

        internal static void Enable(Component component)
        {
            if (building) return;
            if (component is MonoBehaviour script)
            {
                if (!script.awoken) { script.awoken = true; script.Call("Awake"); }
                script.Call("OnEnable");
            }
            if (component is Animator animator) animator.Play(null);
        }

        /// <summary>Coroutines and timers of inactive objects stop, as in the engine.</summary>
        internal static void Disable()
        {
            StopRoutines(r => !r.owner.gameObject.activeInHierarchy);
            timers.RemoveAll(t => !t.owner.gameObject.activeInHierarchy);
        }

        internal static void Schedule(Component owner, float delay, Action call) { timers.Add((Time.now + delay, owner, call)); }

        internal static Coroutine StartRoutine(MonoBehaviour owner, string name, IEnumerator body)
        {
            var routine = new Coroutine { owner = owner, name = name, body = body };
            routines.Add(routine);
            Advance(routine);
            return routine;
        }

        internal static void StopRoutines(Predicate<Coroutine> which)
        {
            foreach (Coroutine routine in routines.Where(r => which(r))) routine.done = true;
            routines.RemoveAll(r => r.done);
        }

        private static void Advance(Coroutine routine)
        {
            if (routine.done) return;
            if (!routine.body.MoveNext())
            {
                StopRoutines(r => r == routine);
                return;
            }
            routine.wakeFrame = frame + 1;
            routine.wakeTime = routine.body.Current is WaitForSeconds wait ? Time.now + wait.seconds : 0;
        }

        internal static MethodInfo Method(Type type, string name, int arguments)
        {
            if (methods.TryGetValue((type, name, arguments), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == arguments);
            return methods[(type, name, arguments)] = found;
        }
    }

    public static class Time
    {
        internal static double now;
        public static float time => (float)now;
        public static float deltaTime { get; internal set; } = Engine.StepTime;
        public static float timeScale = 1;
    }

    public enum NetworkReachability { NotReachable }

    public class AsyncOperation
    {
        internal int scene;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation = true;
    }

    public static class Application
    {
        /// <summary>This machine has no internet.</summary>
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
        public static void LoadLevel(int index) { Engine.pendingScene = index; }
        public static AsyncOperation LoadLevelAsync(int index) => Engine.loading = new AsyncOperation { scene = index };
        public static void Quit() { Engine.quitCalled = true; }
    }

    /// <summary>Kept in a file, so that a second start sees them.</summary>
    public static class PlayerPrefs
    {
        private static string file = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BeatEmUp", "PlayerPrefs.txt");
        private static Dictionary<string, int> values;

        /// <summary>The file the values are kept in; the host or a test may point it elsewhere.</summary>
        public static string path { get { return file; } set { file = value; values = null; } }

        private static Dictionary<string, int> Values => values ??= !File.Exists(file) ? new Dictionary<string, int>()
            : File.ReadAllLines(file).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]));

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => Values.TryGetValue(key, out int value) ? value : 0;

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(file)));
            File.WriteAllLines(file, values.Select(pair => pair.Key + "=" + pair.Value));
        }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static void InitState(int seed) { random = new System.Random(seed); }

        /// <summary>The top is excluded.</summary>
        public static int Range(int min, int max) => min < max ? random.Next(min, max) : min;

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = random.NextDouble() * 2 * Math.PI, length = Math.Sqrt(random.NextDouble());
                return new Vector2((float)(length * Math.Cos(angle)), (float)(length * Math.Sin(angle)));
            }
        }
    }
}
