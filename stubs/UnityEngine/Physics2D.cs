// Stand-in for Unity's 2D physics: Rigidbody2D motion and BoxCollider2D trigger messages (no collision response).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f, mass = 1f;
        public bool simulated = true;
        public RigidbodyType2D bodyType;
        [NonSerialized] Vector2 force;
        [NonSerialized] Vector2? target;

        public bool isKinematic { get { return bodyType == RigidbodyType2D.Kinematic; } set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }
        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f;
        }
        public void MovePosition(Vector2 p) { target = p; }

        internal void Step(float dt)
        {
            if (bodyType == RigidbodyType2D.Static) return;
            if (bodyType == RigidbodyType2D.Dynamic) velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
            force = Vector2.zero;
            if (target.HasValue) { position = target.Value; target = null; }
            else if (velocity.x != 0 || velocity.y != 0) position += velocity * dt;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.TransformPoint(offset), Vector3.zero); } }
        internal bool Active { get { return enabled && !destroyed && gameObject.Live; } }
        /// <summary>
        /// The overlap is computed at call time from the current bounds, unlike Unity, where
        /// IsTouching reports contacts found in the last physics step.
        /// </summary>
        public bool IsTouching(Collider2D other) { return other != null && Active && other.Active && Physics2D.Overlap(bounds, other.bounds); }
        /// <summary>
        /// For a rotated BoxCollider2D this tests the axis-aligned box around its corners, so
        /// points in the gaps at those corners count as inside, unlike Unity, which tests the
        /// rotated shape itself.
        /// </summary>
        public bool OverlapPoint(Vector2 point) { Bounds b = bounds; return Active && point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        // World-space box around the four transformed corners.
        public override Bounds bounds
        {
            get
            {
                Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, 0), hi = new Vector3(float.MinValue, float.MinValue, 0);
                for (int i = 0; i < 4; i++)
                {
                    Vector3 p = transform.TransformPoint(new Vector3(offset.x + size.x * ((i & 1) - 0.5f), offset.y + size.y * ((i >> 1) - 0.5f), 0));
                    lo = Vector3.Min(lo, p); hi = Vector3.Max(hi, p);
                }
                lo.z = hi.z = transform.position.z;
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static HashSet<Pair> touching = new HashSet<Pair>();

        struct Pair : IEquatable<Pair>
        {
            public Collider2D a, b;
            public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b); }
            public override int GetHashCode() { return a.id * 7919 ^ b.id; }
        }

        internal static bool Overlap(Bounds p, Bounds q)
        {
            return p.min.x <= q.max.x && p.max.x >= q.min.x && p.min.y <= q.max.y && p.max.y >= q.min.y;
        }

        static List<Collider2D> Colliders()
        {
            var r = new List<Collider2D>();
            foreach (GameObject g in Engine.objects) if (g.activeInHierarchy) foreach (Component c in g.comps) if (c is Collider2D col && col.enabled) r.Add(col);
            return r;
        }

        public static Collider2D[] OverlapPointAll(Vector2 point) { return Colliders().Where(c => c.OverlapPoint(point)).ToArray(); }

        // One fixed step: move bodies, then find overlapping trigger pairs and send Enter/Stay/Exit.
        internal static void Step(float dt)
        {
            foreach (GameObject g in Engine.objects.ToArray())
                if (g.activeInHierarchy) foreach (Component c in g.comps.ToArray()) if (c is Rigidbody2D rb && rb.simulated && !rb.destroyed) rb.Step(dt);

            var cols = Colliders().Select(c => new KeyValuePair<Collider2D, Bounds>(c, c.bounds)).OrderBy(p => p.Value.min.x).ToList();
            var now = new HashSet<Pair>();
            for (int i = 0; i < cols.Count; i++)
            {
                Collider2D a = cols[i].Key;
                Rigidbody2D ra = a.attachedRigidbody;
                for (int j = i + 1; j < cols.Count && cols[j].Value.min.x <= cols[i].Value.max.x; j++)
                {
                    Collider2D b = cols[j].Key;
                    // Pairs in which neither collider is a trigger are skipped, so this stub never
                    // sends OnCollisionEnter2D, Stay or Exit, unlike Unity, which sends them for
                    // touching solid colliders.
                    if (!(a.isTrigger || b.isTrigger) || !Overlap(cols[i].Value, cols[j].Value)) continue;
                    Rigidbody2D rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || ra == rb) continue;
                    now.Add(a.id < b.id ? new Pair { a = a, b = b } : new Pair { a = b, b = a });
                }
            }
            foreach (Pair p in touching.Where(p => !now.Contains(p)).ToArray()) Notify(p, "OnTriggerExit2D");
            foreach (Pair p in now) Notify(p, touching.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            touching = now;
        }

        static void Notify(Pair p, string message)
        {
            Tell(p.a, p.b, message);
            Tell(p.b, p.a, message);
        }
        // To the collider's object and to its rigidbody's object, every behaviour there, enabled or not; as in Unity 5, no
        // message is sent about a collider destroyed by now (its transform is gone), nor to one.
        static void Tell(Collider2D self, Collider2D other, string message)
        {
            if (self.destroyed || other.destroyed) return;
            Rigidbody2D rb = self.attachedRigidbody;
            foreach (GameObject g in new[] { self.gameObject, rb != null && rb.gameObject != self.gameObject ? rb.gameObject : null })
                if (g != null && g.activeInHierarchy)
                    foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed && mb.woken) Engine.Send(mb, message, new object[] { other });
        }

        internal static void Reset() { touching.Clear(); }
    }
}
