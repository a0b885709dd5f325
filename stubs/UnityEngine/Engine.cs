// A plain stand-in for the Unity engine, which is not rebuilt here: the object model, messages,
// coroutines, scene loading and overlap physics that the game's scripts call, plus the host's side
// (the build list, one frame at a time, key presses). Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What the host program calls: it registers the scenes of the build list, presses keys and runs
    /// frames. A scene is built by the host's builder, in code.
    /// </summary>
    public static class Engine
    {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        // The scene's components, in the order they came into it.
        internal static readonly List<Component> all = new List<Component>();
        static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static bool building;
        static int next = -1;

        public static string Scene { get; private set; }
        public static bool Stopped { get; internal set; }

        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        /// <summary>The key is down during the next frame only.</summary>
        public static void Press(KeyCode key) => pressed.Add(key);

        /// <summary>Makes a built hierarchy an asset outside the scene, for Instantiate.</summary>
        public static void Prefab(GameObject root)
        {
            root.asset = true;
            all.RemoveAll(c => c.gameObject == root);
            foreach (var child in root.transform.children)
                Prefab(child.gameObject);
        }

        internal static void Load(int index) => next = index;
        internal static void Load(string name) => next = scenes.FindIndex(s => s.name == name);
        internal static void Doom(Object obj, float delay) => doomed.Add((obj, Time.time + delay));

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            Input.down = pressed;
            pressed = new HashSet<KeyCode>();

            var now = all.ToArray();
            foreach (var c in now)
                if (Live(c) && !c.started)
                {
                    c.started = true;
                    Send(c, "Start");
                }
            Touch();
            foreach (var c in now)
                if (Live(c) && c.started)
                    Send(c, "Update");
            foreach (var endOfFrame in new[] { false, true })
                foreach (var b in now.OfType<MonoBehaviour>())
                    if (Live(b))
                        b.Resume(endOfFrame);

            for (int i = 0; i < doomed.Count; i++)
                if (doomed[i].at <= Time.time)
                {
                    var obj = doomed[i].obj;
                    doomed.RemoveAt(i--);
                    Kill(obj);
                }
            if (next >= 0)
                LoadNow();
        }

        static void LoadNow()
        {
            var (name, build) = scenes[next];
            next = -1;
            foreach (var c in all.ToArray())
                Kill(c.gameObject);
            doomed.Clear();
            Scene = name;
            Console.WriteLine("scene " + name + " loaded");
            building = true;
            build();
            building = false;
            foreach (var t in all.OfType<Transform>().Where(t => t.parent is null).ToArray())
                Refresh(t.gameObject);
        }

        internal static bool Live(Component c) => !c.destroyed && c.gameObject.activeInHierarchy;

        internal static void Send(Component c, string message, params object[] args)
        {
            var key = (c.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
                messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        /// <summary>
        /// Awake the first time an object is active, OnEnable and OnDisable when activeInHierarchy
        /// changes. Held back while a scene is built, so that the builder's fields are set first.
        /// </summary>
        internal static void Refresh(GameObject g)
        {
            if (building || g.asset || g.destroyed)
                return;
            bool on = g.activeInHierarchy;
            foreach (var c in g.components.ToArray())
            {
                if (on && !c.awoken)
                {
                    c.awoken = true;
                    Send(c, "Awake");
                }
                Enable(c, on);
            }
            foreach (var t in g.transform.children.ToArray())
                Refresh(t.gameObject);
        }

        /// <summary>OnEnable or OnDisable when the state changes; either stops the coroutines.</summary>
        static void Enable(Component c, bool on)
        {
            if (on == c.enabled)
                return;
            c.enabled = on;
            (c as MonoBehaviour)?.StopAllCoroutines();
            Send(c, on ? "OnEnable" : "OnDisable");
        }

        static void Kill(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject g)
            {
                foreach (var t in g.transform.children.ToArray())
                    Kill(t.gameObject);
                foreach (var c in g.components)
                {
                    Enable(c, false);
                    if (c.awoken)
                        Send(c, "OnDestroy");
                    c.destroyed = true;
                    all.Remove(c);
                }
                g.transform.parent?.children.Remove(g.transform);
            }
            obj.destroyed = true;
        }

        /// <summary>
        /// Sends OnTriggerEnter to both objects when two active colliders start to overlap and either
        /// is a trigger, else OnCollisionEnter.
        /// </summary>
        static void Touch()
        {
            // Any two live colliders that overlap raise these messages here. Unity sends them only
            // when at least one collider of the pair has a Rigidbody.
            var colliders = all.OfType<Collider>().Where(Live).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Vector3 d = a.transform.position - b.transform.position, s = a.size + b.size;
                    if (Math.Abs(d.x) * 2 >= s.x || Math.Abs(d.y) * 2 >= s.y || Math.Abs(d.z) * 2 >= s.z)
                        continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b)))
                        continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    Tell(a, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? b : new Collision { gameObject = b.gameObject });
                    Tell(b, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? a : new Collision { gameObject = a.gameObject });
                }
            touching = now;
        }

        static void Tell(Collider c, string message, object arg)
        {
            foreach (var k in c.gameObject.components.ToArray())
                Send(k, message, arg);
        }
    }

    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => !Alive(a) && !Alive(b) || ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj, float t = 0.0f) => Engine.Doom(obj, t);

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.all.Where(Engine.Live).OfType<T>().FirstOrDefault();

        /// <summary>
        /// Copies a GameObject's hierarchy and its components' fields. References into the original
        /// hierarchy, in fields and arrays, point at the copy.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var made = new List<Component>();
            // The cast accepts only a GameObject. Unity also takes a component, clones its whole
            // object and returns the copy's component.
            var copy = Copy((GameObject)(Object)original, map, made);
            foreach (var c in made)
            {
                for (var type = c.GetType(); type != typeof(Object); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var value = field.GetValue(c);
                        if (value is Object o && map.TryGetValue(o, out var mapped))
                            field.SetValue(c, mapped);
                        else if (value is Object[] array)
                        {
                            var items = (Object[])array.Clone();
                            for (int i = 0; i < items.Length; i++)
                                if (items[i] is not null && map.TryGetValue(items[i], out mapped))
                                    items[i] = mapped;
                            field.SetValue(c, items);
                        }
                    }
                if (c is Transform t)
                    t.children = t.children.ConvertAll(x => (Transform)map[x]);
            }
            copy.transform._parent = null;
            Engine.all.AddRange(made);
            Engine.Refresh(copy);
            return (T)(Object)copy;
        }

        static GameObject Copy(GameObject g, Dictionary<Object, Object> map, List<Component> made)
        {
            var n = (GameObject)g.MemberwiseClone();
            n.asset = false;
            map[g] = n;
            n.components = g.components.ConvertAll(c =>
            {
                var k = (Component)c.MemberwiseClone();
                k.awoken = k.enabled = k.started = false;
                (k as MonoBehaviour)?.Fresh();
                map[c] = k;
                made.Add(k);
                return k;
            });
            n.transform = (Transform)map[g.transform];
            foreach (var t in g.transform.children)
                Copy(t.gameObject, map, made);
            return n;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool asset;
        bool active = true;

        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws for a tag that is not defined.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; internal set; }

        /// <summary>With typeof(RectTransform) among the types, it is a UI object.</summary>
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.all.Add(transform);
            foreach (var type in types.Where(t => t != typeof(RectTransform)))
                AddComponent(type);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == active)
                return;
            active = value;
            // Writing visibility changes to standard output is this stub's own; Unity writes
            // nothing.
            if (transform is RectTransform)
                Console.WriteLine(name + (value ? " shown" : " hidden"));
            Engine.Refresh(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (!asset)
                Engine.all.Add(c);
            Engine.Refresh(this);
            return c;
        }
    }

    public class Component : Object
    {
        internal bool awoken, enabled, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>Looks at this object first, then up its parents.</summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t is not null; t = t.parent)
            {
                var c = t.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default;
        }
    }

    public class MonoBehaviour : Component
    {
        class Routine
        {
            public IEnumerator body;
            public int frame;
            public float at;
            public bool endOfFrame;
        }

        List<Routine> routines = new List<Routine>();

        internal void Fresh() => routines = new List<Routine>();

        /// <summary>Runs to the first yield now; the engine resumes it after Update.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var r = new Routine { body = routine };
            routines.Add(r);
            Step(r);
        }

        public void StopAllCoroutines() => routines.Clear();

        /// <summary>
        /// This runs as a coroutine, so StopAllCoroutines cancels it here, and so does deactivation
        /// through Engine.Enable. In Unity, StopAllCoroutines leaves invokes running.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            StartCoroutine(Repeat(method, Time.time + time, repeatRate));
        }

        IEnumerator Repeat(MethodInfo method, float next, float rate)
        {
            while (true)
            {
                for (; next <= Time.time; next += rate)
                    method.Invoke(this, null);
                yield return null;
            }
        }

        internal void Resume(bool endOfFrame)
        {
            foreach (var r in routines.ToArray())
                if (routines.Contains(r) && r.endOfFrame == endOfFrame && (endOfFrame || Time.frameCount > r.frame && Time.time >= r.at))
                    Step(r);
        }

        void Step(Routine r)
        {
            if (!r.body.MoveNext())
            {
                routines.Remove(r);
                return;
            }
            r.frame = Time.frameCount;
            r.endOfFrame = r.body.Current is WaitForEndOfFrame;
            r.at = Time.time + (r.body.Current is WaitForSeconds wait ? wait.seconds : 0.0f);
        }
    }

    public class Transform : Component
    {
        internal Transform _parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles { get; private set; }

        public int childCount => children.Count;

        public Vector3 position
        {
            // Only parent positions are added; Unity also applies the parents' rotation and scale.
            get => _parent is null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent is null ? value : value - _parent.position;
        }

        /// <summary>Keeps the world position.</summary>
        public Transform parent
        {
            get => _parent;
            set
            {
                var world = position;
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
                position = world;
                Engine.Refresh(gameObject);
            }
        }

        /// <summary>
        /// The angles are summed with no wrap. Unity composes the rotation about the local axes and
        /// reports eulerAngles between 0 and 360.
        /// </summary>
        public void Rotate(Vector3 eulers) => eulerAngles += eulers;
    }

    public class RectTransform : Transform
    {
    }

    /// <summary>A box of the given size around the object's position.</summary>
    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 size = Vector3.one;
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForEndOfFrame
    {
    }
}
