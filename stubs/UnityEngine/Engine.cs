// Stand-in for the Unity engine, not the engine itself: the objects, components and frame loop that the scripts call,
// run as the engine runs them. Transforms keep local values only: the scripts read world values (position, rotation,
// eulerAngles) only on objects with no parent, so here world values equal local ones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static T Instantiate<T>(T original) where T : Object => (T)original.Copy();

        /// <summary>
        /// Takes effect at once, marking the object and its children destroyed and detaching it,
        /// whereas Unity delays destruction until after the current frame's Update loop.
        /// </summary>
        public static void Destroy(Object o) => o.Destroyed();

        internal virtual Object Copy() => (Object)MemberwiseClone();

        internal virtual void Destroyed() => destroyed = true;
    }

    public sealed class GameObject : Object
    {
        private List<Component> components = new List<Component>();
        private bool active = true;
        public string tag = "Untagged";

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            Attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine.roots.Add(this);
        }

        public Transform transform { get; private set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only sets the flag: unlike Unity, no OnEnable or OnDisable is called.
        /// </summary>
        public void SetActive(bool value) => active = value;

        /// <summary>
        /// Unlike Unity, Awake is never called, here or on Instantiate; only Start runs, on the
        /// next Frame.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public GameObject gameObject => this;

        public T GetComponentInChildren<T>() where T : Component => transform.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() where T : Component => transform.GetComponentsInChildren<T>();

        internal IEnumerable<Component> Components => components;

        private Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is Transform t) transform = t;
            return component;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.All().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        internal override Object Copy()
        {
            GameObject copy = CopyTree();
            copy.name = name + "(Clone)";
            Engine.roots.Add(copy);
            return copy;
        }

        private GameObject CopyTree()
        {
            var copy = (GameObject)MemberwiseClone();
            copy.components = new List<Component>();
            foreach (Component c in components) copy.Attach(c.CopyFor(copy));
            foreach (Transform child in transform.children) child.gameObject.CopyTree().transform.SetParent(copy.transform);
            return copy;
        }

        internal override void Destroyed()
        {
            foreach (Transform t in transform.SelfAndBelow()) t.gameObject.destroyed = true;
            transform.SetParent(null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        /// <summary>
        /// Searches inactive children too, while Unity's parameterless form skips inactive objects.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>Depth first, self first, inactive children included.</summary>
        public T[] GetComponentsInChildren<T>() where T : Component =>
            transform.SelfAndBelow().SelectMany(t => t.gameObject.Components.OfType<T>()).ToArray();

        internal virtual Component CopyFor(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        private Quaternion rotationValue = Quaternion.identity;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get; private set; }
        public int childCount => children.Count;
        public Quaternion localRotation { get => rotationValue; set => rotationValue = value.Normalized(); }
        public Vector3 localEulerAngles { get => rotationValue.eulerAngles; set => rotationValue = Quaternion.Euler(value); }
        public Vector3 position { get => localPosition; set => localPosition = value; }
        public Quaternion rotation { get => localRotation; set => localRotation = value; }
        public Vector3 eulerAngles { get => localEulerAngles; set => localEulerAngles = value; }

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Matches only a direct child's exact name; Unity's Find also accepts a path such as
        /// "Panel/Items".
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.gameObject.name == childName);

        public void Rotate(float x, float y, float z) => localRotation *= Quaternion.Euler(x, y, z);

        public void SetParent(Transform newParent)
        {
            if (parent != null) parent.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
            else if (!gameObject.destroyed) Engine.roots.Add(gameObject);
        }

        internal IEnumerable<Transform> SelfAndBelow() => new[] { this }.Concat(children.SelectMany(c => c.SelfAndBelow()));

        internal override Component CopyFor(GameObject owner)
        {
            var copy = (Transform)base.CopyFor(owner);
            copy.children = new List<Transform>();
            copy.parent = null;
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public class Camera : Component
    {
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c);
    }

    public class Rigidbody : Component
    {
        public bool freezeRotation;
    }

    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    public class Coroutine
    {
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>
        /// Coroutines here keep running after their owner is deactivated or destroyed, while Unity
        /// stops them then.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var running = new Engine.Routine { owner = this, steps = routine };
            Engine.routines.Add(running);
            Engine.Advance(running);
            return new Coroutine();
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.repeats.Add(new Engine.Repeat { owner = this, method = methodName, next = Time.time + time, rate = repeatRate });

        public static void print(object message) => Debug.Log(message);

        internal override Component CopyFor(GameObject owner)
        {
            var copy = (MonoBehaviour)base.CopyFor(owner);
            copy.started = false;
            return copy;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// A fixed 1/30 s per frame, whereas Unity's deltaTime varies with the real frame time.
        /// </summary>
        public static float deltaTime => 1f / 30f;
    }

    /// <summary>The host's side of the engine: the loaded scene and one call that runs one frame.</summary>
    public static class Engine
    {
        internal sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public object wait;
            public float until;
        }

        internal sealed class Repeat
        {
            public MonoBehaviour owner;
            public string method;
            public float next;
            public float rate;
        }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<Repeat> repeats = new List<Repeat>();

        /// <summary>What GUI.DrawTexture drew in the last frame's OnGUI calls.</summary>
        public static readonly List<(Texture texture, Rect rect, float rotation)> Drawn = new List<(Texture, Rect, float)>();

        public static IReadOnlyList<GameObject> Roots => roots;

        /// <summary>True while a coroutine waits for a WWW download.</summary>
        public static bool Waiting => routines.Any(r => r.wait is WWW);

        /// <summary>Unloads the scene and its running coroutines, and sets time and the device back.</summary>
        public static void Reset()
        {
            roots.Clear();
            routines.Clear();
            repeats.Clear();
            Drawn.Clear();
            Time.time = 0;
            Input.Reset();
        }

        /// <summary>
        /// One frame: Start on each new behaviour of an active object, then Update, then the coroutines and
        /// InvokeRepeating calls that are due, then OnGUI. A WWW that a coroutine waits for finishes downloading
        /// within the next frame.
        /// </summary>
        public static void Frame()
        {
            List<MonoBehaviour> behaviours = Active();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in behaviours) Call(b, "Update");
            foreach (Routine r in routines.ToList())
            {
                if (r.wait is WaitForSeconds && Time.time < r.until) continue;
                (r.wait as WWW)?.Finish();
                Advance(r);
            }
            foreach (Repeat r in repeats.Where(r => Time.time >= r.next).ToList())
            {
                r.next += r.rate;
                Call(r.owner, r.method);
            }
            Drawn.Clear();
            foreach (MonoBehaviour b in Active())
            {
                GUI.rotation = 0;
                Call(b, "OnGUI");
            }
            Time.time += Time.deltaTime;
        }

        internal static IEnumerable<GameObject> All() => roots.ToList().SelectMany(g => g.transform.SelfAndBelow()).Select(t => t.gameObject);

        private static List<MonoBehaviour> Active() =>
            All().Where(g => g.activeInHierarchy).SelectMany(g => g.Components.OfType<MonoBehaviour>()).ToList();

        internal static void Advance(Routine r)
        {
            bool more;
            try
            {
                more = r.steps.MoveNext();
            }
            catch (Exception e)
            {
                Debug.Log(e);
                more = false;
            }
            if (!more)
            {
                routines.Remove(r);
                return;
            }
            r.wait = r.steps.Current;
            if (r.wait is WaitForSeconds w) r.until = Time.time + w.seconds;
        }

        /// <summary>Calls a message method by name, public or private, as the engine does; an exception is logged.</summary>
        private static void Call(MonoBehaviour b, string method)
        {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                m?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }
}
