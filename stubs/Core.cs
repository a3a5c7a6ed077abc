// Stand-in for the Unity engine's core: objects, components, the transform hierarchy, the
// MonoBehaviour lifecycle, coroutines, Invoke, Time, Input, Application, Debug, Screen and scene
// loading. Written from how src/ calls it, not from the engine's code. EngineHost is the host's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;
        private string m_name = "";
        private static int s_nextId = 1;
        private readonly int m_id = s_nextId++;

        public virtual string name { get => m_name; set => m_name = value; }
        public int GetInstanceID() => m_id;
        public override string ToString() => name + " (" + GetType().Name + ")";

        static bool IsNull(Object o) => o is null || o.m_destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : (other == null && IsNull(this));
        public override int GetHashCode() => m_id;

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, true, position, rotation);
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t <= 0f) EngineHost.pendingDestroy.Add(obj);
            else EngineHost.delayedDestroy.Add((Time.time + t, obj));
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) EngineHost.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // The flag goes on the root of the hierarchy, so calling this for a child keeps its
            // whole tree across loads; Unity applies it only to root objects and warns when it is
            // called for a child.
            if (go != null) go.transform.root.gameObject.m_dontDestroy = true;
        }
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (var go in EngineHost.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (var c in go.m_components)
                    if (type.IsInstanceOfType(c)) result.Add(c);
            }
            return result.ToArray();
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum Space { World, Self }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_dontDestroy;
        internal bool m_isAsset;
        /// <summary>
        /// Any string is accepted as a tag here, and CompareTag only compares strings; Unity throws
        /// when a tag that is not defined in the project is assigned.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var t = new Transform();
            Attach(t);
            EngineHost.allObjects.Add(this);
            foreach (var c in components) AddComponent(c);
        }
        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            Attach(transform);
            EngineHost.allObjects.Add(this);
        }
        void Attach(Component c) { c.m_gameObject = this; m_components.Add(c); }

        public Transform transform => (Transform)m_components[0];
        public GameObject gameObject => this;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed || !m_activeSelf) return false;
                var p = transform.parent;
                return p == null ? !m_isAsset : p.gameObject.activeInHierarchy;
            }
        }
        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) EngineHost.Activate(this);
            else if (was && !now) EngineHost.Deactivate(this);
        }
        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) ReplaceTransform(new RectTransform());
                return transform;
            }
            // Required components are never added, because RequireComponent drops its type
            // argument; Unity's AddComponent also adds each component that the class requires.
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb && activeInHierarchy) EngineHost.Wake(mb);
            return c;
        }
        void ReplaceTransform(Transform t)
        {
            var old = transform;
            t.m_gameObject = this;
            t.CopyFrom(old);
            m_components[0] = t;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => m_components.FirstOrDefault(c => !c.m_destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.ChildComponent<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.ChildComponents<T>(includeInactive);
        public T GetComponentInParent<T>() => transform.ParentComponent<T>();

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var c in m_components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_destroyed) continue;
                var m = EngineHost.FindMethod(c.GetType(), methodName);
                if (m == null) continue;
                var ps = m.GetParameters();
                m.Invoke(c, ps.Length == 0 ? null : new[] { value });
                received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.Trim('/').Split('/');
                var root = EngineHost.SceneObjects().FirstOrDefault(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy);
                var t = root == null ? null : root.transform.Find(string.Join("/", parts.Skip(1)));
                return parts.Length == 1 ? root : (t != null && t.gameObject.activeInHierarchy ? t.gameObject : null);
            }
            return EngineHost.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.transform;
        public override string name { get => m_gameObject != null ? m_gameObject.name : base.name; set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; } }
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        public bool CompareTag(string t) => m_gameObject.tag == t;
        public T GetComponent<T>() => m_gameObject == null ? default : m_gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_gameObject?.GetComponent(type);
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_gameObject.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour mb && m_gameObject != null && m_gameObject.activeInHierarchy && mb.m_awoken)
                {
                    if (value) EngineHost.CallEnable(mb); else EngineHost.CallDisable(mb);
                }
            }
        }
        public bool isActiveAndEnabled => m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_onEnabled, m_started;
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();


        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartRoutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = EngineHost.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return EngineHost.StartRoutine(this, routine, methodName);
        }
        public void StopCoroutine(string methodName) { foreach (var c in m_coroutines.ToArray()) if (c.m_methodName == methodName) c.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in m_coroutines.ToArray()) if (c.m_routine == routine) c.Stop(); }
        public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
        public void StopAllCoroutines() { foreach (var c in m_coroutines.ToArray()) c.Stop(); }

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            var m = EngineHost.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called."); return; }
            EngineHost.invokes.Add(new EngineHost.PendingInvoke { owner = this, method = m, at = Time.time + time, rate = repeatRate });
        }
        public void CancelInvoke() => EngineHost.invokes.RemoveAll(i => i.owner == (object)this);
        public void CancelInvoke(string methodName) => EngineHost.invokes.RemoveAll(i => i.owner == (object)this && i.method.Name == methodName);
        public bool IsInvoking(string methodName) => EngineHost.invokes.Any(i => i.owner == (object)this && i.method.Name == methodName);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            return so;
        }
    }

    public class TextAsset : Object
    {
        private readonly string m_text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_text = text; }
        public string text => m_text;
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(m_text);
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        internal void CopyFrom(Transform o)
        {
            m_localPosition = o.m_localPosition; m_localRotation = o.m_localRotation; m_localScale = o.m_localScale;
            m_parent = o.m_parent; m_children.AddRange(o.m_children);
            foreach (var c in m_children) c.m_parent = this;
            if (m_parent != null) m_parent.m_children[m_parent.m_children.IndexOf(o)] = this;
        }

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => m_localRotation = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale
        {
            get
            {
                var s = m_parent == null ? Vector3.one : m_parent.lossyScale;
                return new Vector3(s.x * m_localScale.x, s.y * m_localScale.y, s.z * m_localScale.z);
            }
        }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];
        public int GetSiblingIndex() => m_parent == null ? 0 : m_parent.m_children.IndexOf(this);
        public void SetSiblingIndex(int index) { if (m_parent == null) return; m_parent.m_children.Remove(this); m_parent.m_children.Insert(Math.Min(index, m_parent.m_children.Count), this); }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void DetachChildren() { foreach (var child in m_children.ToArray()) child.SetParent(null); }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent) return;
            bool was = gameObject.activeInHierarchy;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            m_parent?.m_children.Remove(this);
            m_parent = p;
            p?.m_children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool now = gameObject.activeInHierarchy;
            if (!was && now) EngineHost.Activate(gameObject);
            else if (was && !now) EngineHost.Deactivate(gameObject);
        }
        static float Div(float a, float b) => b == 0f ? a : a / b;

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.m_children.FirstOrDefault(c => !c.m_destroyed && c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public IEnumerator GetEnumerator() => m_children.ToList().GetEnumerator();

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) m_localRotation = m_localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) m_localRotation = m_localRotation * q;
            else rotation = q * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        internal bool InAsset => root.gameObject.m_isAsset;
        internal IEnumerable<Transform> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !gameObject.m_activeSelf) yield break;
            yield return this;
            foreach (var c in m_children.ToArray())
                foreach (var d in c.SelfAndDescendants(includeInactive)) yield return d;
        }
        internal T ChildComponent<T>(bool includeInactive) => ChildComponents<T>(includeInactive).FirstOrDefault();
        internal T[] ChildComponents<T>(bool includeInactive)
        {
            // The object called on is always searched (Unity's documented rule); inactive children only with includeInactive.
            if (!includeInactive && !gameObject.activeInHierarchy && !InAsset) return gameObject.m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray();
            return SelfAndDescendants(includeInactive).SelectMany(t => t.gameObject.m_components).Where(c => !c.m_destroyed).OfType<T>().ToArray();
        }
        internal T ParentComponent<T>()
        {
            // Inactive objects on the way up, including this one, are searched as well; Unity's
            // GetComponentInParent without includeInactive skips components on inactive objects.
            for (var t = this; t != null; t = t.m_parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// The anchors start at (0,0) here; in Unity a new RectTransform starts with both anchors
        /// at (0.5,0.5).
        /// </summary>
        public Vector2 anchorMin, anchorMax, pivot = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        /// <summary>
        /// The rect comes from sizeDelta and pivot alone, and anchoredPosition above is simply
        /// localPosition's x and y; in Unity the size also adds the span between the anchors inside
        /// the parent's rect, so stretched anchors give a different size here.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
    }

    // Attributes the scripts carry; the stand-in reads SerializeField and NonSerialized when copying.
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float m_seconds; public WaitForSeconds(float seconds) { m_seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_until;
        public WaitForSecondsRealtime(float time) { m_until = Time.unscaledTime + time; }
        public override bool keepWaiting => Time.unscaledTime < m_until;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_methodName;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal float m_waitUntil;
        internal int m_lastFrame = -1;
        internal bool m_done;
        internal void Stop() { m_done = true; m_owner?.m_coroutines.Remove(this); EngineHost.coroutines.Remove(this); }

        // Runs the routine until it yields something to wait for; returns when it waits or ends.
        internal void Advance()
        {
            m_lastFrame = Time.frameCount;
            while (!m_done)
            {
                var top = m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (m_done) return;
                if (!more)
                {
                    m_stack.Pop();
                    if (m_stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var y = top.Current;
                if (y is WaitForSeconds w) { m_wait = w; m_waitUntil = Time.time + w.m_seconds; return; }
                if (y is CustomYieldInstruction cy) { if (cy.keepWaiting) { m_wait = cy; return; } continue; }
                if (y is IEnumerator nested) { m_stack.Push(nested); continue; }
                m_wait = y;
                return;
            }
        }
        internal bool Ready(bool endOfFrame)
        {
            switch (m_wait)
            {
                case null: return m_lastFrame != Time.frameCount;
                case WaitForSeconds _: return Time.time >= m_waitUntil;
                case WaitForEndOfFrame _: return endOfFrame;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case Coroutine c: return c.m_done;
                default: return m_lastFrame != Time.frameCount;
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        /// <summary>
        /// This equals unscaledTime, so it only moves when the host advances the frame; in Unity it
        /// reads the real clock and can change within a frame.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time - EngineHost.levelLoadTime;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Mouse0 = 323
    }

    public static class Input
    {
        internal static bool s_mouse, s_mousePrev;
        internal static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_keysPrev = new HashSet<KeyCode>();
        /// <summary>
        /// Only button 0 is tracked, so buttons 1 and 2 always read false; Unity also reports the
        /// secondary and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && s_mouse;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_mouse && !s_mousePrev;
        public static bool GetMouseButtonUp(int button) => button == 0 && !s_mouse && s_mousePrev;
        public static bool GetKey(KeyCode key) => s_keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_keys.Contains(key) && !s_keysPrev.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_keys.Contains(key) && s_keysPrev.Contains(key);
    }

    public static class Application
    {
        public static readonly List<string> openedUrls = new List<string>();
        /// <summary>
        /// The path comes from the PERSISTENT_DATA_PATH environment variable, or else a save folder
        /// under the working directory, and the folder is created on each read; Unity returns a
        /// fixed per-platform folder for the application.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = System.IO.Path.Combine(Environment.CurrentDirectory, "save");
                System.IO.Directory.CreateDirectory(p);
                return p;
            }
        }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// The URL is only recorded in openedUrls and logged; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("OpenURL " + url); }
    }

    public static class Debug
    {
        public static readonly List<string> errors = new List<string>();
        public static int breakCount;
        public static bool logToConsole = true;
        public static void Log(object message) { if (logToConsole) Console.WriteLine(message); }
        /// <summary>
        /// The context object is ignored here; in Unity it lets the Console highlight that object.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) { if (logToConsole) Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) => LogWarning(message);
        /// <summary>
        /// Errors are kept in the errors list and always printed, even when logToConsole is false;
        /// Unity's Debug has no such list.
        /// </summary>
        public static void LogError(object message) { errors.Add(message?.ToString()); Console.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
        /// <summary>
        /// These draw calls do nothing here; Unity draws the lines in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
        /// <summary>
        /// This only counts and logs the call; in Unity it pauses the editor.
        /// </summary>
        public static void Break() { breakCount++; Log("Debug.Break"); }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, settable sizes that default to 1080 by 1920; in Unity width and height
        /// are read-only and report the actual window or display.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => EngineHost.pendingLoads.Add((sceneBuildIndex, mode));
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.SocialPlatforms { internal static class SocialPlatformsPlaceholder { } }
namespace UnityEngine.AI { internal static class NavigationPlaceholder { } }
