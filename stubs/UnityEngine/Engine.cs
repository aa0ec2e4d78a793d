// Stand-in for the Unity engine (not the engine): objects, components, the frame loop, coroutines,
// time and input, with only the members the scripts call. Host, at the bottom, is this stand-in's
// own API for the example and the tests, not a Unity type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        private static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        /// <summary>A destroyed object is false, and equals null.</summary>
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);

        internal Object Clone() => (Object)MemberwiseClone();

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object o)
        {
            if (Alive(o)) Host.doomed.Add(o);
        }

        /// <summary>Copies a game object with its children and its components' field values.</summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Only a GameObject can be copied here; Unity also accepts a component, copies its
            // game object and returns the copied component.
            var copy = ((GameObject)original).Copy(null);
            copy.transform.position = position;
            // The rotation is only stored; this Transform moves children by translation alone,
            // whereas in Unity it also turns them.
            copy.transform.localRotation = rotation;
            Host.AwakeIfRunning();
            return copy;
        }

        /// <summary>
        /// This does nothing here, while Unity keeps the object across scene loads; Host.NewScene
        /// drops it along with everything else.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T[] FindObjectsOfType<T>() => Host.Components<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = Attach(new Transform());
            Host.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable is sent, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = Attach(new T());
            // Before the first Step, Awake waits until that Step, whereas Unity runs Awake inside
            // AddComponent.
            Host.AwakeIfRunning();
            return component;
        }

        private T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        internal GameObject Copy(Transform parent)
        {
            var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            foreach (var component in components.Where(c => !(c is Transform)))
            {
                // MemberwiseClone copies fields shallowly, so a field that points into the
                // original's hierarchy still points there; Unity redirects such references to the
                // matching parts of the copy.
                var clone = copy.Attach((Component)component.Clone());
                if (clone is Behaviour behaviour) behaviour.awoken = behaviour.started = false;
            }
            foreach (var child in transform.children) child.gameObject.Copy(copy.transform);
            return copy;
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        /// <summary>
        /// An unknown tag gives an empty array here, while Unity throws for a tag that is not
        /// defined in the project.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.Active().Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    /// <summary>Translation only: a child's position is its parent's plus its local position.</summary>
    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            get => parentTransform ? parentTransform.position + localPosition : localPosition;
            set => localPosition = parentTransform ? value - parentTransform.position : value;
        }

        /// <summary>Keeps the world position, as Unity does.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var keep = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = keep;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool awoken, started;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)Host.Invoke(Host.Find(GetType(), methodName), this));

        /// <summary>Runs at once up to the first yield.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            if (coroutine.Next()) Host.coroutines.Add(coroutine);
        }

        public void StopAllCoroutines() => Host.coroutines.RemoveAll(c => c.owner == this);
    }

    internal class Coroutine
    {
        internal readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        private float resumeAt;
        private int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Next()
        {
            frame = Host.frame;
            if (!routine.MoveNext()) return false;
            if (routine.Current is WaitForSeconds wait) resumeAt = Host.time + wait.seconds;
            return true;
        }

        /// <summary>yield null and WaitForSeconds resume from the next frame on, WaitForEndOfFrame at the end of a frame.</summary>
        internal bool Ready(bool endOfFrame) => routine.Current is WaitForEndOfFrame
            ? endOfFrame
            : !endOfFrame && frame < Host.frame && !(routine.Current is WaitForSeconds && Host.time < resumeAt);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForEndOfFrame { }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode { Escape }

    public enum TouchPhase { Began }

    public struct Touch
    {
        public TouchPhase phase;
    }

    public static class Input
    {
        public static int touchCount => Host.Touches.Count;

        public static Touch GetTouch(int index) => Host.Touches[index];
        public static bool GetKeyDown(KeyCode key) => Host.KeysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => Host.ButtonsDown.Contains(button);
        public static bool GetMouseButton(int button) => Host.ButtonsHeld.Contains(button) || GetMouseButtonDown(button);
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }

        public static void Quit() => Host.HasQuit = true;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920 here, while Unity reports the real screen size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class ExecuteInEditMode : Attribute { }
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    /// <summary>
    /// This stand-in's own host API, not a Unity type: start a fresh scene, set a frame's input, run
    /// frames, and read what was drawn (GUI labels) and heard (sounds started).
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> doomed = new List<Object>();
        private static List<Action> later = new List<Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static bool running;
        internal static float time;
        internal static int frame;

        public static bool HasQuit { get; internal set; }
        /// <summary>This frame's input; all but the held buttons are cleared after the frame.</summary>
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly HashSet<int> ButtonsDown = new HashSet<int>(), ButtonsHeld = new HashSet<int>();
        public static readonly List<Touch> Touches = new List<Touch>();
        /// <summary>The labels drawn this frame, and the sounds started since the host last cleared them.</summary>
        public static readonly List<string> Labels = new List<string>(), Sounds = new List<string>();

        public static void NewScene()
        {
            objects.Clear();
            coroutines.Clear();
            doomed.Clear();
            later.Clear();
            running = HasQuit = false;
            time = frame = 0;
            Time.timeScale = 1;
            KeysDown.Clear(); ButtonsDown.Clear(); ButtonsHeld.Clear(); Touches.Clear(); Labels.Clear(); Sounds.Clear();
        }

        /// <summary>Takes an object and its children out of the scene, to be copied with Instantiate.</summary>
        public static GameObject Prefab(GameObject prefab)
        {
            objects.Remove(prefab);
            foreach (var child in prefab.transform.children) Prefab(child.gameObject);
            return prefab;
        }

        /// <summary>Runs one frame: Awake, Start, Update, coroutines, LateUpdate, OnGUI, then destroys.</summary>
        public static void Step(float seconds)
        {
            running = true;
            frame++;
            Time.deltaTime = seconds * Time.timeScale;
            time += Time.deltaTime;
            var answers = later;
            later = new List<Action>();
            answers.ForEach(answer => answer());
            AwakeIfRunning();
            foreach (var b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (var b in Behaviours().Where(b => b.started)) Send(b, "Update");
            RunCoroutines(false);
            foreach (var b in Behaviours()) Send(b, "LateUpdate");
            Labels.Clear();
            foreach (var b in Behaviours()) Send(b, "OnGUI");
            RunCoroutines(true);
            var gone = doomed;
            doomed = new List<Object>();
            gone.ForEach(Remove);
            KeysDown.Clear(); ButtonsDown.Clear(); Touches.Clear();
        }

        /// <summary>Answers a call at the next frame, as a service on the network does.</summary>
        internal static void Later(Action answer) => later.Add(answer);

        internal static IEnumerable<GameObject> Active() => objects.Where(g => g.activeInHierarchy).ToList();

        internal static IEnumerable<T> Components<T>() => Active().SelectMany(g => g.components).OfType<T>().ToList();

        private static IEnumerable<Behaviour> Behaviours() => Components<Behaviour>().Where(b => b.awoken && b.enabled).ToList();

        /// <summary>Awake for each new behaviour on an active object, once the scene runs.</summary>
        internal static void AwakeIfRunning()
        {
            if (!running) return;
            foreach (var b in Components<Behaviour>().Where(b => !b.awoken))
            {
                b.awoken = true;
                Send(b, "Awake");
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToList())
            {
                if (!coroutines.Contains(c) || !c.Ready(endOfFrame)) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy || !c.Next()) coroutines.Remove(c);
            }
        }

        private static void Remove(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (var child in g.transform.children.ToList()) Remove(child.gameObject);
                g.transform.parent = null;
                foreach (var component in g.components.ToList()) Remove(component);
                objects.Remove(g);
            }
            else if (o is Component component)
            {
                if (component is Behaviour b && b.awoken) Send(b, "OnDestroy");
                component.gameObject.components.Remove(component);
            }
            o.destroyed = true;
        }

        /// <summary>Finds a message method by name, at any visibility, on the type or a base type.</summary>
        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var method)) return method;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; method == null && t != null; t = t.BaseType)
                method = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
            return methods[(type, name)] = method;
        }

        private static void Send(Behaviour b, string message)
        {
            var method = Find(b.GetType(), message);
            if (method != null) Invoke(method, b);
        }

        internal static object Invoke(MethodInfo method, object target)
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
    }
}
