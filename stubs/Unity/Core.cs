// Stand-in for the Unity engine (not the engine itself): game objects, components, transforms,
// the behaviour life cycle, Instantiate, scene loads and the frame loop that the start drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";
        public string name { get => objectName; set => objectName = value ?? ""; }

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>Takes effect at the end of the frame, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            if (Alive(obj)) Engine.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.Root.gameObject.persistent = true;
        }

        /// <summary>
        /// Only components are gathered, so FindObjectsOfType&lt;GameObject&gt;() gives an empty
        /// array in this stub, while Unity returns the active game objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(object)original).gameObject;
            var clone = Engine.Clone(source, parent);
            if (original is GameObject) return (T)(object)clone;
            int index = source.components.IndexOf((Component)(object)original);
            return (T)(object)clone.components[index];
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool persistent, asset;
        bool active = true;
        public int layer;
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;

        public GameObject(string name) : this(name, false) { }

        /// <summary>UI objects get a RectTransform instead of a Transform.</summary>
        public GameObject(string name, bool ui)
        {
            this.name = name;
            var t = ui ? new RectTransform() : new Transform();
            t.gameObject = this;
            components.Add(t);
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && !asset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// This stub never sends OnEnable or OnDisable, here or when a behaviour's enabled field
        /// changes, unlike Unity; turning an object on only runs Awake for behaviours not yet
        /// awoken.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            if (value) Engine.Awaken(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Engine.Awaken(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => !activeInHierarchy ? new T[0] :
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform)
            {
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }
    }

    public class Component : Object
    {
        GameObject owner;
        /// <summary>
        /// The component copies its object's name once, when attached, so renaming the game object
        /// later leaves its components' names behind; in Unity a component's name is always its
        /// game object's name.
        /// </summary>
        public GameObject gameObject { get => owner; internal set { owner = value; name = value.name; } }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentTransform;
        internal Transform Root => parentTransform == null ? this : parentTransform.Root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        /// <summary>Local position and scale compose with the parents'; there is no rotation.</summary>
        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);
            set => localPosition = parentTransform == null ? value : Vector3.Unscale(value - parentTransform.position, parentTransform.lossyScale);
        }

        /// <summary>Keeps the world position and scale, as Unity's default does.</summary>
        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position, scale = lossyScale;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
                localScale = newParent == null ? scale : Vector3.Unscale(scale, newParent.lossyScale);
            }
        }

        /// <summary>
        /// Only direct children with exactly this name match, while Unity's Find also takes a
        /// slash-separated path such as a/b to reach deeper descendants.
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.gameObject.name == childName);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// The rect is centred on the pivot and sized by sizeDelta alone, which in Unity holds only
        /// for a centred pivot with all anchors at one point; anchors and pivot are not modelled
        /// here.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool awoken, started;
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
    }

    public class MonoBehaviour : Behaviour
    {
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Invoke { owner = this, method = methodName, next = Time.time + time, rate = repeatRate });

        /// <summary>Runs to the first yield now, then on from frame to frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine, owner = this };
            if (routine.MoveNext()) Engine.coroutines.Add(c);
            return c;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Unity calls Awake and OnEnable on the new instance, but this stub only runs the
        /// constructor.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>
    /// The player loop that the start drives: one Frame call is one frame.
    /// </summary>
    public static class Engine
    {
        internal class Invoke { public MonoBehaviour owner; public string method; public float next, rate; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Invoke> invokes = new List<Invoke>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<Coroutine, float> waits = new Dictionary<Coroutine, float>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static int building;
        static int? pendingScene;
        public static string sceneName { get; private set; } = "";
        public static bool quitting { get; internal set; }

        /// <summary>Registers a scene's builder; the order of calls is the build order.</summary>
        public static void RegisterScene(string name, Action build) => scenes.Add((name, build));

        internal static void RequestLoad(int index) => pendingScene = index;
        /// <summary>
        /// A name that was never registered gives index -1, which EndFrame skips, so the load is
        /// dropped without any message; Unity logs an error for a scene it cannot load.
        /// </summary>
        internal static void RequestLoad(string name) => pendingScene = scenes.FindIndex(s => s.name == name);

        /// <summary>Every live game object, for the start's console.</summary>
        public static IEnumerable<GameObject> Objects => objects.Where(o => !o.destroyed);

        /// <summary>Makes a prefab asset: kept across loads, outside every scene, a source for Instantiate.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.asset = go.persistent = true;
            return go;
        }

        /// <summary>Builds objects as a scene or prefab would hold them: Awake waits until the end.</summary>
        public static void Build(Action build)
        {
            building++;
            try { build(); }
            finally { building--; }
            if (building == 0) foreach (var o in objects.ToList()) Awaken(o);
        }

        internal static void Awaken(GameObject go)
        {
            if (building > 0 || !go.activeInHierarchy) return;
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
                if (!b.awoken && !b.destroyed)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
            foreach (Transform child in go.transform) Awaken(child.gameObject);
        }

        static void Call(Object target, string method)
        {
            for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    try { m.Invoke(target, null); }
                    catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
                    return;
                }
            }
        }

        static IEnumerable<MonoBehaviour> Running() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components)
            .OfType<MonoBehaviour>().Where(b => b.enabled && b.awoken && !b.destroyed).ToList();

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var b in Running().Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in Running().Where(b => b.started && !b.destroyed)) Call(b, "Update");
            foreach (var i in invokes.ToList())
                if (i.owner.destroyed) invokes.Remove(i);
                else if (Time.time >= i.next && i.owner.gameObject.activeInHierarchy)
                {
                    i.next += i.rate;
                    Call(i.owner, i.method);
                }
            foreach (var c in coroutines.ToList()) Step(c);
            Input.EndFrame();
            EndFrame();
        }

        static void Step(Coroutine c)
        {
            // Coroutines keep stepping while their object is inactive, while Unity stops all
            // coroutines of a behaviour when its game object is deactivated.
            if (c.owner.destroyed) { coroutines.Remove(c); return; }
            object current = c.routine.Current;
            if (current is WaitForSeconds w)
            {
                if (!waits.ContainsKey(c)) waits[c] = Time.time + w.seconds;
                if (Time.time < waits[c]) return;
                waits.Remove(c);
            }
            else if (current is AsyncOperation op && !op.isDone) return;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); more = false; }
            if (!more) coroutines.Remove(c);
        }

        static void EndFrame()
        {
            foreach (var o in destroyQueue.ToList()) Kill(o);
            destroyQueue.Clear();
            if (pendingScene is int index && index >= 0)
            {
                pendingScene = null;
                foreach (var o in objects.Where(o => o.transform.parent == null && !o.persistent).ToList()) Kill(o);
                sceneName = scenes[index].name;
                Build(scenes[index].build);
                // What Awake destroyed is gone before the scene's first Start, as in Unity.
                foreach (var o in destroyQueue.ToList()) Kill(o);
                destroyQueue.Clear();
            }
        }

        static void Kill(Object o)
        {
            // No OnDestroy or OnDisable is called on destroyed behaviours, unlike Unity.
            o.destroyed = true;
            if (o is GameObject go)
            {
                go.transform.parentTransform?.children.Remove(go.transform);
                foreach (Transform child in go.transform) Kill(child.gameObject);
                foreach (var c in go.components) c.destroyed = true;
                objects.Remove(go);
            }
            else if (o is Component c) c.gameObject.components.Remove(c);
        }

        /// <summary>Calls OnApplicationQuit on every behaviour and saves the player prefs.</summary>
        public static void Quit()
        {
            foreach (var b in Running()) Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
            quitting = true;
        }

        // ---- Instantiate: a fresh object of each type, serialized fields copied, references inside
        // the clone pointing at the clone's own parts, as Unity does.
        internal static GameObject Clone(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = null;
            Build(() =>
            {
                clone = CloneTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach (var pair in map.Where(p => p.Key is Component).ToList())
                    CopyFields(pair.Key, pair.Value, map);
                if (parent != null) clone.transform.SetParent(parent, false);
            });
            return clone;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform) { layer = source.layer };
            go.SetActive(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform)
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Engine).Assembly && !f.IsInitOnly && f.Name != "<gameObject>k__BackingField")
                        if (!(t.Assembly == typeof(Engine).Assembly && (f.Name == "children" || f.Name == "parentTransform" || f.Name == "owner" || f.Name == "awoken" || f.Name == "started" || f.Name == "destroyed")))
                            f.SetValue(to, Copy(f.GetValue(from), map));
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(Copy(a.GetValue(i), map), i);
                    return array;
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(Copy(item, map));
                    return copy;
            }
            // Delegates are copied with their targets rebound into the clone, and objects of
            // non-serializable classes are shared; Unity serializes neither, so its clone keeps
            // the field initializer's value instead.
            if (value is Delegate d)
                return Delegate.Combine(d.GetInvocationList().Select(x => x.Target is Object target && map.TryGetValue(target, out var owner)
                    ? Delegate.CreateDelegate(x.GetType(), owner, x.Method) : x).ToArray());
            var type = value.GetType();
            if (type.IsValueType || !type.IsSerializable) return value;
            var clone = Activator.CreateInstance(type);
            bool own = type.Assembly == typeof(Engine).Assembly;
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | (own ? BindingFlags.NonPublic : 0)))
                f.SetValue(clone, Copy(f.GetValue(value), map));
            return clone;
        }
    }
}
