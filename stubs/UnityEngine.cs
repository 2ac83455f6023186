// A plain stand-in for the Unity engine's UnityEngine namespace, written from what src/ and the
// host's part (example/) call: scene objects and components, the frame loop with Start, Update,
// trigger messages and coroutines, 2D vectors and circles, input, time and sprites. It is not the
// engine; Engine holds the parts that only the host calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
        public static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Routines = new List<Coroutine>();
        internal static readonly HashSet<(Collider2D, Collider2D)> Touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>Keeps a built object and its children out of the scene, as a prefab.</summary>
        public static void Prefab(GameObject root)
        {
            Objects.Remove(root);
            foreach (var child in root.transform.children) Prefab(child.gameObject);
        }

        /// <summary>The components of type T on the scene's active objects.</summary>
        internal static List<T> Active<T>() =>
            Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        /// <summary>
        /// Unity runs its physics step, and with it the trigger messages, before Update; here Start
        /// and Update run first, then the trigger Enter and Exit messages, then the coroutines, so
        /// Update sees a trigger change only in the next frame.
        /// </summary>
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            List<MonoBehaviour> fresh;
            while ((fresh = Active<MonoBehaviour>().Where(b => !b.started).ToList()).Count > 0)
                foreach (var b in fresh) { b.started = true; b.Send("Start"); }
            foreach (var b in Active<MonoBehaviour>()) b.Send("Update");
            var colliders = Active<Collider2D>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Unity sends trigger messages only when at least one of the two colliders has
                    // a Rigidbody2D, and it uses each collider's real shape; here any pair where
                    // one collider is a trigger counts, and every collider is a circle of its
                    // radius around its object's position.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    string message = a.Overlaps(b.transform.position, b.radius)
                        ? Touching.Add((a, b)) ? "OnTriggerEnter2D" : null
                        : Touching.Remove((a, b)) ? "OnTriggerExit2D" : null;
                    if (message == null) continue;
                    foreach (var m in a.gameObject.components.OfType<MonoBehaviour>()) m.Send(message, b);
                    foreach (var m in b.gameObject.components.OfType<MonoBehaviour>()) m.Send(message, a);
                }
            // A coroutine resumes in the frame after it last stepped at the earliest, so a yielded
            // WaitForEndOfFrame waits for the next frame here, unlike Unity, which resumes it at
            // the end of the same frame.
            foreach (var r in Routines.ToList())
                if (r.frame < Time.frameCount && Time.time >= r.until) r.Step();
            Routines.RemoveAll(r => r.done);
            Input.EndFrame();
        }
    }

    public class Object
    {
        public virtual string name { get; set; }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>();
            var copy = Clone(original, null, map);
            foreach (var pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                    foreach (var field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    {
                        var value = field.GetValue(pair.Key);
                        field.SetValue(pair.Value, value != null && map.TryGetValue(value, out var own) ? own : value);
                    }
            copy.transform.position = position;
            // Awake is sent to every copied MonoBehaviour, even on an inactive copy, unlike Unity,
            // which calls Awake only once the object is active.
            foreach (var b in map.Values.OfType<MonoBehaviour>()) b.Wake();
            return copy;
        }

        static GameObject Clone(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name) { layer = original.layer };
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.SetActive(original.activeSelf);
            foreach (var c in original.components.Where(c => !(c is Transform)))
                map[c] = copy.AddComponent(c.GetType());
            foreach (var child in original.transform.children) Clone(child.gameObject, copy.transform, map);
            return copy;
        }
    }

    public class GameObject : Object
    {
        public readonly List<Component> components = new List<Component>();
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        Transform up;
        public readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;

        public Vector3 position
        {
            get => up == null ? localPosition : up.position + localPosition;
            set => localPosition = up == null ? value : value - up.position;
        }

        public Transform parent
        {
            get => up;
            set
            {
                var p = position;
                up?.children.Remove(this);
                up = value;
                up?.children.Add(this);
                position = p;
            }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        bool awake;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal object Send(string method, params object[] args)
        {
            var key = (GetType(), method);
            if (!methods.TryGetValue(key, out var m))
                methods[key] = m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m?.Invoke(this, m.GetParameters().Length == 0 ? null : args);
        }

        internal void Wake()
        {
            if (!awake) { awake = true; Send("Awake"); }
        }

        public static void print(object message) => Debug.Log(message);
        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);
        public Coroutine StartCoroutine(string methodName, object value) => StartCoroutine((IEnumerator)Send(methodName, value), methodName);
        public void StopCoroutine(string methodName)
        {
            foreach (var r in Engine.Routines.Where(r => r.owner == this && r.name == methodName)) r.done = true;
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            var r = new Coroutine { owner = this, name = methodName, routine = routine };
            Engine.Routines.Add(r);
            r.Step();
            return r;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal string name;
        internal IEnumerator routine;
        internal bool done;
        internal int frame;
        internal float until;

        internal void Step()
        {
            if (done) return;
            done = !routine.MoveNext();
            frame = Time.frameCount;
            until = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForEndOfFrame { }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static float Distance(Vector2 a, Vector2 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            float d = Distance(current, target);
            return d <= maxDistanceDelta || d == 0 ? target : current + (target - current) * (maxDistanceDelta / d);
        }

        public override string ToString() => FormattableString.Invariant($"({x:0.00}, {y:0.00})");
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0);
        public static Vector3 up => new Vector3(0, 1);
        public static Vector3 right => new Vector3(1, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => ((Vector2)this).ToString();
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float deltaTime, time, timeScale = 1;
        public static int frameCount;
    }

    public enum KeyCode { W, A, S, D, Alpha1, Alpha2, Alpha3, Alpha4 }

    public static class Input
    {
        public static Vector3 mousePosition;
        static bool click;
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static bool GetMouseButtonDown(int button) => button == 0 && click;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        /// <summary>The host's left click at a screen point, seen in the next frame.</summary>
        public static void Click(Vector3 screenPoint) { mousePosition = screenPoint; click = true; }

        /// <summary>The host's key press (down in the next frame, then held) or release.</summary>
        public static void Hold(KeyCode key, bool pressed)
        {
            if (pressed) { held.Add(key); down.Add(key); }
            else held.Remove(key);
        }

        internal static void EndFrame() { click = false; down.Clear(); }
    }

    public class Camera : Component
    {
        /// <summary>
        /// Unity's Camera.main returns the first enabled camera tagged MainCamera; this stub takes
        /// the first Camera on any active object and knows no tags.
        /// </summary>
        public static Camera main => Engine.Active<Camera>().FirstOrDefault();

        /// <summary>The screen measures world units from the camera's centre.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + position;
    }

    public class Collider2D : Component
    {
        public float radius = 0.5f;
        public bool isTrigger;
        internal bool Overlaps(Vector2 centre, float r) => Vector2.Distance(transform.position, centre) <= radius + r;
    }

    public static class Physics2D
    {
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) =>
            Engine.Active<Collider2D>().Where(c => c.Overlaps(point, radius)).ToArray();
    }

    public class Animator : Component
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var value) && value;
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public bool flipX;
    }

    public static class Resources
    {
        /// <summary>A sprite named by its path when Resources/path.png lies beside the build, else null.</summary>
        public static T Load<T>(string path) where T : Object =>
            File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png")) ? new Sprite { name = path } as T : null;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
