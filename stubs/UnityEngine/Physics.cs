// Stand-in for the Unity engine: plain physics of axis-aligned boxes (rigidbodies moved by their
// velocity and stopped by solid colliders, trigger and collision messages, raycasts), written from
// the game's calls. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    internal struct Box
    {
        public Vector3 min, max;
        public bool Overlaps(Box o, float margin) =>
            min.x < o.max.x + margin && max.x > o.min.x - margin &&
            min.y < o.max.y + margin && max.y > o.min.y - margin &&
            min.z < o.max.z + margin && max.z > o.min.z - margin;
        public Box Union(Box o) => new Box
        {
            min = new Vector3(Math.Min(min.x, o.min.x), Math.Min(min.y, o.min.y), Math.Min(min.z, o.min.z)),
            max = new Vector3(Math.Max(max.x, o.max.x), Math.Max(max.y, o.max.y), Math.Max(max.z, o.max.z))
        };
    }

    public class Collider : Component
    {
        public bool isTrigger;
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        internal int id = ++lastId;
        static int lastId;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>
        /// Any collider other than a BoxCollider takes up only the point at its transform's
        /// position here, unlike Unity's shaped colliders.
        /// </summary>
        internal virtual Box WorldBox() => new Box { min = transform.position, max = transform.position };
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// A rotated box is widened to the axis-aligned box around it, whereas Unity collides the
        /// turned box itself.
        /// </summary>
        internal override Box WorldBox()
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 e = Vector3.Scale(size, transform.lossyScale) * 0.5f;
            Quaternion r = transform.rotation;
            Vector3 ax = r * new Vector3(e.x, 0, 0), ay = r * new Vector3(0, e.y, 0), az = r * new Vector3(0, 0, e.z);
            var half = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Box { min = c - half, max = c + half };
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        internal Vector3 force, torque;

        /// <summary>
        /// Forces take no ForceMode here; all are applied over one step and divided by mass, as
        /// Unity's default Force mode does.
        /// </summary>
        public void AddForce(Vector3 f) => force += f;
        public void AddTorque(Vector3 t) => torque += t;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        /// <summary>
        /// Unity's RaycastHit.transform gives the attached rigidbody's transform when there is one,
        /// but this stub always gives the collider's.
        /// </summary>
        public Transform transform => collider?.transform;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = ~(1 << 2);
        static Dictionary<long, (Collider a, Collider b, bool trigger)> contacts = new Dictionary<long, (Collider, Collider, bool)>();

        internal static void Clear() => contacts.Clear();

        static List<Collider> Active()
        {
            var list = new List<Collider>();
            foreach (Component c in Engine.components)
                if (c is Collider col && !c.destroyed && col.enabled && c.gameObject.activeInHierarchy) list.Add(col);
            return list;
        }

        /// <summary>One fixed step: forces, gravity, moves blocked by solid colliders, then trigger and collision messages.</summary>
        internal static void Step(float dt)
        {
            List<Collider> colliders = Active();
            var attached = new Dictionary<Collider, Rigidbody>();
            var before = new Dictionary<Collider, Box>();
            foreach (Collider c in colliders)
            {
                attached[c] = c.attachedRigidbody;
                before[c] = c.WorldBox();
            }
            foreach (Component comp in Engine.components.ToArray())
            {
                if (!(comp is Rigidbody rb) || rb.destroyed || !rb.gameObject.activeInHierarchy) continue;
                if (rb.isKinematic)
                {
                    rb.force = rb.torque = Vector3.zero;
                    continue;
                }
                Vector3 v = rb.velocity + rb.force / rb.mass * dt;
                if (rb.useGravity) v += gravity * dt;
                rb.angularVelocity += rb.torque / rb.mass * dt;
                rb.force = rb.torque = Vector3.zero;
                var own = colliders.FindAll(c => attached[c] == rb && !c.isTrigger);
                var others = colliders.FindAll(c => attached[c] != rb && !c.isTrigger);
                bool grounded = false;
                Depenetrate(rb, own, others, ref v);
                for (int axis = 0; axis < 3; axis++)
                {
                    float d = v[axis] * dt, allowed = d;
                    foreach (Collider c in own)
                    {
                        Box b = c.WorldBox();
                        foreach (Collider o in others)
                        {
                            Box ob = o.WorldBox();
                            if (b.Overlaps(ob, -1e-4f) || !Side(b, ob, axis)) continue;
                            if (d > 0 && b.max[axis] <= ob.min[axis] + 1e-4f && b.max[axis] + d > ob.min[axis])
                                allowed = Math.Min(allowed, Math.Max(0, ob.min[axis] - b.max[axis]));
                            else if (d < 0 && b.min[axis] >= ob.max[axis] - 1e-4f && b.min[axis] + d < ob.max[axis])
                                allowed = Math.Max(allowed, Math.Min(0, ob.max[axis] - b.min[axis]));
                        }
                    }
                    if (allowed != d)
                    {
                        v[axis] = 0;
                        grounded |= axis == 1 && d < 0;
                    }
                    Vector3 move = Vector3.zero;
                    move[axis] = allowed;
                    rb.transform.position += move;
                }
                // Resting on something, it slows down as if by friction.
                if (grounded) v = new Vector3(v.x * (1 - 4 * dt), v.y, v.z * (1 - 4 * dt));
                rb.velocity = v;
            }
            Messages(colliders, attached, before);
        }

        /// <summary>A body that overlaps a solid collider by less than half a unit is pushed out the shortest way.</summary>
        static void Depenetrate(Rigidbody rb, List<Collider> own, List<Collider> others, ref Vector3 v)
        {
            foreach (Collider c in own)
                foreach (Collider o in others)
                {
                    Box b = c.WorldBox(), ob = o.WorldBox();
                    if (!b.Overlaps(ob, -1e-4f)) continue;
                    int axis = 0;
                    float depth = float.MaxValue, sign = 1;
                    for (int i = 0; i < 3; i++)
                    {
                        float up = ob.max[i] - b.min[i], down = b.max[i] - ob.min[i];
                        if (Math.Min(up, down) < depth)
                        {
                            depth = Math.Min(up, down);
                            axis = i;
                            sign = up < down ? 1 : -1;
                        }
                    }
                    if (depth > 0.5f) continue;
                    Vector3 push = Vector3.zero;
                    push[axis] = depth * sign;
                    rb.transform.position += push;
                    if (v[axis] * sign < 0) v[axis] = 0;
                }
        }

        static bool Side(Box b, Box o, int axis)
        {
            for (int i = 0; i < 3; i++)
                if (i != axis && (b.min[i] >= o.max[i] - 1e-4f || b.max[i] <= o.min[i] + 1e-4f)) return false;
            return true;
        }

        static void Messages(List<Collider> colliders, Dictionary<Collider, Rigidbody> attached, Dictionary<Collider, Box> before)
        {
            var boxes = new Dictionary<Collider, Box>();
            foreach (Collider c in colliders) boxes[c] = c.WorldBox().Union(before[c]);
            var now = new Dictionary<long, (Collider, Collider, bool)>();
            var moving = colliders.FindAll(c => attached[c] != null);
            foreach (Collider a in moving)
                foreach (Collider b in colliders)
                {
                    if (a == b || (attached[b] != null && b.id < a.id) || attached[a] == attached[b]) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && (attached[a].isKinematic && (attached[b] == null || attached[b].isKinematic))) continue;
                    if (!boxes[a].Overlaps(boxes[b], trigger ? 0 : 0.01f)) continue;
                    Collider first = a.id < b.id ? a : b, second = first == a ? b : a;
                    now[((long)first.id << 32) | (uint)second.id] = (first, second, trigger);
                }
            var old = contacts;
            contacts = now;
            foreach (var pair in now)
                Send(pair.Value, old.ContainsKey(pair.Key) ? "Stay" : "Enter");
            foreach (var pair in old)
                if (!now.ContainsKey(pair.Key) && !pair.Value.a.destroyed && !pair.Value.b.destroyed
                    && pair.Value.a.gameObject.activeInHierarchy && pair.Value.b.gameObject.activeInHierarchy)
                    Send(pair.Value, "Exit");
        }

        static void Send((Collider a, Collider b, bool trigger) pair, string phase)
        {
            if (pair.trigger)
            {
                pair.a.gameObject.SendMessage("OnTrigger" + phase, pair.b);
                pair.b.gameObject.SendMessage("OnTrigger" + phase, pair.a);
                return;
            }
            SendCollision(pair.a, pair.b, "OnCollision" + phase);
            SendCollision(pair.b, pair.a, "OnCollision" + phase);
        }

        static void SendCollision(Collider self, Collider other, string message)
        {
            var collision = new Collision { collider = other };
            self.gameObject.SendMessage(message, collision);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) rb.gameObject.SendMessage(message, collision);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);

        /// <summary>The nearest box on the mask that the ray enters within maxDistance; boxes holding the origin are not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            bool hit = false;
            foreach (Collider c in Active())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
                Box b = c.WorldBox();
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                int face = 0;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    if (Math.Abs(dir[i]) < 1e-9f)
                    {
                        miss = origin[i] < b.min[i] || origin[i] > b.max[i];
                        continue;
                    }
                    float t1 = (b.min[i] - origin[i]) / dir[i], t2 = (b.max[i] - origin[i]) / dir[i];
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > enter) { enter = t1; face = i; }
                    exit = Math.Min(exit, t2);
                    miss = enter > exit;
                }
                if (miss || enter < 0 || enter > best) continue;
                best = enter;
                hit = true;
                Vector3 normal = Vector3.zero;
                normal[face] = dir[face] > 0 ? -1 : 1;
                hitInfo = new RaycastHit { point = origin + dir * enter, normal = normal, distance = enter, collider = c };
            }
            return hit;
        }
    }
}
