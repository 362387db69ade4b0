// Stand-in for the Unity engine's 2D physics world (Physics2D, ContactFilter2D, RaycastHit2D,
// Collision2D): overlap and ray queries by geometry and layer mask, and a fixed step that moves the
// bodies, pushes overlapping solid bodies apart and sends the trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics2D
    {
        internal static readonly List<Collider2D> s_Colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> s_Bodies = new List<Rigidbody2D>();
        /// <summary>
        /// Fixed at the engine's default and with no public setter, unlike the engine's
        /// Physics2D.gravity, which scripts can change.
        /// </summary>
        internal static readonly Vector2 s_Gravity = new Vector2(0f, -9.81f);
        static Dictionary<(int, int), Contact> s_Contacts = new Dictionary<(int, int), Contact>();
        const int DefaultRaycastLayers = ~(1 << 2);
        const float ContactOffset = 0.01f;
        const float MaxTravelPerSubstep = 0.1f;
        const int MaxSubsteps = 10;

        // The project's layer collision matrix (its Physics 2D settings, not in the scripts), read from
        // how the battle code uses the layers: a unit is not touched by its own side's bodies or shots
        // (melee and projectile hits check no team) nor by the other side's heals; shots pass through
        // shots (they only hit units); "IgnoreCollision" touches nothing; every other pair of layers
        // collides.
        static readonly bool[,] s_NoContact = BuildMatrix(
            ("Player", "Player"), ("Enemy", "Enemy"), ("ArrowPlayer", "Player"), ("ArrowEnemy", "Enemy"),
            ("HealPlayer", "Enemy"), ("HealEnemy", "Player"),
            ("ArrowPlayer", "ArrowPlayer"), ("ArrowEnemy", "ArrowEnemy"), ("ArrowPlayer", "ArrowEnemy"));

        static bool[,] BuildMatrix(params (string, string)[] pairs)
        {
            var m = new bool[32, 32];
            int ignore = LayerMask.NameToLayer("IgnoreCollision");
            for (int i = 0; i < 32; i++) { m[i, ignore] = true; m[ignore, i] = true; }
            foreach (var (a, b) in pairs)
            {
                int x = LayerMask.NameToLayer(a), y = LayerMask.NameToLayer(b);
                m[x, y] = true; m[y, x] = true;
            }
            return m;
        }

        internal static bool LayersCollide(int a, int b) => !s_NoContact[a & 31, b & 31];

#pragma warning disable CA2255 // the stand-in's own hook into the player loop
        [ModuleInitializer]
        internal static void Install()
        {
            Engine.OnFixedStep(Step);
            Engine.OnReset(() => { s_Colliders.Clear(); s_Bodies.Clear(); s_Contacts.Clear(); });
        }
#pragma warning restore CA2255

        // ---- queries ----
        /// <summary>Live colliders on the layers of the mask whose shape passes the test; triggers when asked.</summary>
        static List<Collider2D> Query(Func<Shape2D, bool> test, int layerMask, bool triggers)
        {
            var found = new List<Collider2D>();
            foreach (var c in s_Colliders.ToArray())
            {
                if (!c.InWorld || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !triggers)) continue;
                if (test(c.UpdateShape())) found.Add(c);
            }
            return found;
        }

        static Func<Shape2D, bool> Touches(Shape2D area) => s => area.BoundsOverlap(s, 0f) && area.Gap(s) <= 0f;
        static Shape2D Circle(Vector2 p, float r) => new Shape2D(new[] { p }, r);

        static Shape2D Box(Vector2 center, Vector2 size, float angle)
        {
            Quaternion q = Quaternion.Euler(0f, 0f, angle);
            Vector2 h = size * 0.5f;
            Vector2 C(float x, float y) => center + (Vector2)(q * new Vector3(x, y, 0f));
            return new Shape2D(new[] { C(-h.x, -h.y), C(h.x, -h.y), C(h.x, h.y), C(-h.x, h.y) }, 0f);
        }

        static int Fill(List<Collider2D> found, Collider2D[] results)
        {
            int n = Math.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = found[i];
            return n;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
            => Query(Touches(Circle(point, radius)), layerMask, true).FirstOrDefault();
        public static int OverlapCircle(Vector2 point, float radius, ContactFilter2D contactFilter, Collider2D[] results)
            => Fill(Query(Touches(Circle(point, radius)), contactFilter.Mask, false), results);
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
            => Query(Touches(Circle(point, radius)), layerMask, true).ToArray();
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask)
            => Query(Touches(Box(point, size, angle)), layerMask, true).ToArray();
        public static int OverlapArea(Vector2 pointA, Vector2 pointB, ContactFilter2D contactFilter, Collider2D[] results)
            => Fill(Query(Touches(Box((pointA + pointB) * 0.5f, Vector2.Max(pointA, pointB) - Vector2.Min(pointA, pointB), 0f)), contactFilter.Mask, false), results);

        /// <summary>The first collider along the ray; a zero direction finds the collider under the origin.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            Vector2 dir = direction.normalized;
            Collider2D best = null;
            float bestDistance = float.MaxValue;
            foreach (var c in Query(_ => true, DefaultRaycastLayers, true))
            {
                float d = c.m_Shape.Raycast(origin, dir);
                if (d >= 0f && d < bestDistance) { best = c; bestDistance = d; }
            }
            // Only the collider is filled in, and it is null on a miss; the engine's hit also
            // reports point, normal, distance and fraction.
            return new RaycastHit2D(best);
        }

        // ---- the fixed step ----
        struct Contact
        {
            public Collider2D a, b;
            public Rigidbody2D bodyA, bodyB;
            public bool trigger;
        }

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            s_Colliders.RemoveAll(c => Object.IsNull(c));
            s_Bodies.RemoveAll(b => Object.IsNull(b));

            var bodies = s_Bodies.Where(b => b.gameObject.activeInHierarchy && b.simulated).ToList();
            float travel = 0f;
            foreach (var b in bodies)
            {
                b.Accelerate(dt);
                travel = Math.Max(travel, b.Displacement(dt, 1).magnitude);
            }
            int substeps = Math.Min(MaxSubsteps, Math.Max(1, (int)Math.Ceiling(travel / MaxTravelPerSubstep)));

            var live = new List<Collider2D>();
            foreach (var c in s_Colliders)
            {
                if (!c.isActiveAndEnabled) continue;
                c.m_Body = c.Body;
                if (c.m_Body == null || c.m_Body.simulated) live.Add(c);
            }

            var touching = new Dictionary<(int, int), Contact>();
            for (int s = 0; s < substeps; s++)
            {
                foreach (var b in bodies) b.Translate(b.Displacement(dt / substeps, substeps - s));
                FindContacts(live, touching);
            }
            foreach (var b in bodies) b.EndStep();
            Dispatch(touching);
        }

        static void FindContacts(List<Collider2D> live, Dictionary<(int, int), Contact> touching)
        {
            foreach (var c in live) c.UpdateShape();
            live.Sort((x, y) => x.m_Shape.min.x.CompareTo(y.m_Shape.min.x));
            for (int i = 0; i < live.Count; i++)
            {
                var a = live[i];
                for (int j = i + 1; j < live.Count && live[j].m_Shape.min.x <= a.m_Shape.max.x + ContactOffset; j++)
                {
                    var b = live[j];
                    Rigidbody2D ra = a.m_Body, rb = b.m_Body;
                    if (ra == rb || !a.m_Shape.BoundsOverlap(b.m_Shape, ContactOffset)) continue;
                    if (!LayersCollide(a.gameObject.layer, b.gameObject.layer)) continue;
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a.GetInstanceID(), b.GetInstanceID()) : (b.GetInstanceID(), a.GetInstanceID());
                    var contact = new Contact { a = a, b = b, bodyA = ra, bodyB = rb, trigger = a.isTrigger || b.isTrigger };
                    if (contact.trigger)
                    {
                        if (a.m_Shape.Gap(b.m_Shape) <= 0f) touching[key] = contact;
                        continue;
                    }
                    if (!(ra != null && ra.IsDynamic) && !(rb != null && rb.IsDynamic)) continue;
                    a.m_Shape.Penetration(b.m_Shape, out Vector2 normal, out float depth);
                    if (depth < -ContactOffset) continue;
                    touching[key] = contact;
                    if (depth > 0f) Separate(ra, rb, normal, depth);
                }
            }
        }

        /// <summary>Pushes two overlapping bodies apart along the normal (a to b) by their inverse masses and stops them closing in.</summary>
        static void Separate(Rigidbody2D a, Rigidbody2D b, Vector2 normal, float depth)
        {
            // Unlike the engine's solver, there is no friction, bounce or rotation here: the
            // closing speed along the normal is removed and split by inverse mass. For example,
            // with inverse masses 1 and 1 (w = 2) and a closing speed of -2, j = 1, so a loses 1
            // along the normal and b gains 1, and their relative speed along the normal becomes 0.
            float wa = a != null ? a.InverseMass : 0f, wb = b != null ? b.InverseMass : 0f, w = wa + wb;
            if (w <= 0f) return;
            a?.Translate(-normal * (depth * wa / w));
            b?.Translate(normal * (depth * wb / w));
            Vector2 va = a != null ? a.linearVelocity : Vector2.zero, vb = b != null ? b.linearVelocity : Vector2.zero;
            float closing = Vector2.Dot(vb - va, normal);
            if (closing >= 0f) return;
            float j = -closing / w;
            a?.ChangeVelocity(-normal * (j * wa));
            b?.ChangeVelocity(normal * (j * wb));
        }

        static void Dispatch(Dictionary<(int, int), Contact> touching)
        {
            var previous = s_Contacts;
            s_Contacts = touching;
            var events = new List<(Contact c, string phase)>();
            foreach (var kv in touching) events.Add((kv.Value, previous.ContainsKey(kv.Key) ? "Stay" : "Enter"));
            foreach (var kv in previous) if (!touching.ContainsKey(kv.Key)) events.Add((kv.Value, "Exit"));
            foreach (var (c, phase) in events.OrderBy(e => e.phase == "Enter" ? 0 : e.phase == "Stay" ? 1 : 2))
            {
                string message = (c.trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
                Notify(c.a, c.bodyA, c.b, message, c.trigger);
                Notify(c.b, c.bodyB, c.a, message, c.trigger);
            }
        }

        /// <summary>Sends the message to the active, enabled behaviours of the collider's object and of its body's object.</summary>
        static void Notify(Collider2D self, Rigidbody2D body, Collider2D other, string message, bool trigger)
        {
            var go = self.gameObject;
            var bodyGo = body?.gameObject;
            object arg = trigger ? (object)other : new Collision2D(other);
            foreach (var target in bodyGo != null && bodyGo != go ? new[] { go, bodyGo } : new[] { go })
            {
                if (target == null) continue;
                // Only active and enabled behaviours get the message; the engine also sends
                // trigger and collision messages to disabled MonoBehaviours, so that they can
                // enable themselves in response.
                foreach (var mb in target.m_Components.OfType<MonoBehaviour>().ToArray())
                    if (mb.isActiveAndEnabled) Messages.Send(mb, message, arg);
            }
        }
    }

    /// <summary>A filter made with new ContactFilter2D() leaves trigger colliders out; SetLayerMask limits it to layers.</summary>
    public struct ContactFilter2D
    {
        bool m_UseLayerMask;
        LayerMask m_LayerMask;

        public void SetLayerMask(LayerMask layerMask) { m_LayerMask = layerMask; m_UseLayerMask = true; }
        internal int Mask => m_UseLayerMask ? m_LayerMask.value : ~0;
    }

    public struct RaycastHit2D
    {
        readonly Collider2D m_Collider;
        internal RaycastHit2D(Collider2D collider) { m_Collider = collider; }
        public Collider2D collider => m_Collider;
    }

    public class Collision2D
    {
        /// <summary>
        /// Holds only the other collider; the engine's Collision2D also carries the contact points,
        /// relative velocity and the other objects involved.
        /// </summary>
        internal Collision2D(Collider2D other) { collider = other; }
        /// <summary>The other object's collider.</summary>
        public Collider2D collider { get; }
    }
}
