// Stand-in for the Unity engine's 2D physics (Rigidbody2D, Collider2D, BoxCollider2D, CircleCollider2D,
// PolygonCollider2D, Physics2D queries, RaycastHit2D) and the 3D Physics.Raycast: the plainest
// simulation on axis-aligned bounds (gravity, push-out of overlaps, trigger messages) plus the
// OnMouse* messages sent to colliders under the mouse.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2,
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1,
    }

    // Dynamic bodies fall under gravity (-9.81 * gravityScale on y) and move by their velocity each fixed step.
    public sealed class Rigidbody2D : Component
    {
        private Vector2 pendingForce;

        public Vector2 linearVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float gravityScale { get; set; } = 1f;
        public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;
        public bool simulated { get; set; } = true;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
            {
                linearVelocity += force / Math.Max(mass, 1e-4f);
            }
            else
            {
                pendingForce += force;
            }
        }

        internal override void OnAttached() => Physics2D.bodies.Add(this);
        internal override void OnDetached() => Physics2D.bodies.Remove(this);

        internal bool Live => !destroyed && simulated && gameObject.activeInHierarchy;

        internal void Integrate(float dt)
        {
            if (bodyType == RigidbodyType2D.Static)
            {
                pendingForce = Vector2.zero;
                return;
            }
            Vector2 v = linearVelocity;
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                v += Physics2D.Gravity * gravityScale * dt;
                v += pendingForce / Math.Max(mass, 1e-4f) * dt;
            }
            pendingForce = Vector2.zero;
            linearVelocity = v;
            transform.position += (Vector3)(v * dt);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public float bounciness { get; set; }

        internal Rigidbody2D attachedRigidbody => gameObject.GetComponentInParent<Rigidbody2D>(true);

        internal Vector2 WorldCenter => transform.TransformPoint(offset);
        internal float ScaleX => Math.Abs(transform.lossyScale.x);
        internal float ScaleY => Math.Abs(transform.lossyScale.y);

        public abstract Bounds bounds { get; }

        public virtual bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }

        public virtual Vector2 ClosestPoint(Vector2 position)
        {
            if (OverlapPoint(position))
            {
                return position;
            }
            Bounds b = bounds;
            return new Vector2(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y));
        }

        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy;

        internal override void OnAttached() => Physics2D.colliders.Add(this);
        internal override void OnDetached() => Physics2D.colliders.Remove(this);
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        /// <summary>
        /// The box ignores the transform's rotation here, so its bounds, point tests and contacts
        /// stay axis-aligned, while Unity turns the box with its transform.
        /// </summary>
        public override Bounds bounds => new Bounds(WorldCenter, new Vector3(size.x * ScaleX, size.y * ScaleY, 0f));
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal float WorldRadius => radius * Math.Max(ScaleX, ScaleY);

        public override Bounds bounds => new Bounds(WorldCenter, new Vector3(WorldRadius * 2f, WorldRadius * 2f, 0f));

        public override bool OverlapPoint(Vector2 point) => (point - WorldCenter).sqrMagnitude <= WorldRadius * WorldRadius;

        public override Vector2 ClosestPoint(Vector2 position)
        {
            Vector2 d = position - WorldCenter;
            return d.magnitude <= WorldRadius ? position : WorldCenter + d.normalized * WorldRadius;
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        private Vector2[] pts = { new Vector2(-0.5f, -0.5f), new Vector2(-0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, -0.5f) };

        public Vector2[] points
        {
            get { return (Vector2[])pts.Clone(); }
            set { pts = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
        }

        private Vector2[] WorldPoints() => pts.Select(p => (Vector2)transform.TransformPoint(p + offset)).ToArray();

        public override Bounds bounds
        {
            get
            {
                Vector2[] w = WorldPoints();
                if (w.Length == 0)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Bounds b = new Bounds(w[0], Vector3.zero);
                foreach (Vector2 p in w)
                {
                    b.Encapsulate(p);
                }
                return b;
            }
        }

        public override bool OverlapPoint(Vector2 point)
        {
            Vector2[] w = WorldPoints();
            bool inside = false;
            for (int i = 0, j = w.Length - 1; i < w.Length; j = i++)
            {
                if ((w[i].y > point.y) != (w[j].y > point.y) && point.x < (w[j].x - w[i].x) * (point.y - w[i].y) / (w[j].y - w[i].y) + w[i].x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        /// <summary>
        /// Gravity is a fixed value here, whereas Unity's Physics2D.gravity is a public property
        /// that scripts and project settings can change.
        /// </summary>
        internal static readonly Vector2 Gravity = new Vector2(0f, -9.81f);

        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        private static HashSet<(Collider2D, Collider2D)> triggerPairs = new HashSet<(Collider2D, Collider2D)>();
        private static Collider2D mouseOver;
        private static Collider2D mousePressed;

        private static bool InMask(Collider2D c, int layerMask) => (layerMask & (1 << c.gameObject.layer)) != 0;

        // Trigger colliders answer queries too (Unity's default queriesHitTriggers).
        private static IEnumerable<Collider2D> Query(int layerMask)
        {
            return colliders.ToArray().Where(c => c.Live && InMask(c, layerMask));
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Query(layerMask).Where(c => (c.ClosestPoint(point) - point).sqrMagnitude <= radius * radius).ToArray();
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return OverlapCircleAll(point, radius, layerMask).FirstOrDefault();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D best = default;
            best.distance = float.PositiveInfinity;
            Vector2 dir = direction.normalized;
            foreach (Collider2D c in Query(layerMask))
            {
                if (Cast(c, origin, dir, distance, out RaycastHit2D hit) && hit.distance < best.distance)
                {
                    best = hit;
                }
            }
            if (best.collider == null)
            {
                return default;
            }
            return best;
        }

        private static bool Cast(Collider2D c, Vector2 origin, Vector2 dir, float maxDistance, out RaycastHit2D hit)
        {
            hit = default;
            if (c.OverlapPoint(origin))
            {
                hit = new RaycastHit2D { collider = c, point = origin, normal = -dir, distance = 0f };
                return true;
            }
            if (c is CircleCollider2D circle)
            {
                Vector2 m = origin - circle.WorldCenter;
                float r = circle.WorldRadius;
                float b = Vector2.Dot(m, dir);
                float cc = m.sqrMagnitude - r * r;
                float disc = b * b - cc;
                if (disc < 0f)
                {
                    return false;
                }
                float t = -b - (float)Math.Sqrt(disc);
                if (t < 0f || t > maxDistance)
                {
                    return false;
                }
                Vector2 p = origin + dir * t;
                hit = new RaycastHit2D { collider = c, point = p, normal = (p - circle.WorldCenter).normalized, distance = t };
                return true;
            }
            // Boxes and polygons are cast against their axis-aligned bounds here, so a ray through
            // an empty corner of a polygon's bounds still hits, which Unity's cast against the
            // real shape would miss.
            Bounds bb = c.bounds;
            float tMin = 0f;
            float tMax = maxDistance;
            Vector2 normal = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x : origin.y;
                float d = axis == 0 ? dir.x : dir.y;
                float lo = axis == 0 ? bb.min.x : bb.min.y;
                float hi = axis == 0 ? bb.max.x : bb.max.y;
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - o) / d;
                float t2 = (hi - o) / d;
                float sign = -1f;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                    sign = 1f;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    normal = axis == 0 ? new Vector2(sign, 0f) : new Vector2(0f, sign);
                }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax)
                {
                    return false;
                }
            }
            hit = new RaycastHit2D { collider = c, point = origin + dir * tMin, normal = normal, distance = tMin };
            return true;
        }

        private static bool Overlap(Bounds a, Bounds b, out float dx, out float dy)
        {
            dx = Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x);
            dy = Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y);
            return dx > 0f && dy > 0f;
        }

        private const int PASSOVER_LAYER = 8;

        // One fixed step: move bodies, push dynamic ones out of solid colliders, send trigger messages.
        internal static void Step(float dt)
        {
            Collider2D[] all = colliders.ToArray();
            foreach (Rigidbody2D rb in bodies.ToArray())
            {
                if (!rb.Live)
                {
                    continue;
                }
                rb.Integrate(dt);
                if (rb.bodyType == RigidbodyType2D.Dynamic)
                {
                    Resolve(rb, all);
                }
            }
            UpdateTriggers();
        }

        /// <summary>
        /// Solid contacts are handled only by moving this body out along the axis of least overlap,
        /// unlike Unity: no OnCollisionEnter2D, Stay or Exit messages are sent, circles and
        /// polygons collide as their bounds, and against another body only the one being resolved
        /// moves, by the full overlap, instead of the two sharing it by mass.
        /// </summary>
        private static void Resolve(Rigidbody2D rb, Collider2D[] all)
        {
            foreach (Collider2D own in all)
            {
                if (!own.Live || own.isTrigger || own.attachedRigidbody != rb)
                {
                    continue;
                }
                foreach (Collider2D other in all)
                {
                    if (!other.Live || other.isTrigger || other.attachedRigidbody == rb)
                    {
                        continue;
                    }
                    if (own.gameObject.layer == PASSOVER_LAYER && other.gameObject.layer == PASSOVER_LAYER)
                    {
                        continue; // the project's layer collision settings: the Passover layer does not collide with itself
                    }
                    Rigidbody2D otherBody = other.attachedRigidbody;
                    if (otherBody != null && !otherBody.simulated)
                    {
                        continue;
                    }
                    if (!Overlap(own.bounds, other.bounds, out float dx, out float dy))
                    {
                        continue;
                    }
                    Vector2 v = rb.linearVelocity;
                    float bounce = Math.Max(own.bounciness, other.bounciness);
                    Vector3 delta;
                    if (dx < dy)
                    {
                        float sign = own.bounds.center.x < other.bounds.center.x ? -1f : 1f;
                        delta = new Vector3(dx * sign, 0f, 0f);
                        if (v.x * sign < 0f)
                        {
                            v.x = -v.x * bounce;
                        }
                    }
                    else
                    {
                        float sign = own.bounds.center.y < other.bounds.center.y ? -1f : 1f;
                        delta = new Vector3(0f, dy * sign, 0f);
                        if (v.y * sign < 0f)
                        {
                            v.y = -v.y * bounce;
                        }
                    }
                    rb.transform.position += delta;
                    rb.linearVelocity = v;
                }
            }
        }

        private static void UpdateTriggers()
        {
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            Collider2D[] live = colliders.Where(c => c.Live).ToArray();
            for (int i = 0; i < live.Length; i++)
            {
                for (int j = i + 1; j < live.Length; j++)
                {
                    Collider2D a = live[i];
                    Collider2D b = live[j];
                    if (!a.isTrigger && !b.isTrigger)
                    {
                        continue;
                    }
                    Rigidbody2D ra = a.attachedRigidbody;
                    Rigidbody2D rb = b.attachedRigidbody;
                    if ((ra == null || !ra.simulated) && (rb == null || !rb.simulated))
                    {
                        continue;
                    }
                    if (ra != null && ra == rb)
                    {
                        continue;
                    }
                    if (Overlap(a.bounds, b.bounds, out _, out _))
                    {
                        now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                    }
                }
            }
            HashSet<(Collider2D, Collider2D)> previous = triggerPairs;
            triggerPairs = now;
            foreach (var pair in now)
            {
                Notify(pair, previous.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            }
            foreach (var pair in previous)
            {
                if (!now.Contains(pair) && !pair.Item1.destroyed && !pair.Item2.destroyed)
                {
                    Notify(pair, "OnTriggerExit2D");
                }
            }
        }

        private static void Notify((Collider2D a, Collider2D b) pair, string message)
        {
            SendTo(pair.a.gameObject, message, pair.b);
            SendTo(pair.b.gameObject, message, pair.a);
        }

        private static void SendTo(GameObject go, string message, object arg)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (Component c in go.comps.ToArray())
            {
                // Messages skip disabled scripts here, whereas Unity delivers trigger messages to
                // disabled MonoBehaviours as well.
                if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed && Runtime.HasMessage(mb, message, 1))
                {
                    Runtime.Send(mb, message, arg);
                }
            }
        }

        // OnMouseEnter/Over/Exit/Down/Drag/Up/UpAsButton for the collider under the mouse, through Camera.main.
        internal static void SendMouseEvents()
        {
            Camera cam = Camera.main;
            if (cam == null)
            {
                return;
            }
            Vector2 p = cam.ScreenToWorldPoint(Input.mousePosition);
            // The first live collider in the order colliders were registered that contains the
            // point is taken, whereas Unity picks the collider its camera ray meets first.
            Collider2D hit = colliders.ToArray().FirstOrDefault(c => c.Live && c.gameObject.layer != 2 && c.OverlapPoint(p));
            if (mouseOver != hit)
            {
                if (mouseOver)
                {
                    SendTo(mouseOver.gameObject, "OnMouseExit", null);
                }
                mouseOver = hit;
                if (hit)
                {
                    SendTo(hit.gameObject, "OnMouseEnter", null);
                }
            }
            if (hit)
            {
                SendTo(hit.gameObject, "OnMouseOver", null);
            }
            if (Input.GetMouseButtonDown(0) && hit)
            {
                mousePressed = hit;
                SendTo(hit.gameObject, "OnMouseDown", null);
            }
            if (Input.GetMouseButton(0) && mousePressed)
            {
                SendTo(mousePressed.gameObject, "OnMouseDrag", null);
            }
            if (Input.GetMouseButtonUp(0) && mousePressed)
            {
                Collider2D pressed = mousePressed;
                mousePressed = null;
                SendTo(pressed.gameObject, "OnMouseUp", null);
                if (pressed == hit)
                {
                    SendTo(pressed.gameObject, "OnMouseUpAsButton", null);
                }
            }
        }

        internal static void ResetState()
        {
            bodies.Clear();
            colliders.Clear();
            triggerPairs.Clear();
            mouseOver = null;
            mousePressed = null;
        }
    }

    public struct RaycastHit
    {
        public Vector3 normal { get; set; }
    }

    // No 3D colliders exist here, so 3D rays hit nothing.
    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            return false;
        }
    }
}
