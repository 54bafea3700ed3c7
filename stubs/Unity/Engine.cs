// Stand-in for the Unity engine's object model (not the engine): GameObjects, components,
// messages, coroutines, Instantiate and Destroy, 2D trigger contacts, and the host's frame loop.
// Only what the game's scripts and the example host call is here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;

        /// <summary>A destroyed object compares equal to null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => id;

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        /// <summary>
        /// Unlike Unity, where Instantiate also accepts a component and returns that component's
        /// copy on a cloned GameObject, this stub casts the argument to GameObject, so passing a
        /// component throws InvalidCastException.
        /// </summary>
        public static Object Instantiate(Object original) => Engine.Clone((GameObject)original);
        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
        public static T FindObjectOfType<T>() where T : Object => Engine.Live<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        public string name;
        public int layer;
        internal bool active = true, isPrefab;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool InScene => transform.parent == null ? !isPrefab : transform.parent.gameObject.InScene;

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            // Unity sends OnEnable and OnDisable when an object is switched on or off. This stub
            // sends neither: switching on only runs Awake on scripts not yet awake, and switching
            // off clears the coroutines of this object and its children.
            if (value) Engine.Wake(this);
            else Engine.StopCoroutines(this);
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            Component c = Attach((Component)Activator.CreateInstance(typeof(T), true));
            if (InScene && activeInHierarchy) Engine.Awake(c);
            return (T)c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Looks on this object, then depth first among its active children.</summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
            {
                if (found != null) break;
                if (child.gameObject.active) found = child.gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        /// <summary>
        /// Unity's GameObject.Find also accepts a path of names separated by slashes. This stub
        /// only compares the whole string with each object's own name, so a path finds nothing.
        /// </summary>
        public static GameObject Find(string name) => Engine.Live().FirstOrDefault(g => g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Runs to the first yield now; the rest resumes frame by frame after Update.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { routine = routine };
            if (Engine.Step(c)) coroutines.Add(c);
            return c;
        }
    }

    /// <summary>Position is kept relative to the parent's position; rotation and scale are not inherited.</summary>
    public class Transform : Component
    {
        Vector3 local;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 localPosition { get => local; set => local = value; }
        public Vector3 position
        {
            get => parentTransform == null ? local : parentTransform.position + local;
            set => local = parentTransform == null ? value : value - parentTransform.position;
        }
        /// <summary>
        /// Only the z angle of the rotation feeds up and right here, whereas Unity derives them
        /// from the full 3D rotation. The setters likewise build a pure z rotation.
        /// </summary>
        float Angle => rotation.eulerAngles.z * (float)Math.PI / 180f;
        static Quaternion Turn(float y, float x) => Quaternion.Euler(0, 0, (float)(Math.Atan2(y, x) * 180.0 / Math.PI));
        public Vector3 up
        {
            get => new Vector3(-Mathf.Sin(Angle), Mathf.Cos(Angle), 0);
            set => rotation = Turn(-value.x, value.y);
        }
        public Vector3 right
        {
            get => new Vector3(Mathf.Cos(Angle), Mathf.Sin(Angle), 0);
            set => rotation = Turn(value.y, value.x);
        }
        /// <summary>Setting the parent keeps the world position.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform FindChild(string name) => children.FirstOrDefault(c => c.gameObject.name == name);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal float resumeAt;
        internal WWW www;
        internal int lastFrame;
    }

    /// <summary>The host's side: what Unity itself does around the scripts (the example and tests call it).</summary>
    public static class Host
    {
        public static bool QuitCalled { get; internal set; }

        /// <summary>A GameObject outside the scene: never awake, updated or found; Resources.Load finds it under resourcePath.</summary>
        public static GameObject Prefab(string name, string resourcePath = null)
        {
            GameObject g = new GameObject(name) { isPrefab = true };
            if (resourcePath != null) Engine.resources[resourcePath] = g;
            return g;
        }

        public static void NameLayer(int layer, string name) => Engine.layers[name] = layer;

        /// <summary>Keys pressed and text typed during the next frame only.</summary>
        public static void Press(IEnumerable<KeyCode> keys, string text)
        {
            Input.keysDown = new HashSet<KeyCode>(keys);
            Input.inputString = text;
        }

        /// <summary>Holds an axis at this value until it is set again.</summary>
        public static void Axis(string name, float value) => Input.axes[name] = value;

        /// <summary>Start, Update, coroutines, trigger contacts, then the destroys that are due.</summary>
        public static void Frame(float deltaTime)
        {
            Engine.frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<MonoBehaviour> behaviours = Engine.Behaviours();
            foreach (MonoBehaviour b in behaviours)
            {
                if (!b.started && Engine.Runs(b)) { b.started = true; Engine.Send(b, "Start"); }
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.started && Engine.Runs(b)) Engine.Send(b, "Update");
            }
            foreach (MonoBehaviour b in Engine.Behaviours())
            {
                foreach (Coroutine c in b.coroutines.ToList())
                {
                    if (b.coroutines.Contains(c) && Engine.Ready(c) && !Engine.Step(c)) b.coroutines.Remove(c);
                }
            }
            Engine.Contacts();
            Engine.DestroyDue();
            Press(Array.Empty<KeyCode>(), string.Empty);
        }

        /// <summary>Drops the whole scene, prefabs and settings without messages, so another can be built.</summary>
        public static void Clear()
        {
            foreach (GameObject g in Engine.objects) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
            Engine.objects.Clear();
            Engine.pending.Clear();
            Engine.touching.Clear();
            Engine.resources.Clear();
            Engine.layers.Clear();
            Engine.ignored.Clear();
            Input.axes.Clear();
            Press(Array.Empty<KeyCode>(), string.Empty);
            Time.time = 0f;
            QuitCalled = false;
        }
    }

    static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, float at)> pending = new List<(Object, float)>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, int> layers = new Dictionary<string, int>();
        internal static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        internal static HashSet<(int, int)> touching = new HashSet<(int, int)>();
        internal static int frame;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Active objects in the scene, as Find and FindObjectsOfType see them.</summary>
        internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed && g.InScene && g.activeInHierarchy);

        internal static IEnumerable<T> Live<T>() => Live().SelectMany(g => g.components).OfType<T>();

        internal static List<MonoBehaviour> Behaviours() => Live<MonoBehaviour>().ToList();

        internal static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        /// <summary>Calls a message found by name, whatever its access; an exception is written to standard error.</summary>
        internal static void Send(MonoBehaviour b, string name, object arg = null)
        {
            Type type = b.GetType();
            if (!messages.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == (arg == null ? 0 : 1));
                }
                messages[(type, name)] = m;
            }
            if (m == null) return;
            try { m.Invoke(b, arg == null ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Console.Error.WriteLine($"{type.Name}.{name}: {e.InnerException}"); }
        }

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken) { b.awoken = true; Send(b, "Awake"); }
        }

        internal static void Wake(GameObject g)
        {
            if (!g.InScene || !g.activeInHierarchy) return;
            foreach (Component c in g.components.ToList()) Awake(c);
            foreach (Transform child in g.transform.children.ToList()) Wake(child.gameObject);
        }

        internal static void StopCoroutines(GameObject g)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>()) b.coroutines.Clear();
            foreach (Transform child in g.transform.children) StopCoroutines(child.gameObject);
        }

        internal static bool Ready(Coroutine c) => c.lastFrame < frame && Time.time >= c.resumeAt && (c.www == null || c.www.isDone);

        /// <summary>Runs a coroutine to its next yield; false once it has ended.</summary>
        internal static bool Step(Coroutine c)
        {
            c.lastFrame = frame;
            try
            {
                if (!c.routine.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Coroutine: " + e);
                return false;
            }
            // In Unity, yielding a Coroutine waits until that coroutine finishes. Here only
            // WaitForSeconds and WWW delay the next step; any other yielded value, a Coroutine
            // included, resumes on the next frame.
            c.resumeAt = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
            c.www = c.routine.Current as WWW;
            return true;
        }

        /// <summary>Copies a GameObject with its children and components; references inside the copied hierarchy point at the copies.</summary>
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(original, map);
            copy.name = original.name + "(Clone)";
            copy.transform.localPosition = original.transform.position;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            }
            Wake(copy);
            return copy;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(source.name) { layer = source.layer, active = source.active };
            map[source] = g;
            map[source.transform] = g.transform;
            g.transform.localPosition = source.transform.localPosition;
            g.transform.rotation = source.transform.rotation;
            g.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                map[c] = g.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                Vector3 local = childCopy.transform.localPosition;
                childCopy.transform.parent = g.transform;
                childCopy.transform.localPosition = local;
            }
            return g;
        }

        /// <summary>Scripts' public and [SerializeField] fields are copied, as Unity serializes them; the stand-in's own components are copied whole.</summary>
        static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!engineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    object value = f.GetValue(source);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) value = mapped;
                    f.SetValue(target, value);
                }
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj != null) pending.Add((obj, Time.time + delay));
        }

        internal static void DestroyDue()
        {
            for (int i = 0; i < pending.Count; i++)
            {
                if (pending[i].at > Time.time) continue;
                Object obj = pending[i].obj;
                pending.RemoveAt(i--);
                DestroyNow(obj);
            }
        }

        /// <summary>OnDestroy on the object's scripts, then its children as they are by then.</summary>
        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Component c)
            {
                // Unity sends OnDisable before OnDestroy. This stub sends only OnDestroy, and only
                // to scripts that have woken.
                if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            GameObject g = (GameObject)obj;
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (b.awoken) Send(b, "OnDestroy");
            }
            g.destroyed = true;
            g.components.ForEach(x => x.destroyed = true);
            foreach (Transform child in g.transform.children.ToList()) DestroyNow(child.gameObject);
            g.transform.parent = null;
            objects.Remove(g);
        }

        static bool Ignored(int a, int b) => ignored.Contains((Math.Min(a, b), Math.Max(a, b)));

        /// <summary>Enter on the first frame two triggers overlap, Stay on the frames after; sent to every script of both objects.</summary>
        internal static void Contacts()
        {
            // Unlike Unity, every enabled Collider2D counts as a trigger here, with no isTrigger
            // flag and no Rigidbody2D needed. Contacts that end send no OnTriggerExit2D; the pair
            // is only dropped from touching.
            List<(int layer, List<Collider2D> colliders)> layers = Live<Collider2D>().Where(c => c.enabled)
                .GroupBy(c => c.gameObject.layer).Select(g => (g.Key, g.ToList())).ToList();
            HashSet<(int, int)> now = new HashSet<(int, int)>();
            List<(Collider2D, Collider2D, string)> events = new List<(Collider2D, Collider2D, string)>();
            for (int l = 0; l < layers.Count; l++)
            {
                for (int m = l; m < layers.Count; m++)
                {
                    if (Ignored(layers[l].layer, layers[m].layer)) continue;
                    List<Collider2D> first = layers[l].colliders, second = layers[m].colliders;
                    for (int i = 0; i < first.Count; i++)
                    {
                        for (int j = l == m ? i + 1 : 0; j < second.Count; j++)
                        {
                            Collider2D a = first[i], b = second[j];
                            if (!Collider2D.Overlap(a, b)) continue;
                            (int, int) key = (Math.Min(a.id, b.id), Math.Max(a.id, b.id));
                            now.Add(key);
                            events.Add((a, b, touching.Contains(key) ? "OnTriggerStay2D" : "OnTriggerEnter2D"));
                        }
                    }
                }
            }
            touching = now;
            foreach ((Collider2D a, Collider2D b, string message) in events)
            {
                foreach (MonoBehaviour s in a.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(s, message, b);
                foreach (MonoBehaviour s in b.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(s, message, a);
            }
        }
    }
}
