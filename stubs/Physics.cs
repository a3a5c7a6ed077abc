// Stand-in for Unity's physics, written from how src/ calls it: colliders, rigidbodies (state
// only, no simulation), trigger enter and exit events, ray and capsule casts against box and
// sphere colliders, layers and layer masks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    /// <summary>
    /// Rigidbody only holds state in this stub: nothing moves the body by its velocity or applies
    /// gravity, drag or constraints, whereas Unity simulates non-kinematic bodies at each fixed
    /// step.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic, useGravity = true, detectCollisions = true;
        public RigidbodyConstraints constraints;
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag, angularDrag = 0.05f;
        /// <summary>
        /// In this stub, velocity changes at once, whereas Unity applies the force in the next
        /// physics step. Force mode here ignores mass, while Unity divides by it. Force and
        /// Acceleration scale by Time.deltaTime rather than by the fixed timestep.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity += mode == ForceMode.VelocityChange || mode == ForceMode.Impulse ? force / (mode == ForceMode.Impulse ? mass : 1f) : force * Time.deltaTime; }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal bool Live => enabled && !m_destroyed && gameObject != null && gameObject.activeInHierarchy;
        internal virtual float Radius => 0f;
        internal virtual Vector3 WorldCenter => transform.position;
        // Distance along the ray to the first hit, with the surface normal, or -1.
        internal virtual float Ray(Vector3 origin, Vector3 dir, float inflate, out Vector3 normal) { normal = Vector3.up; return -1f; }
        internal virtual bool Contains(Vector3 worldPoint, float inflate) => false;
        internal virtual Vector3 Closest(Vector3 worldPoint) => WorldCenter;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override float Radius
        {
            get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
        }
        internal override Vector3 WorldCenter => transform.TransformPoint(center);
        internal override bool Contains(Vector3 p, float inflate) => (p - WorldCenter).magnitude <= Radius + inflate;
        internal override Vector3 Closest(Vector3 p)
        {
            var d = p - WorldCenter;
            return d.magnitude <= Radius ? p : WorldCenter + d.normalized * Radius;
        }
        internal override float Ray(Vector3 o, Vector3 dir, float inflate, out Vector3 normal)
        {
            float r = Radius + inflate;
            var m = o - WorldCenter;
            float b = Vector3.Dot(m, dir), c = Vector3.Dot(m, m) - r * r;
            normal = Vector3.up;
            if (c > 0f && b > 0f) return -1f;
            float disc = b * b - c;
            if (disc < 0f) return -1f;
            float t = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
            normal = (o + dir * t - WorldCenter).normalized;
            return t;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 WorldCenter => transform.TransformPoint(center);
        internal override float Radius => (Vector3.Scale(size, transform.lossyScale) * 0.5f).magnitude;
        Vector3 Half(float inflate)
        {
            var s = transform.lossyScale;
            return new Vector3(Mathf.Abs(size.x * s.x) / 2 + inflate, Mathf.Abs(size.y * s.y) / 2 + inflate, Mathf.Abs(size.z * s.z) / 2 + inflate);
        }
        Vector3 ToLocal(Vector3 p) => Quaternion.Inverse(transform.rotation) * (p - WorldCenter);
        internal override bool Contains(Vector3 p, float inflate)
        {
            var l = ToLocal(p); var h = Half(inflate);
            return Mathf.Abs(l.x) <= h.x && Mathf.Abs(l.y) <= h.y && Mathf.Abs(l.z) <= h.z;
        }
        internal override Vector3 Closest(Vector3 p)
        {
            var l = ToLocal(p); var h = Half(0f);
            var c = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
            return WorldCenter + transform.rotation * c;
        }
        internal override float Ray(Vector3 o, Vector3 dir, float inflate, out Vector3 normal)
        {
            var lo = ToLocal(o); var ld = Quaternion.Inverse(transform.rotation) * dir; var h = Half(inflate);
            float tmin = 0f, tmax = float.MaxValue; int axis = -1; float sign = 1f;
            normal = Vector3.up;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(ld[i]) < 1e-8f) { if (Mathf.Abs(lo[i]) > h[i]) return -1f; continue; }
                float t1 = (-h[i] - lo[i]) / ld[i], t2 = (h[i] - lo[i]) / ld[i];
                float s = -1f;
                if (t1 > t2) { (t1, t2) = (t2, t1); s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return -1f;
            }
            if (axis >= 0) { var n = Vector3.zero; n[axis] = sign; normal = transform.rotation * n; }
            return tmin;
        }
    }

    /// <summary>
    /// Height and direction are ignored in this stub, so the capsule collides as a sphere of its
    /// radius, unlike Unity's capsule shape.
    /// </summary>
    public class CapsuleCollider : SphereCollider { public float height = 2f; public int direction = 1; }
    /// <summary>
    /// The mesh is ignored in this stub: the collider acts as a box of the inherited size, one unit
    /// per side by default, whereas Unity collides against the assigned mesh.
    /// </summary>
    public class MeshCollider : BoxCollider { public bool convex; }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
    }

    public struct LayerMask
    {
        internal static readonly string[] names = new string[32];
        static LayerMask() { names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI"; }
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        /// <summary>Names a layer, as a project's settings do.</summary>
        public static void SetLayerName(int layer, string name) => names[layer] = name;
        public static int NameToLayer(string name) => Array.IndexOf(names, name);
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public static bool queriesHitTriggers = true;
        static HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();

        static List<Collider> LiveColliders() =>
            EngineHost.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_components).OfType<Collider>().Where(c => c.Live).ToList();

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider && !(a is BoxCollider)) return b.Contains(a.WorldCenter, a.Radius) || (b.Closest(a.WorldCenter) - a.WorldCenter).magnitude <= a.Radius;
            if (b is SphereCollider && !(b is BoxCollider)) return Overlap(b, a);
            // Two boxes: a box's closest point to the other's centre lies inside the other.
            return b.Contains(a.Closest(b.WorldCenter), 0f) || a.Contains(b.Closest(a.WorldCenter), 0f);
        }

        /// <summary>Sends OnTriggerEnter and OnTriggerExit for triggers that a rigidbody's collider starts or stops overlapping.</summary>
        internal static void Step()
        {
            // This stub sends only enter and exit messages. Unity also sends OnTriggerStay at each
            // physics step while a pair keeps overlapping, as well as collision messages, none of
            // which exist here.
            var all = LiveColliders();
            var movers = all.Where(c => c.attachedRigidbody != null).ToList();
            var triggers = all.Where(c => c.isTrigger).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var m in movers)
                foreach (var t in triggers)
                {
                    if (m == t || (m.attachedRigidbody != null && m.attachedRigidbody == t.attachedRigidbody)) continue;
                    var key = m.GetInstanceID() < t.GetInstanceID() ? (m, t) : (t, m);
                    if (now.Contains(key) || !Overlap(m, t)) continue;
                    now.Add(key);
                }
            foreach (var key in now) if (!overlaps.Contains(key)) Send(key, "OnTriggerEnter");
            foreach (var key in overlaps) if (!now.Contains(key) && key.Item1.Live && key.Item2.Live) Send(key, "OnTriggerExit");
            overlaps = now;
        }

        static void Send((Collider a, Collider b) pair, string message)
        {
            Deliver(pair.a, pair.b, message);
            Deliver(pair.b, pair.a, message);
        }
        static void Deliver(Collider self, Collider other, string message)
        {
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (var go in targets)
                foreach (var mb in go.m_components.OfType<MonoBehaviour>().ToArray())
                    if (!mb.m_destroyed && mb.enabled && self.Live) EngineHost.CallMessage(mb, message, other);
        }

        static IEnumerable<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, float inflate, QueryTriggerInteraction q)
        {
            var dir = direction.normalized;
            if (dir == Vector3.zero) yield break;
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (var c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !triggers)) continue;
                float t = c.Ray(origin, dir, inflate, out var n);
                if (t < 0f || t > maxDistance) continue;
                yield return new RaycastHit { point = origin + dir * t, normal = n, distance = t, collider = c };
            }
        }

        /// <summary>
        /// In this stub, a collider that contains the origin is hit at distance zero, whereas
        /// Unity's Raycast does not detect colliders the ray starts inside.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = Cast(origin, direction, maxDistance, layerMask, 0f, q).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Raycast(origin, direction, out _, maxDistance, layerMask, q);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, maxDistance, layerMask, 0f, q).ToArray();
        /// <summary>Approximated: a ray from the capsule's middle, with the colliders grown by its radius.</summary>
        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Cast((point1 + point2) * 0.5f, direction, maxDistance, layerMask, radius + (point1 - point2).magnitude * 0.5f, q).ToArray();
    }
}
