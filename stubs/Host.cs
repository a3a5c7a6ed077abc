// Stand-in for the host's part of the Unity engine: scene builders registered per index, the frame
// loop (physics, Start, Update, Invoke, coroutines, LateUpdate, end-of-frame destroys and scene
// loads), the lifecycle calls, input fed by the host, and Instantiate's copy of a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal class PendingInvoke { public MonoBehaviour owner; public MethodInfo method; public float at; public float rate; }

        internal static readonly List<GameObject> allObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<(float at, Object obj)> delayedDestroy = new List<(float, Object)>();
        internal static readonly List<(int index, LoadSceneMode mode)> pendingLoads = new List<(int, LoadSceneMode)>();
        static readonly List<Action> posted = new List<Action>();
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        static readonly HashSet<KeyCode> keysThisFrame = new HashSet<KeyCode>();
        static bool mouseHeld;

        internal static float levelLoadTime;
        /// <summary>True while a scene builder runs: Awake and OnEnable wait until it has set the fields.</summary>
        public static bool building { get; private set; }

        public static void RegisterScene(int index, Action builder) => builders[index] = builder;

        /// <summary>Loads a registered scene now (the host uses it for the first scene).</summary>
        public static void LoadScene(int index, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in SceneObjects().Where(g => g.transform.parent == null && !g.m_dontDestroy).ToList()) DestroyNow(go);
                levelLoadTime = Time.time;
            }
            if (!builders.TryGetValue(index, out var build)) { Debug.LogError("Scene " + index + " is not registered"); return; }
            int first = allObjects.Count;
            building = true;
            try { build(); }
            finally { building = false; }
            foreach (var go in allObjects.Skip(first).ToList())
                if (go.transform.parent == null && !go.m_isAsset && go.activeInHierarchy) Activate(go);
        }

        /// <summary>Keeps a hierarchy out of the running scene, as a prefab asset is.</summary>
        public static GameObject Prefab(GameObject root)
        {
            root.transform.SetParent(null, true);
            root.m_isAsset = true;
            return root;
        }

        public static void Post(Action action) => posted.Add(action);
        public static void SetMouse(bool held) => mouseHeld = held;
        public static void PressKey(KeyCode key) => keysThisFrame.Add(key);

        /// <summary>Runs one frame of the given length.</summary>
        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            // Time.deltaTime is the given length times timeScale with no upper cap, unlike Unity,
            // which clamps it to Time.maximumDeltaTime.
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += dt;
            Input.s_mousePrev = Input.s_mouse; Input.s_mouse = mouseHeld;
            Input.s_keysPrev.Clear(); Input.s_keysPrev.UnionWith(Input.s_keys);
            Input.s_keys.Clear(); Input.s_keys.UnionWith(keysThisFrame); keysThisFrame.Clear();

            var now = posted.ToList(); posted.Clear();
            foreach (var a in now) Guard(a);
            foreach (var d in delayedDestroy.Where(d => d.at <= Time.time).ToList()) { delayedDestroy.Remove(d); pendingDestroy.Add(d.obj); }

            // Physics advances exactly once per frame and no FixedUpdate message is ever sent,
            // unlike Unity, which runs FixedUpdate and physics on a fixed timestep, zero or more
            // times per frame.
            Physics.Step();
            foreach (var mb in behaviours.ToList())
                if (!mb.m_destroyed && !mb.m_started && mb.isActiveAndEnabled)
                {
                    mb.m_started = true;
                    var r = Call(mb, "Start");
                    if (r is IEnumerator e) mb.StartCoroutine(e);
                }
            foreach (var mb in behaviours.ToList()) if (!mb.m_destroyed && mb.m_started && mb.isActiveAndEnabled) Call(mb, "Update");
            foreach (var inv in invokes.ToList())
            {
                if (!invokes.Contains(inv) || inv.at > Time.time) continue;
                if (inv.owner.m_destroyed) { invokes.Remove(inv); continue; }
                if (inv.rate > 0f) inv.at += inv.rate; else invokes.Remove(inv);
                Guard(() => inv.method.Invoke(inv.owner, null));
            }
            RunCoroutines(false);
            foreach (var mb in behaviours.ToList()) if (!mb.m_destroyed && mb.m_started && mb.isActiveAndEnabled) Call(mb, "LateUpdate");
            RunCoroutines(true);

            foreach (var o in pendingDestroy.ToList()) DestroyNow(o);
            pendingDestroy.Clear();
            var loads = pendingLoads.ToList(); pendingLoads.Clear();
            foreach (var (index, mode) in loads) LoadScene(index, mode);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.m_done || (c.m_wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (c.Ready(endOfFrame)) c.Advance();
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.m_gameObject != null && !owner.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_owner = owner, m_routine = routine, m_methodName = methodName };
            c.m_stack.Push(routine);
            owner.m_coroutines.Add(c);
            coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal static IEnumerable<GameObject> SceneObjects() => allObjects.Where(g => !g.m_destroyed && !g.transform.InAsset).ToList();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methodCache[(type, name)] = m;
        }

        static object Call(MonoBehaviour mb, string message)
        {
            var m = FindMethod(mb.GetType(), message);
            if (m == null || m.GetParameters().Length != 0) return null;
            object result = null;
            Guard(() => result = m.Invoke(mb, null));
            return result;
        }

        internal static void CallMessage(MonoBehaviour mb, string message, object arg)
        {
            var m = FindMethod(mb.GetType(), message);
            if (m == null) return;
            Guard(() => m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }));
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (building || mb.m_destroyed) return;
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                behaviours.Add(mb);
                Call(mb, "Awake");
            }
            if (mb.m_enabled && !mb.m_onEnabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) CallEnable(mb);
        }
        internal static void CallEnable(MonoBehaviour mb) { mb.m_onEnabled = true; Call(mb, "OnEnable"); }
        internal static void CallDisable(MonoBehaviour mb) { mb.m_onEnabled = false; Call(mb, "OnDisable"); }

        internal static void Activate(GameObject go)
        {
            if (building || go.m_destroyed) return;
            foreach (var c in go.m_components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb) Wake(mb);
            }
            foreach (var child in go.transform.m_children.ToArray())
                if (child.gameObject.m_activeSelf && go.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_onEnabled) CallDisable(mb);
                    mb.StopAllCoroutines();
                }
            foreach (var child in go.transform.m_children.ToArray())
                if (child.gameObject.m_activeSelf) Deactivate(child.gameObject);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyHierarchy(go);
                go.transform.m_parent?.m_children.Remove(go.transform);
                go.transform.m_parent = null;
            }
            else if (obj is Component c && c.m_gameObject != null)
            {
                // Destroying a Transform here destroys its whole GameObject, unlike Unity, which
                // refuses to destroy a Transform component and logs an error instead.
                if (c is Transform) { DestroyNow(c.m_gameObject); return; }
                DestroyComponent(c);
                c.m_gameObject.m_components.Remove(c);
            }
            else obj.m_destroyed = true;
        }

        static void DestroyHierarchy(GameObject go)
        {
            foreach (var child in go.transform.m_children.ToArray()) DestroyHierarchy(child.gameObject);
            foreach (var c in go.m_components.ToArray()) DestroyComponent(c);
            go.m_destroyed = true;
            allObjects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_onEnabled) CallDisable(mb);
                mb.StopAllCoroutines();
                if (mb.m_awoken) Call(mb, "OnDestroy");
                invokes.RemoveAll(i => i.owner == (object)mb);
                behaviours.Remove(mb);
            }
            c.m_destroyed = true;
        }
    }

    /// <summary>Instantiate's copy: the hierarchy, its components and their serialized fields.</summary>
    internal static class Cloner
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!(original is GameObject) && !(original is Component))
            {
                // An Object that is neither a GameObject nor a Component is copied shallowly, so
                // its arrays, lists and class-typed fields stay shared with the original, unlike
                // Unity, which copies the serialized data of the original into the new object.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            var root = CloneObject(srcGo, parent, map, pairs);
            root.name = srcGo.name + "(Clone)";
            foreach (var (src, dst) in pairs) CopyFields(src, dst, map);
            var t = root.transform;
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            else if (worldPositionStays || parent == null) { t.position = srcGo.transform.position; t.rotation = srcGo.transform.rotation; }
            if (root.activeInHierarchy) EngineHost.Activate(root);
            return (Object)map[original];
        }

        static GameObject CloneObject(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var st = src.transform;
            var t = st is RectTransform ? new RectTransform() : new Transform();
            var go = new GameObject(src.name, t) { tag = src.tag, layer = src.layer };
            go.m_activeSelf = src.m_activeSelf;
            map[src] = go; map[st] = t;
            t.m_localPosition = st.m_localPosition; t.m_localRotation = st.m_localRotation; t.m_localScale = st.m_localScale;
            t.m_parent = parent; parent?.m_children.Add(t);
            pairs.Add((st, t));
            foreach (var c in src.m_components.Skip(1))
            {
                if (c.m_destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_gameObject = go;
                go.m_components.Add(nc);
                if (c is Behaviour b) ((Behaviour)nc).m_enabled = b.m_enabled;
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (var child in st.m_children.ToArray())
                if (!child.m_destroyed) CloneObject(child.gameObject, t, map, pairs);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
        {
            for (var type = src.GetType(); type != null && !engineBases.Contains(type) && type != typeof(object); type = type.BaseType)
            {
                bool game = type.Assembly != engine;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (game && !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    if (game && typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!Copyable(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
            }
        }

        static bool Copyable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || t.IsArray) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return true;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return true;
            if (t == typeof(object) || t.IsInterface) return false;
            return t.Assembly == engine || (t.IsSerializable && t.Assembly != typeof(object).Assembly);
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            switch (v)
            {
                // A null field stays null in the copy, unlike Unity, whose serialization fills a
                // null field of a serializable class type with a new instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Delegate d:
                    return Delegate.Combine(d.GetInvocationList().Select(x =>
                        x.Target != null && map.TryGetValue(x.Target, out var nt) ? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x).ToArray());
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return na;
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in list) nl.Add(CopyValue(e, map, depth));
                    return nl;
            }
            var type = v.GetType();
            // A value nested more than 10 levels deep is returned as the same reference rather
            // than copied; Unity also limits serialization depth, but what it does past that limit
            // may differ from this.
            if (type.IsValueType || depth > 10 || !Copyable(type)) return v;
            var copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
            return copy;
        }
    }
}
