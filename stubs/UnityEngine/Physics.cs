// Stand-in for the engine's physics, kept plain: Rigidbody integrates velocity, forces (ForceMode), gravity, drag and constraints each
// fixed step; colliders are spheres, capsules and boxes by size; overlapping solid colliders are pushed apart and lose their closing
// speed; OnTriggerEnter/Stay/Exit and OnCollisionEnter/Stay/Exit come from overlaps; Physics.Raycast; FixedJoint holds a body at its
// offset. Enough for pushes and ring-outs, nothing more.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public struct LayerMask
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string> { { 0, "Default" }, { 1, "TransparentFX" }, { 2, "Ignore Raycast" }, { 4, "Water" }, { 5, "UI" } };
        int mask;
        public int value { get { return mask; } set { mask = value; } }
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };
        /// <summary>Names a user layer, as the project's tag manager does (set by the host).</summary>
        public static void Define(int layer, string name) => names[layer] = name;
        public static int NameToLayer(string layerName) => names.Where(kv => kv.Value == layerName).Select(kv => kv.Key).DefaultIfEmpty(-1).First();
        public static string LayerToName(int layer) => names.TryGetValue(layer, out string n) ? n : "";
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | (1 << l));
    }

    public class Rigidbody : Component
    {
        internal Vector3 force, torque;
        internal Vector3? movePosition;
        internal Quaternion? moveRotation;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public bool freezeRotation { get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; } set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; } }
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyInterpolation interpolation;
        public bool detectCollisions = true;
        public float maxAngularVelocity = 7f;
        public Vector3 centerOfMass;
        bool sleeping;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);

        public void AddForce(Vector3 f) => AddForce(f, ForceMode.Force);
        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z), ForceMode.Force);
        public void AddForce(float x, float y, float z, ForceMode mode) => AddForce(new Vector3(x, y, z), mode);
        public void AddForce(Vector3 f, ForceMode mode)
        {
            if (isKinematic) return;
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: force += f; break;
                case ForceMode.Acceleration: force += f * mass; break;
                // Impulse and VelocityChange change velocity at once here, so reading velocity
                // right after the call already shows the change. In Unity every force mode takes
                // effect in the next simulation step.
                case ForceMode.Impulse: velocity += f / Mathf.Max(mass, 1e-6f); break;
                case ForceMode.VelocityChange: velocity += f; break;
            }
        }
        public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(f), mode);
        public void AddTorque(Vector3 t) => AddTorque(t, ForceMode.Force);
        /// <summary>
        /// Unlike AddForce, this does not wake a sleeping body, so Integrate drops the torque;
        /// Unity wakes the body. Torque is also divided by mass, where Unity uses the inertia
        /// tensor.
        /// </summary>
        public void AddTorque(Vector3 t, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: torque += t; break;
                case ForceMode.Acceleration: torque += t * mass; break;
                case ForceMode.Impulse: angularVelocity += t / Mathf.Max(mass, 1e-6f); break;
                case ForceMode.VelocityChange: angularVelocity += t; break;
            }
        }
        /// <summary>
        /// The push is an impulse here, where Unity's default mode is ForceMode.Force, and there is
        /// no upwards modifier. A radius of 0 gives no force at all, while Unity then applies full
        /// force at any distance.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 d = transform.position - explosionPosition;
            if (d.magnitude <= explosionRadius) AddForce(d.normalized * explosionForce * (1 - d.magnitude / Math.Max(explosionRadius, 1e-6f)), ForceMode.Impulse);
        }
        public void MovePosition(Vector3 p) { movePosition = p; }
        public void MoveRotation(Quaternion r) { moveRotation = r; }
        /// <summary>
        /// A sleeping body stays still until WakeUp or AddForce. Setting velocity, contacts and
        /// AddTorque don't wake it here, though in Unity they do.
        /// </summary>
        public void Sleep() { sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }
        public void WakeUp() { sleeping = false; }
        public bool IsSleeping() => sleeping;

        internal void Integrate(float dt)
        {
            if (movePosition.HasValue) { transform.position = movePosition.Value; movePosition = null; }
            if (moveRotation.HasValue) { transform.rotation = moveRotation.Value; moveRotation = null; }
            if (isKinematic || sleeping) { force = torque = Vector3.zero; return; }
            velocity += force / Mathf.Max(mass, 1e-6f) * dt;
            if (useGravity) velocity += Physics.gravity * dt;
            angularVelocity += torque / Mathf.Max(mass, 1e-6f) * dt;
            force = torque = Vector3.zero;
            velocity *= 1f / (1f + drag * dt);
            angularVelocity *= 1f / (1f + angularDrag * dt);
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
            ApplyConstraints();
            transform.position += velocity * dt;
            if (angularVelocity.sqrMagnitude > 1e-12f)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
        }

        internal void ApplyConstraints()
        {
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
            if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) angularVelocity.x = 0;
            if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) angularVelocity.y = 0;
            if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) angularVelocity.z = 0;
        }
    }

    public class Joint : Component
    {
        internal Vector3 offset;
        internal Quaternion relRotation;
        internal Rigidbody joined;
        public Rigidbody connectedBody;
        public bool enableCollision;
        public bool enablePreprocessing = true;
        public float breakForce = float.PositiveInfinity;
    }
    /// <summary>Holds the connected body at the offset it had when it was connected.</summary>
    public class FixedJoint : Joint { }

    public class Collider : Component
    {
        bool on = true;
        public bool enabled { get { return on; } set { on = value; } }
        public bool isTrigger;
        public PhysicMaterial material;
        public PhysicMaterial sharedMaterial;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public Bounds bounds { get { Shape s = GetShape(); return new Bounds(s.center, s.extents * 2); } }
        public Vector3 ClosestPoint(Vector3 p) => GetShape().Closest(p);
        internal virtual Shape GetShape() => Shape.Box(transform, Vector3.zero, Vector3.one);
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Physics.RayCollider(this, ray, maxDistance, out hitInfo);
    }
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Shape GetShape() => Shape.Box(transform, center, size);
    }
    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Shape GetShape() => Shape.Round(transform, center, radius, 0, 1);
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
        internal override Shape GetShape() => Shape.Round(transform, center, radius, height, direction);
    }
    /// <summary>
    /// A MeshCollider has no shape of its own here: it collides and takes rays as a unit box scaled
    /// by its transform, whatever its sharedMesh or convex flag. Unity uses the mesh.
    /// </summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
    }

    /// <summary>A collider in world space: a segment with a radius (sphere, capsule), or an oriented box.</summary>
    internal struct Shape
    {
        public bool box;
        public Vector3 a, b;          // segment ends (round)
        public float radius;
        public Vector3 center, extents; // box, also the bounds of a round shape
        public Quaternion rotation;

        public static Shape Round(Transform t, Vector3 c, float r, float height, int dir)
        {
            Vector3 s = t.lossyScale;
            float sr = r * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            Vector3 axis = dir == 0 ? Vector3.right : dir == 2 ? Vector3.forward : Vector3.up;
            float half = Math.Max(0, height * Math.Abs(s[dir]) / 2 - sr);
            Vector3 wc = t.TransformPoint(c);
            Vector3 wa = t.rotation * axis;
            var sh = new Shape { a = wc - wa * half, b = wc + wa * half, radius = sr, center = wc, rotation = t.rotation };
            sh.extents = new Vector3(sr + Math.Abs(wa.x) * half, sr + Math.Abs(wa.y) * half, sr + Math.Abs(wa.z) * half);
            return sh;
        }
        public static Shape Box(Transform t, Vector3 c, Vector3 size)
            => new Shape { box = true, center = t.TransformPoint(c), extents = Vector3.Scale(size, t.lossyScale) * 0.5f, rotation = t.rotation };

        public Vector3 Local(Vector3 p) => Quaternion.Inverse(rotation) * (p - center);
        public Vector3 World(Vector3 p) => center + rotation * p;
        public Vector3 Abs(Vector3 e) => new Vector3(Math.Abs(e.x), Math.Abs(e.y), Math.Abs(e.z));
        public Vector3 Closest(Vector3 p)
        {
            if (!box) { Vector3 q = Physics.ClosestOnSegment(a, b, p); Vector3 d = p - q; return d.magnitude <= radius ? p : q + d.normalized * radius; }
            Vector3 l = Local(p), e = Abs(extents);
            return World(new Vector3(Mathf.Clamp(l.x, -e.x, e.x), Mathf.Clamp(l.y, -e.y, e.y), Mathf.Clamp(l.z, -e.z, e.z)));
        }
        public bool Contains(Vector3 p)
        {
            if (!box) return (p - Physics.ClosestOnSegment(a, b, p)).magnitude < radius;
            Vector3 l = Local(p), e = Abs(extents);
            return Math.Abs(l.x) < e.x && Math.Abs(l.y) < e.y && Math.Abs(l.z) < e.z;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
        public float separation { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider?.attachedRigidbody;
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
        public int contactCount => contacts.Length;
        public ContactPoint GetContact(int index) => contacts[index];
        public Vector3 impulse { get; internal set; }
    }

    public static class Physics
    {
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers { get; set; } = true;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public const int IgnoreRaycastLayer = 4;

        internal static void Reset() { ignoredLayers.Clear(); touching.Clear(); gravity = new Vector3(0, -9.81f, 0); queriesHitTriggers = true; }

        public static void IgnoreLayerCollision(int layer1, int layer2) => IgnoreLayerCollision(layer1, layer2, true);
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) ignoredLayers.Add(key); else ignoredLayers.Remove(key);
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignoredLayers.Contains((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));

        static List<Collider> ActiveColliders()
            => EngineLoop.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled && !c.destroyed).ToList();

        internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float l = ab.sqrMagnitude;
            if (l < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
        }

        static void ClosestSegments(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            c1 = p1; c2 = ClosestOnSegment(p2, q2, c1);
            for (int i = 0; i < 4; i++) { c1 = ClosestOnSegment(p1, q1, c2); c2 = ClosestOnSegment(p2, q2, c1); }
        }

        /// <summary>Overlap of two shapes: the normal points from a to b; false when apart.</summary>
        static bool Overlap(Shape sa, Shape sb, out Vector3 normal, out float depth, out Vector3 point)
        {
            normal = Vector3.up; depth = 0; point = sa.center;
            if (!sa.box && !sb.box)
            {
                ClosestSegments(sa.a, sa.b, sb.a, sb.b, out Vector3 ca, out Vector3 cb);
                Vector3 d = cb - ca;
                float dist = d.magnitude, r = sa.radius + sb.radius;
                if (dist >= r) return false;
                normal = dist > 1e-6f ? d / dist : Vector3.right;
                depth = r - dist; point = ca + normal * sa.radius;
                return true;
            }
            if (sa.box && sb.box)
            {
                // Rotated boxes are compared by their world axis-aligned bounds, so two tilted
                // boxes can count as overlapping while their real volumes are apart. Unity tests
                // the oriented boxes.
                Vector3 ea = AabbExtents(sa), eb = AabbExtents(sb), d = sb.center - sa.center;
                float ox = ea.x + eb.x - Math.Abs(d.x), oy = ea.y + eb.y - Math.Abs(d.y), oz = ea.z + eb.z - Math.Abs(d.z);
                if (ox <= 0 || oy <= 0 || oz <= 0) return false;
                if (ox <= oy && ox <= oz) { normal = new Vector3(Math.Sign(d.x) == 0 ? 1 : Math.Sign(d.x), 0, 0); depth = ox; }
                else if (oy <= oz) { normal = new Vector3(0, Math.Sign(d.y) == 0 ? 1 : Math.Sign(d.y), 0); depth = oy; }
                else { normal = new Vector3(0, 0, Math.Sign(d.z) == 0 ? 1 : Math.Sign(d.z)); depth = oz; }
                point = (sa.center + sb.center) / 2;
                return true;
            }
            bool flip = sa.box;
            Shape round = flip ? sb : sa, bx = flip ? sa : sb;
            Vector3 onSeg = ClosestOnSegment(round.a, round.b, bx.center);
            Vector3 onBox = bx.Closest(onSeg);
            for (int i = 0; i < 3; i++) { onSeg = ClosestOnSegment(round.a, round.b, onBox); onBox = bx.Closest(onSeg); }
            Vector3 n; float dp;
            if (bx.Contains(onSeg))
            {
                Vector3 l = bx.Local(onSeg), e = bx.Abs(bx.extents);
                float px = e.x - Math.Abs(l.x), py = e.y - Math.Abs(l.y), pz = e.z - Math.Abs(l.z);
                Vector3 ln = px <= py && px <= pz ? new Vector3(Math.Sign(l.x), 0, 0) : py <= pz ? new Vector3(0, Math.Sign(l.y), 0) : new Vector3(0, 0, Math.Sign(l.z));
                n = bx.rotation * ln; dp = Math.Min(px, Math.Min(py, pz)) + round.radius;
            }
            else
            {
                Vector3 d = onSeg - onBox;
                float dist = d.magnitude;
                if (dist >= round.radius) return false;
                n = dist > 1e-6f ? d / dist : Vector3.up; dp = round.radius - dist;
            }
            // n points from the box to the round shape
            normal = flip ? n : -n; depth = dp; point = onBox;
            return true;
        }

        static Vector3 AabbExtents(Shape s)
        {
            Vector3 e = s.Abs(s.extents), x = s.rotation * new Vector3(e.x, 0, 0), y = s.rotation * new Vector3(0, e.y, 0), z = s.rotation * new Vector3(0, 0, e.z);
            return new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x), Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
        }

        static bool Interacts(Collider a, Collider b)
        {
            if (a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody) return false;
            if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) return false;
            return a.attachedRigidbody != null || b.attachedRigidbody != null;
        }

        /// <summary>One fixed step: bodies move, joints hold, solid overlaps are pushed apart, and the trigger and collision
        /// messages are sent.</summary>
        public static void Simulate(float dt)
        {
            var bodies = EngineLoop.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()).ToList();
            foreach (Rigidbody rb in bodies) rb.Integrate(dt);
            foreach (Joint j in EngineLoop.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Joint>()).ToList())
                HoldJoint(j);

            List<Collider> cols = ActiveColliders();
            var now = new Dictionary<(Collider, Collider), bool>();
            var collisions = new List<(Collider, Collider, Vector3, Vector3, Vector3)>();
            for (int i = 0; i < cols.Count; i++)
                for (int k = i + 1; k < cols.Count; k++)
                {
                    Collider a = cols[i], b = cols[k];
                    // Rigidbody.detectCollisions is not consulted by these tests, unlike Unity,
                    // where false stops the body's colliders from touching anything.
                    if (!Interacts(a, b)) continue;
                    if (!Overlap(a.GetShape(), b.GetShape(), out Vector3 n, out float depth, out Vector3 p)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    now[(a, b)] = trigger;
                    if (trigger) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (IsJoinedWithoutCollision(ra, rb)) { now.Remove((a, b)); continue; }
                    Vector3 rel = (rb != null ? rb.velocity : Vector3.zero) - (ra != null ? ra.velocity : Vector3.zero);
                    Resolve(ra, rb, n, depth);
                    // Collision messages go out even when neither body is dynamic, for a kinematic
                    // body against a static or another kinematic collider; Resolve then moves
                    // nothing. Unity sends no collision messages for those pairs.
                    collisions.Add((a, b, n, p, rel));
                }

            var before = touching;
            touching = now;
            foreach (var kv in now)
            {
                bool was = before.ContainsKey(kv.Key);
                if (kv.Value) SendTrigger(kv.Key.Item1, kv.Key.Item2, was ? "OnTriggerStay" : "OnTriggerEnter");
            }
            foreach (var (a, b, n, p, rel) in collisions)
                SendCollision(a, b, n, p, rel, before.ContainsKey((a, b)) ? "OnCollisionStay" : "OnCollisionEnter");
            foreach (var kv in before)
            {
                if (now.ContainsKey(kv.Key)) continue;
                Collider a = kv.Key.Item1, b = kv.Key.Item2;
                if (a.destroyed || b.destroyed) continue;
                if (kv.Value) SendTrigger(a, b, "OnTriggerExit");
                else SendCollision(a, b, Vector3.zero, Vector3.zero, Vector3.zero, "OnCollisionExit");
            }
        }

        static bool IsJoinedWithoutCollision(Rigidbody a, Rigidbody b)
        {
            if (a == null || b == null) return false;
            foreach (Joint j in a.GetComponents<Joint>()) if (j.connectedBody == b && !j.enableCollision) return true;
            foreach (Joint j in b.GetComponents<Joint>()) if (j.connectedBody == a && !j.enableCollision) return true;
            return false;
        }

        static void HoldJoint(Joint j)
        {
            Rigidbody other = j.connectedBody;
            // With no connected body the joint holds nothing here, whereas a Unity FixedJoint then
            // fixes its body in world space. breakForce is not checked, so the joint never breaks.
            if (other == null || other.destroyed) { j.joined = null; return; }
            if (j.joined != other)
            {
                j.joined = other;
                j.offset = Quaternion.Inverse(j.transform.rotation) * (other.transform.position - j.transform.position);
                j.relRotation = Quaternion.Inverse(j.transform.rotation) * other.transform.rotation;
            }
            other.transform.position = j.transform.position + j.transform.rotation * j.offset;
            other.transform.rotation = j.transform.rotation * j.relRotation;
            Rigidbody own = j.GetComponent<Rigidbody>();
            if (own != null) other.velocity = own.velocity;
        }

        static bool Dynamic(Rigidbody r) => r != null && !r.isKinematic;

        /// <summary>
        /// Contacts are fully inelastic and frictionless: PhysicMaterial bounciness and friction
        /// play no part here, unlike Unity.
        /// </summary>
        static void Resolve(Rigidbody ra, Rigidbody rb, Vector3 n, float depth)
        {
            float ia = Dynamic(ra) ? 1f / Mathf.Max(ra.mass, 1e-6f) : 0f, ib = Dynamic(rb) ? 1f / Mathf.Max(rb.mass, 1e-6f) : 0f;
            if (ia + ib <= 0) return;
            Vector3 move = n * (depth / (ia + ib));
            if (ia > 0) ra.transform.position -= move * ia;
            if (ib > 0) rb.transform.position += move * ib;
            Vector3 va = ia > 0 ? ra.velocity : Vector3.zero, vb = ib > 0 ? rb.velocity : Vector3.zero;
            float closing = Vector3.Dot(vb - va, n);
            if (closing >= 0) return;
            Vector3 impulse = n * (-closing / (ia + ib));
            if (ia > 0) { ra.velocity -= impulse * ia; ra.ApplyConstraints(); }
            if (ib > 0) { rb.velocity += impulse * ib; rb.ApplyConstraints(); }
        }

        static IEnumerable<GameObject> Receivers(Collider c)
        {
            yield return c.gameObject;
            Rigidbody r = c.attachedRigidbody;
            if (r != null && r.gameObject != c.gameObject) yield return r.gameObject;
        }

        static void SendTrigger(Collider a, Collider b, string message)
        {
            foreach (GameObject g in Receivers(a).ToList()) Deliver(g, message, b);
            foreach (GameObject g in Receivers(b).ToList()) Deliver(g, message, a);
        }

        static void SendCollision(Collider a, Collider b, Vector3 n, Vector3 p, Vector3 rel, string message)
        {
            // Each collision holds a single contact point and leaves impulse at zero, while Unity
            // reports all contacts and the total impulse.
            var toA = new Collision { collider = b, relativeVelocity = rel, contacts = new[] { new ContactPoint { point = p, normal = -n, thisCollider = a, otherCollider = b } } };
            var toB = new Collision { collider = a, relativeVelocity = -rel, contacts = new[] { new ContactPoint { point = p, normal = n, thisCollider = b, otherCollider = a } } };
            foreach (GameObject g in Receivers(a).ToList()) Deliver(g, message, toA);
            foreach (GameObject g in Receivers(b).ToList()) Deliver(g, message, toB);
        }

        static void Deliver(GameObject g, string message, object arg)
        {
            if (g.destroyed || !g.activeInHierarchy) return;
            foreach (Component c in g.components.ToList())
            {
                // Disabled MonoBehaviours are skipped here; Unity sends trigger and collision
                // messages to disabled ones too.
                if (!(c is MonoBehaviour mb) || mb.destroyed || !mb.enabled) continue;
                if (Messages.Has(mb, message, 1)) Messages.Call(mb, message, arg);
                else if (Messages.Has(mb, message, 0)) Messages.Call(mb, message);
            }
        }

        internal static bool RayCollider(Collider c, Ray ray, float max, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Shape s = c.GetShape();
            if (s.Contains(ray.origin)) return false;
            float t;
            Vector3 normal;
            if (s.box)
            {
                Vector3 o = s.Local(ray.origin), d = Quaternion.Inverse(s.rotation) * ray.direction, e = s.Abs(s.extents);
                float tmin = 0, tmax = max; int axis = -1; float sign = 1;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < -e[i] || o[i] > e[i]) return false; continue; }
                    float t1 = (-e[i] - o[i]) / d[i], t2 = (e[i] - o[i]) / d[i];
                    float sg = -1;
                    if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sg = 1; }
                    if (t1 > tmin) { tmin = t1; axis = i; sign = sg; }
                    tmax = Math.Min(tmax, t2);
                    if (tmin > tmax) return false;
                }
                t = tmin;
                Vector3 ln = Vector3.zero;
                if (axis >= 0) ln[axis] = sign;
                normal = s.rotation * ln;
            }
            else
            {
                // march along the ray: distance to the segment minus the radius
                t = 0;
                for (int i = 0; i < 64 && t <= max; i++)
                {
                    Vector3 p = ray.GetPoint(t);
                    float dist = (p - ClosestOnSegment(s.a, s.b, p)).magnitude - s.radius;
                    if (dist < 1e-4f) break;
                    t += dist;
                }
                Vector3 hp = ray.GetPoint(t);
                if (t > max || (hp - ClosestOnSegment(s.a, s.b, hp)).magnitude - s.radius > 1e-3f) return false;
                normal = (hp - ClosestOnSegment(s.a, s.b, hp)).normalized;
            }
            // A ray that starts on a collider's surface does not hit it, as one that starts inside.
            if (t > max || t < 1e-4f) return false;
            hit = new RaycastHit { point = ray.GetPoint(t), normal = normal, distance = t, collider = c };
            return true;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Ray ray, float maxDistance) => Raycast(ray.origin, ray.direction, out _, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction) => Raycast(origin, direction, out _, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => Raycast(origin, direction, out _, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => Raycast(origin, direction, out _, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => Raycast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) => Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            var ray = new Ray(origin, direction);
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (Collider c in ActiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !triggers)) continue;
                if (RayCollider(c, ray, maxDistance, out RaycastHit h) && (!found || h.distance < hitInfo.distance)) { hitInfo = h; found = true; }
            }
            return found;
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in ActiveColliders())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && RayCollider(c, ray, maxDistance, out RaycastHit h)) hits.Add(h);
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
            => ActiveColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && (c.GetShape().Closest(position) - position).magnitude <= radius).ToArray();
    }
}
