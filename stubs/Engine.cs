// Stand-in for the Unity engine's object model and player loop: GameObjects, components, the
// Awake/OnEnable/Start/Update/OnDisable/OnDestroy messages, coroutines, deferred Destroy,
// Instantiate, scenes and the layout pass. Written from what src/ calls; it is not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines = 3, int maxLines = 3) { } }
    [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenuAttribute : Attribute { public string menuName; public string fileName; }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string _name = "";

        public virtual string name { get => _name; set => _name = value ?? ""; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o is null && destroyed);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = Engine.Clone(original, parent);
            // The rotation argument is ignored and only the position is set, unlike Unity's
            // Instantiate, which also applies the given rotation to the copy.
            Engine.TransformOf(copy).position = position;
            Engine.AwakeClone(copy);
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool _activeSelf = true;
        [NonSerialized] string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            // Every new object gets a RectTransform in this stub, while Unity gives a new
            // GameObject a plain Transform.
            new RectTransform().Attach(this);
        }

        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get => _tag; set => _tag = value; }
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !destroyed && _activeSelf && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value || destroyed) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            SerializationRules.FillNulls(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        /// <summary>
        /// The includeInactive flag is ignored and inactive children are always searched, unlike
        /// Unity, which skips components on inactive objects unless the flag is true.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            foreach (var go in Engine.Subtree(this)) list.AddRange(go.GetComponents<T>());
            return list.ToArray();
        }

        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.objects.FirstOrDefault(o => o._tag == tag && o.activeInHierarchy);
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _go;

        internal void Attach(GameObject go) { _go = go; go.components.Add(this); }

        public GameObject gameObject => _go;
        public Transform transform => _go.transform;
        public override string name { get => _go.name; set => _go.name = value; }
        public string tag { get => _go.tag; set => _go.tag = value; }
        public T GetComponent<T>() => _go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [NonSerialized] bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; Engine.EnabledChanged(this); }
        }
        public bool isActiveAndEnabled => _enabled && _go != null && _go.activeInHierarchy;
        internal void enabledRaw(bool value) { _enabled = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, onEnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // No Awake or OnEnable message is sent to the new instance here, unlike Unity's
            // CreateInstance, which calls both.
            var o = (T)Activator.CreateInstance(typeof(T), true);
            SerializationRules.FillNulls(o);
            return o;
        }
    }

    public class YieldInstruction { }

    public class CustomYieldInstruction : IEnumerator
    {
        public virtual bool keepWaiting => false;
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal bool done;
        readonly IEnumerator _routine;
        int _waitFrame = -1;
        float _resumeAt;
        object _wait;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; _routine = routine; }

        internal bool Ready()
        {
            if (_wait is Coroutine c) return c.done;
            if (_wait is AsyncOperation a) return a.isDone;
            if (_wait is CustomYieldInstruction y) return !y.keepWaiting;
            if (_wait is WaitForSeconds) return Engine.time >= _resumeAt;
            return Engine.frame > _waitFrame;
        }

        internal void Step()
        {
            try
            {
                if (!_routine.MoveNext()) { done = true; return; }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                done = true;
                return;
            }
            _wait = _routine.Current;
            _waitFrame = Engine.frame;
            if (_wait is WaitForSeconds w) _resumeAt = Engine.time + w.seconds;
            else if (_wait is IEnumerator nested && !(_wait is CustomYieldInstruction)) _wait = Engine.StartCoroutine(owner, nested);
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        internal static Touch[] current = new Touch[0];
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static Touch[] touches => current;
        public static int touchCount => current.Length;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Time
    {
        public static float deltaTime => Engine.deltaTime;
        public static float time => Engine.time;
    }

    /// <summary>The engine's inner state and rules; the host drives it frame by frame.</summary>
    internal static class Engine
    {
        /// <summary>
        /// Every frame advances time by exactly one sixtieth of a second, unlike Unity, where
        /// deltaTime follows the real length of each frame.
        /// </summary>
        internal const float deltaTime = 1f / 60f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        internal static Queue<Action> posted = new Queue<Action>();
        internal static bool building;
        internal static int frame;
        internal static float time;
        internal static Action<string> log = Console.WriteLine;
        static Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

        internal static void Post(Action a) => posted.Enqueue(a);

        internal static IEnumerable<GameObject> Subtree(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform._children.ToList())
                foreach (var go in Subtree(child.gameObject)) yield return go;
        }

        internal static bool Send(MonoBehaviour mb, string message, params object[] args)
        {
            var key = (mb.GetType(), message);
            if (!_messages.TryGetValue(key, out var m))
            {
                for (var t = mb.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
                _messages[key] = m;
            }
            if (m == null) return false;
            try
            {
                var result = m.Invoke(mb, args);
                if (result is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            behaviours.Add(mb);
            if (!building && mb.gameObject.activeInHierarchy) Awaken(mb);
        }

        static void Awaken(MonoBehaviour mb)
        {
            mb.awoken = true;
            Send(mb, "Awake");
            if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy && !mb.onEnableCalled)
            {
                mb.onEnableCalled = true;
                Send(mb, "OnEnable");
            }
        }

        /// <summary>Runs Awake/OnEnable for every active object, in creation order, once a scene is built.</summary>
        internal static void AwakeAll()
        {
            foreach (var go in objects.ToList())
                if (go.activeInHierarchy)
                    foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                        if (!mb.awoken) Awaken(mb);
        }

        static IEnumerable<GameObject> Affected(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform._children.ToList())
                if (child.gameObject._activeSelf)
                    foreach (var x in Affected(child.gameObject)) yield return x;
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (building) return;
            foreach (var o in Affected(go).ToList())
                foreach (var mb in o.components.OfType<MonoBehaviour>().ToList())
                {
                    if (nowActive)
                    {
                        if (!mb.awoken) Awaken(mb);
                        else if (mb.enabled && !mb.onEnableCalled) { mb.onEnableCalled = true; Send(mb, "OnEnable"); }
                    }
                    else
                    {
                        if (mb.onEnableCalled) { mb.onEnableCalled = false; Send(mb, "OnDisable"); }
                        foreach (var r in routines) if (r.owner == mb) r.done = true;
                    }
                }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled && !mb.onEnableCalled) { mb.onEnableCalled = true; Send(mb, "OnEnable"); }
            else if (!mb.enabled && mb.onEnableCalled) { mb.onEnableCalled = false; Send(mb, "OnDisable"); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            routines.Add(c);
            c.Step();
            return c;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            destroyQueue.Add((obj, time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = Subtree(go).ToList();
                foreach (var o in all)
                    foreach (var mb in o.components.OfType<MonoBehaviour>().ToList())
                        if (mb.onEnableCalled) { mb.onEnableCalled = false; Send(mb, "OnDisable"); }
                foreach (var o in all)
                    foreach (var mb in o.components.OfType<MonoBehaviour>().ToList())
                        if (mb.awoken) Send(mb, "OnDestroy");
                go.transform.DetachFromParent();
                foreach (var o in all)
                {
                    o.destroyed = true;
                    foreach (var c in o.components) c.destroyed = true;
                    objects.Remove(o);
                }
                behaviours.RemoveAll(b => b.destroyed);
                routines.RemoveAll(r => r.owner.destroyed);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.onEnableCalled) { mb.onEnableCalled = false; Send(mb, "OnDisable"); }
                    if (mb.awoken) Send(mb, "OnDestroy");
                    behaviours.Remove(mb);
                    routines.RemoveAll(r => r.owner == mb);
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        /// <summary>One frame of the player loop.</summary>
        internal static void Frame()
        {
            frame++;
            while (posted.Count > 0)
            {
                try { posted.Dequeue()(); } catch (Exception e) { Debug.LogException(e); }
            }
            foreach (var mb in behaviours.ToList())
                if (!mb.destroyed && mb.awoken && !mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            // Only Start and Update are sent each frame; Unity also sends FixedUpdate and
            // LateUpdate, which never run in this stub.
            foreach (var mb in behaviours.ToList())
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Send(mb, "Update");
            foreach (var r in routines.ToList())
            {
                if (r.done) continue;
                if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) { r.done = true; continue; }
                if (r.Ready()) r.Step();
            }
            routines.RemoveAll(r => r.done);
            DG.Tweening.DOTween.Tick(deltaTime);
            SceneManagement.SceneManager.Tick();
            foreach (var d in destroyQueue.Where(d => d.at <= time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
            time += deltaTime;
            UI.LayoutGroup.RunAll();
        }

        internal static Transform TransformOf(Object o) => o is GameObject g ? g.transform : ((Component)o).transform;

        // ---- Instantiate: a deep copy whose inner references point at the copies ----

        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            var rootGo = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copyRoot = CopyTree(rootGo, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component src) CopyFields(src, (Component)pair.Value, map);
            var rt = copyRoot.transform;
            rt.SetParent(parent, false);
            copyRoot.name = rootGo.name + "(Clone)";
            foreach (var o in Subtree(copyRoot))
                foreach (var c in o.components)
                {
                    SerializationRules.FillNulls(c);
                    if (c is MonoBehaviour mb) behaviours.Add(mb);
                }
            return (T)map[original];
        }

        internal static void AwakeClone(Object copy)
        {
            var root = copy is GameObject g ? g : ((Component)copy).gameObject;
            if (building || !root.activeInHierarchy) return;
            foreach (var o in Subtree(root).ToList())
                if (o.activeInHierarchy)
                    foreach (var mb in o.components.OfType<MonoBehaviour>().ToList())
                        if (!mb.awoken) Awaken(mb);
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(src.name) { tag = src.tag };
            copy._activeSelf = src._activeSelf;
            map[src] = copy;
            map[src.transform] = copy.transform;
            foreach (var c in src.components.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.Attach(copy);
                if (c is Behaviour b) ((Behaviour)cc).enabledRaw(b.enabled);
                map[c] = cc;
            }
            foreach (var child in src.transform._children)
            {
                var cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static Assembly StubAssembly = typeof(Object).Assembly;

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (t.Assembly != StubAssembly && !SerializationRules.IsSerialized(f)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
                }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object uo: return map.TryGetValue(uo, out var c) ? c : uo;
                case Events.UnityEventBase ev: return ev.CopyWith(o => map.TryGetValue(o, out var x) ? x : o);
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                    return arr;
                case IList list when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in list) nl.Add(CopyValue(x, map, depth + 1));
                    return nl;
            }
            var type = v.GetType();
            // Values of a type Unity does not serialize, such as a Dictionary or a delegate, are
            // passed to the copy as the same instance, whereas Unity leaves such a field at
            // whatever the new object's constructor set. Past depth 7, a [Serializable] object is
            // likewise shared between the original and the copy, where Unity gives each copy its
            // own instance.
            if (!SerializationRules.IsUserSerializable(type) || depth > 7) return v;
            var copy = RuntimeHelpers.GetUninitializedObject(type);
            foreach (var f in SerializationRules.SerializedFields(type)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
            return copy;
        }

        /// <summary>Ends the running scene: every object is destroyed at once.</summary>
        internal static void ClearScene()
        {
            foreach (var go in objects.Where(o => o.transform._parent == null).ToList()) DestroyNow(go);
            destroyQueue.Clear();
            routines.Clear();
            DG.Tweening.DOTween.KillAll();
        }
    }

    /// <summary>Unity's serialization rules as far as src/ relies on them.</summary>
    internal static class SerializationRules
    {
        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        internal static bool IsUserSerializable(Type t) =>
            t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
            && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
            && t.Assembly != typeof(Object).Assembly && !typeof(Delegate).IsAssignableFrom(t);

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        /// <summary>A serialized string, List, array or [Serializable] class field is never null.</summary>
        internal static void FillNulls(object o, int depth = 0)
        {
            if (o == null || depth > 7) return;
            foreach (var f in SerializedFields(o.GetType()))
            {
                var ft = f.FieldType;
                var v = f.GetValue(o);
                if (ft == typeof(string))
                {
                    if (v == null) f.SetValue(o, "");
                }
                else if (ft.IsArray)
                {
                    if (v == null) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else foreach (var x in (Array)v) if (x != null && IsUserSerializable(x.GetType())) FillNulls(x, depth + 1);
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                {
                    if (v == null) f.SetValue(o, Activator.CreateInstance(ft));
                    else foreach (var x in (IList)v) if (x != null && IsUserSerializable(x.GetType())) FillNulls(x, depth + 1);
                }
                else if (IsUserSerializable(ft))
                {
                    if (v == null)
                    {
                        v = ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                            ? Activator.CreateInstance(ft, true) : RuntimeHelpers.GetUninitializedObject(ft);
                        f.SetValue(o, v);
                    }
                    FillNulls(v, depth + 1);
                }
            }
        }
    }
}
