/*
 * Stand-in for Unity's 2-D physics (Physics2D queries over circle and box colliders by layer,
 * Rigidbody2D moved by the physics step, OnTriggerEnter2D) and the 3-D Rigidbody's torque.
 * Colliders are scaled by their transform; rotation is ignored. No gravity, no collision response.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        internal Vector2 Center { get { return transform.position + Vector3.Scale(transform.lossyScale, offset); } }
        internal virtual float Radius { get { return 0f; } }
        internal virtual Vector2 HalfSize { get { return Vector2.zero; } }
        internal bool IsCircle { get { return this is CircleCollider2D; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float Radius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 HalfSize { get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) / 2f; } }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        internal Vector2 m_Force;

        public void AddForce(Vector2 force) { m_Force += force; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider; }
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> s_Overlapping = new HashSet<(Collider2D, Collider2D)>();
        internal static HashSet<(int, int)> s_IgnoredLayers = new HashSet<(int, int)>();
        const int AllLayers = -1;

        // The project's layer collision matrix (set by the host): these layers raise no trigger events.
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { s_IgnoredLayers.Add((layer1, layer2)); s_IgnoredLayers.Add((layer2, layer1)); }
            else { s_IgnoredLayers.Remove((layer1, layer2)); s_IgnoredLayers.Remove((layer2, layer1)); }
        }

        static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            return Engine.s_Components.OfType<Collider2D>().Where(c => !c.m_Destroyed && c.enabled && c.gameObject.IsLive
                && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0).ToList();
        }

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = AllLayers)
        {
            // The angle argument is ignored here, so the box is always axis-aligned; Unity's
            // OverlapBox rotates the box by that angle, in degrees.
            return Colliders(layerMask).FirstOrDefault(c => Overlap(c, point, 0f, size / 2f));
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = AllLayers)
        {
            return OverlapCircleAll(point, radius, layerMask).FirstOrDefault();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = AllLayers)
        {
            return Colliders(layerMask).Where(c => Overlap(c, point, radius, Vector2.zero)).ToArray();
        }

        // The nearest hit; a ray that starts inside a collider hits it at distance 0.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = AllLayers)
        {
            return Cast(origin, 0f, direction, distance, layerMask).FirstOrDefault();
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = AllLayers)
        {
            return Raycast(start, end - start, (end - start).magnitude, layerMask);
        }

        // Every collider the moving circle touches, nearest first.
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = AllLayers)
        {
            return Cast(origin, radius, direction, distance, layerMask).ToArray();
        }

        static IEnumerable<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders(layerMask))
            {
                float t = CastDistance(c, origin, radius, dir);
                if (t >= 0f && t <= distance) hits.Add(new RaycastHit2D { collider = c, distance = t });
            }
            return hits.OrderBy(h => h.distance);
        }

        // A shape given by a radius (a circle) or half a size (a box) against a collider.
        static bool Overlap(Collider2D c, Vector2 center, float radius, Vector2 half)
        {
            Vector2 d = c.Center - center;
            if (c.IsCircle && half == Vector2.zero) return d.sqrMagnitude <= (c.Radius + radius) * (c.Radius + radius);
            if (!c.IsCircle && half != Vector2.zero) return Math.Abs(d.x) <= c.HalfSize.x + half.x && Math.Abs(d.y) <= c.HalfSize.y + half.y;
            Vector2 boxCenter = c.IsCircle ? center : c.Center, boxHalf = c.IsCircle ? half : c.HalfSize;
            Vector2 circle = c.IsCircle ? c.Center : center;
            float r = c.IsCircle ? c.Radius : radius;
            var closest = new Vector2(Mathf.Clamp(circle.x, boxCenter.x - boxHalf.x, boxCenter.x + boxHalf.x), Mathf.Clamp(circle.y, boxCenter.y - boxHalf.y, boxCenter.y + boxHalf.y));
            return (circle - closest).sqrMagnitude <= r * r;
        }

        // How far a circle (radius 0: a point) travels along dir before it touches the collider, or -1.
        static float CastDistance(Collider2D c, Vector2 origin, float radius, Vector2 dir)
        {
            if (c.IsCircle) return RayCircle(origin, dir, c.Center, c.Radius + radius);
            Vector2 h = c.HalfSize;
            float best = Min(RayBox(origin, dir, c.Center, h + new Vector2(radius, 0f)), RayBox(origin, dir, c.Center, h + new Vector2(0f, radius)));
            if (radius > 0f)
            {
                for (int i = 0; i < 4; i++)
                {
                    var corner = c.Center + new Vector2(i % 2 == 0 ? h.x : -h.x, i < 2 ? h.y : -h.y);
                    best = Min(best, RayCircle(origin, dir, corner, radius));
                }
            }
            return best;
        }

        static float Min(float a, float b) { return a < 0f ? b : b < 0f ? a : Math.Min(a, b); }

        static float RayCircle(Vector2 origin, Vector2 dir, Vector2 center, float r)
        {
            Vector2 m = origin - center;
            float c = m.sqrMagnitude - r * r;
            if (c <= 0f) return 0f;
            float b = Vector2.Dot(m, dir), disc = b * b - c;
            if (b > 0f || disc < 0f) return -1f;
            return -b - (float)Math.Sqrt(disc);
        }

        static float RayBox(Vector2 origin, Vector2 dir, Vector2 center, Vector2 half)
        {
            float tMin = 0f, tMax = float.PositiveInfinity;
            float[] o = { origin.x - center.x, origin.y - center.y }, d = { dir.x, dir.y }, h = { half.x, half.y };
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (Math.Abs(o[i]) > h[i]) return -1f;
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) return -1f;
            }
            return tMin;
        }

        // Moves each body by its velocity, then sends OnTriggerEnter2D for pairs that start to
        // overlap, when one of them has a Rigidbody2D and one is a trigger.
        internal static void Step(float dt)
        {
            List<Component> bodies = Engine.s_Components.Where(c => (c is Rigidbody2D || c is Rigidbody) && c.gameObject.IsLive && c.gameObject.activeInHierarchy).ToList();
            foreach (Rigidbody2D rb in bodies.OfType<Rigidbody2D>())
            {
                rb.velocity += rb.m_Force / rb.mass * dt;
                rb.m_Force = Vector2.zero;
                rb.transform.position += (Vector3)(rb.velocity * dt);
            }
            foreach (Rigidbody rb in bodies.OfType<Rigidbody>()) rb.Step(dt);

            List<Collider2D> colliders = Colliders(AllLayers).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || s_IgnoredLayers.Contains((a.gameObject.layer, b.gameObject.layer))) continue;
                    if (!a.attachedRigidbody && !b.attachedRigidbody) continue;
                    if (!Overlap(a, b.Center, b.IsCircle ? b.Radius : 0f, b.IsCircle ? Vector2.zero : b.HalfSize)) continue;
                    now.Add((a, b));
                    if (!s_Overlapping.Contains((a, b))) entered.Add((a, b));
                }
            }
            s_Overlapping = now;
            // Only OnTriggerEnter2D is ever sent here; Unity also sends OnTriggerStay2D and
            // OnTriggerExit2D, which this stub never calls.
            foreach ((Collider2D a, Collider2D b) in entered)
            {
                SendTrigger(a, b);
                SendTrigger(b, a);
            }
        }

        static void SendTrigger(Collider2D self, Collider2D other)
        {
            if (!self || !other || !self.gameObject.activeInHierarchy) return;
            foreach (MonoBehaviour b in self.gameObject.m_Components.OfType<MonoBehaviour>().ToList())
            {
                // A disabled behaviour gets no message here, whereas Unity sends trigger events to
                // disabled MonoBehaviours as well.
                if (b.enabled && b.m_Awoken) Engine.Send(b, "OnTriggerEnter2D", other);
            }
        }
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 angularVelocity;
        public float maxAngularVelocity = 7f;
        Vector3 m_Torque;

        /// <summary>
        /// The mode argument is ignored and no inertia is used, so every call acts as an
        /// acceleration over the next step; Unity applies Impulse and VelocityChange at once and
        /// divides Force and Impulse by the inertia tensor.
        /// </summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) { m_Torque += transform.rotation * torque; }

        // The torque is added times the step, then the spin is clamped to the maximum.
        internal void Step(float dt)
        {
            angularVelocity += m_Torque * dt;
            m_Torque = Vector3.zero;
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
        }
    }
}
