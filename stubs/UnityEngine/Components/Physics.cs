// Stand-in for UnityEngine physics: colliders as world boxes, Physics.Raycast against them (layer masks honoured, nearest hit), Rigidbody state, OnTriggerEnter/Exit/Stay each fixed step when a Rigidbody's collider starts/stops overlapping a trigger.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point;
        internal float m_Distance;

        public Collider collider { get { return m_Collider; } }
        /// <summary>
        /// Unity gives the transform of the attached Rigidbody when there is one, but this stub
        /// always gives the collider's own transform.
        /// </summary>
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
    }

    public enum QueryTriggerInteraction { UseGlobal = 0, Collide = 2 }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool queriesHitTriggers { get; set; } = true;

        internal static IEnumerable<Collider> ActiveColliders()
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c && c.enabled && c.gameObject.activeInHierarchy)
                    yield return c;
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (RaycastHit h in RaycastAll(origin, direction, maxDistance, layerMask, query))
            {
                if (!found || h.distance < hitInfo.distance)
                {
                    hitInfo = h;
                    found = true;
                }
            }
            return found;
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            bool triggers = query == QueryTriggerInteraction.Collide || (query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            Ray ray = new Ray(origin, direction);
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in ActiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !triggers))
                    continue;
                RaycastHit h;
                if (c.Raycast(ray, out h, maxDistance))
                    hits.Add(h);
            }
            return hits.ToArray();
        }

        // Trigger bookkeeping: pairs (body collider, trigger collider) overlapping at the last fixed step.
        private static readonly Dictionary<KeyValuePair<Collider, Collider>, bool> s_Overlaps = new Dictionary<KeyValuePair<Collider, Collider>, bool>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            Host.FixedStep += TriggerStep;
        }

        internal static void TriggerStep()
        {
            List<Collider> all = new List<Collider>(ActiveColliders());
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
            foreach (Collider body in all)
            {
                // Only a collider with a Rigidbody is tested against triggers here. So a trigger
                // that carries the Rigidbody never reports touching a collider without one, which
                // Unity does report.
                if (body.attachedRigidbody == null)
                    continue;
                Bounds bb = body.bounds;
                foreach (Collider trigger in all)
                {
                    if (!trigger.isTrigger || trigger == body)
                        continue;
                    if (trigger.attachedRigidbody != null && trigger.attachedRigidbody == body.attachedRigidbody)
                        continue;
                    KeyValuePair<Collider, Collider> key = new KeyValuePair<Collider, Collider>(body, trigger);
                    KeyValuePair<Collider, Collider> mirror = new KeyValuePair<Collider, Collider>(trigger, body);
                    // Overlap is judged on the world-aligned bounds of both colliders, not on
                    // their real shapes as in Unity.
                    if (now.Contains(mirror) || !bb.Intersects(trigger.bounds))
                        continue;
                    now.Add(key);
                }
            }
            List<KeyValuePair<Collider, Collider>> entered = new List<KeyValuePair<Collider, Collider>>();
            List<KeyValuePair<Collider, Collider>> exited = new List<KeyValuePair<Collider, Collider>>();
            foreach (KeyValuePair<Collider, Collider> key in now)
            {
                if (!s_Overlaps.ContainsKey(key))
                    entered.Add(key);
            }
            foreach (KeyValuePair<Collider, Collider> key in s_Overlaps.Keys)
            {
                if (!now.Contains(key))
                    exited.Add(key);
            }
            s_Overlaps.Clear();
            foreach (KeyValuePair<Collider, Collider> key in now)
                s_Overlaps[key] = true;
            // Like Unity, a collider that was disabled, deactivated or destroyed gets no OnTriggerExit.
            foreach (KeyValuePair<Collider, Collider> key in exited)
            {
                if (IsLive(key.Key) && IsLive(key.Value))
                    Send("OnTriggerExit", key.Key, key.Value);
            }
            foreach (KeyValuePair<Collider, Collider> key in entered)
                Send("OnTriggerEnter", key.Key, key.Value);
            foreach (KeyValuePair<Collider, Collider> key in now)
            {
                if (!entered.Contains(key))
                    Send("OnTriggerStay", key.Key, key.Value);
            }
        }

        private static bool IsLive(Collider c)
        {
            return c && c.enabled && c.gameObject.activeInHierarchy;
        }

        private static void Send(string message, Collider a, Collider b)
        {
            if (IsLive(a) && IsLive(b))
                Engine.SendMessageToAll(a.gameObject, message, b);
            if (IsLive(a) && IsLive(b))
                Engine.SendMessageToAll(b.gameObject, message, a);
        }
    }

    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // Local box (centre and size in the object's space) that this collider occupies; world bounds are its transformed box.
        internal virtual Bounds LocalBox()
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }

        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBox();
                Vector3 e = local.extents;
                Bounds world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = local.center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
                    world.Encapsulate(transform.TransformPoint(corner));
                }
                return world;
            }
        }

        // Slab test against the world box.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            // Unity hits the collider's real shape, but this stub hits its world-aligned bounds.
            // So a rotated box is also hit in the empty corners of those bounds.
            Bounds b = bounds;
            Vector3 mn = b.min, mx = b.max, o = ray.origin, d = ray.direction;
            float tNear = 0f, tFar = maxDistance;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < mn[i] || o[i] > mx[i])
                        return false;
                    continue;
                }
                float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    float tmp = t1; t1 = t2; t2 = tmp;
                }
                if (t1 > tNear)
                {
                    tNear = t1;
                    axis = i;
                }
                tFar = Mathf.Min(tFar, t2);
                if (tNear > tFar)
                    return false;
            }
            // a ray that starts inside the box does not hit it (as in Unity)
            if (axis < 0)
                return false;
            hitInfo = new RaycastHit { m_Collider = this, m_Distance = tNear, m_Point = ray.GetPoint(tNear) };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
        internal override Bounds LocalBox() { return new Bounds(m_Center, m_Size); }
    }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionZ = 8,
        FreezeRotationZ = 64, FreezeRotation = 112
    }

    // Body state only: no forces or gravity are simulated.
    public class Rigidbody : Component
    {
        [SerializeField] private bool m_IsKinematic;
        [SerializeField] private bool m_UseGravity = true;
        [SerializeField] private RigidbodyConstraints m_Constraints;

        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public RigidbodyConstraints constraints { get { return m_Constraints; } set { m_Constraints = value; } }
        public bool freezeRotation
        {
            get { return (m_Constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
            set { m_Constraints = value ? m_Constraints | RigidbodyConstraints.FreezeRotation : m_Constraints & ~RigidbodyConstraints.FreezeRotation; }
        }
        public Vector3 velocity { get; set; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
    }
}
