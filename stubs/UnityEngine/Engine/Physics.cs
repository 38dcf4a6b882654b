// Stand-in for UnityEngine.Physics: queries test the colliders' world bounds; bodies move on EngineLoop.FixedStep; trigger and collision messages go out when bounds start or stop overlapping.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        internal const int IgnoreRaycastLayer = 1 << 2;
        internal const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        internal const int AllLayers = -1;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool autoSimulation { get; set; } = true;
        internal static bool queriesHitTriggers { get; set; } = true;

        static Physics()
        {
            StaticState.Track(typeof(Physics));
            EngineLoop.Resetting += () =>
            {
                s_Colliders.Clear();
                s_Bodies.Clear();
                s_IgnoredPairs.Clear();
                System.Array.Clear(s_LayerIgnore, 0, s_LayerIgnore.Length);
                s_Contacts.Clear();
                s_Live.Clear();
                s_Stepping = false;
            };
        }

        // ---- registry ----
        private static readonly List<Collider> s_Colliders = new List<Collider>();
        private static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
        private static readonly HashSet<long> s_IgnoredPairs = new HashSet<long>();
        private static readonly uint[] s_LayerIgnore = new uint[32];
        private static readonly Dictionary<long, Pair> s_Contacts = new Dictionary<long, Pair>();
        private static readonly List<Live> s_Live = new List<Live>();
        private static bool s_Stepping;

        private struct Live
        {
            public Collider Collider;
            public Bounds Bounds;
            public Rigidbody Body;
            public bool Dynamic;
        }

        private sealed class Pair
        {
            public Collider A, B;
            public bool Trigger;
            public bool Seen;
        }

        private static long Id(Object o) => (uint)o.GetInstanceID();

        private static long PairKey(Collider a, Collider b)
        {
            long x = Id(a), y = Id(b);
            return x < y ? (x << 32) | y : (y << 32) | x;
        }

        internal static void Register(Collider c)
        {
            s_Colliders.Add(c);
            Hook();
        }

        internal static void Register(Rigidbody b)
        {
            s_Bodies.Add(b);
            Hook();
        }

        private static void Hook()
        {
            EngineLoop.FixedStep -= OnFixedStep;
            EngineLoop.FixedStep += OnFixedStep;
        }

        private static void OnFixedStep()
        {
            if (autoSimulation) Simulate(Time.fixedDeltaTime);
        }

        private static void Prune()
        {
            s_Colliders.RemoveAll(c => c == null);
            s_Bodies.RemoveAll(b => b == null);
        }

        // ---- simulation ----
        internal static void Simulate(float step)
        {
            if (s_Stepping) return;
            s_Stepping = true;
            try
            {
                Prune();
                Rigidbody[] bodies = s_Bodies.ToArray();
                foreach (Rigidbody body in bodies)
                {
                    if (!body.IsLive) continue;
                    body.Integrate(step);
                    body.m_StepVelocity = body.velocity;
                }
                List<Collider> solid = null;
                foreach (Rigidbody body in bodies)
                {
                    if (!body.IsLive || body.isKinematic || !body.detectCollisions) continue;
                    if (solid == null) solid = SolidColliders();
                    ResolveBody(body, solid);
                }
                UpdateContacts();
            }
            finally
            {
                s_Stepping = false;
            }
        }

        /// <summary>The live colliders with their bounds; false when no collider moves by a body or a controller (nothing to report).</summary>
        private static bool CollectLive()
        {
            s_Live.Clear();
            var bodyOf = new Dictionary<Collider, Rigidbody>();
            foreach (Rigidbody body in s_Bodies)
            {
                if (!body.IsLive) continue;
                foreach (Collider c in body.GetComponentsInChildren<Collider>())
                    if (!bodyOf.ContainsKey(c)) bodyOf[c] = body;
            }
            bool anyDynamic = bodyOf.Count > 0;
            if (!anyDynamic)
                foreach (Collider c in s_Colliders)
                    if (c is CharacterController && c.IsLive) { anyDynamic = true; break; }
            if (!anyDynamic && s_Contacts.Count == 0) return false;
            foreach (Collider c in s_Colliders.ToArray())
            {
                if (!c.IsLive) continue;
                Rigidbody body;
                bodyOf.TryGetValue(c, out body);
                s_Live.Add(new Live
                {
                    Collider = c,
                    Bounds = c.bounds,
                    Body = body,
                    Dynamic = body != null || c is CharacterController
                });
            }
            return true;
        }

        private static bool Ignored(Collider a, Collider b)
        {
            if (s_IgnoredPairs.Contains(PairKey(a, b))) return true;
            return GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer);
        }

        /// <summary>Live, non-trigger colliders that a moving body is pushed out of: those of no body or of a kinematic one.</summary>
        private static List<Collider> SolidColliders()
        {
            var solid = new List<Collider>();
            foreach (Collider c in s_Colliders)
            {
                if (!c.IsLive || c.isTrigger || c is CharacterController { detectCollisions: false }) continue;
                Rigidbody b = c.attachedRigidbody;
                if (b == null || b.isKinematic) solid.Add(c);
            }
            return solid;
        }

        private static void ResolveBody(Rigidbody body, List<Collider> solid)
        {
            Collider[] own = body.GetComponentsInChildren<Collider>();
            foreach (Collider mine in own)
            {
                if (!mine.IsLive || mine.isTrigger) continue;
                foreach (Collider other in solid)
                {
                    if (other == mine || !other.IsLive) continue;
                    if (System.Array.IndexOf(own, other) >= 0) continue;
                    if (Ignored(mine, other)) continue;
                    Vector3 push;
                    // A body is pushed out only of static or kinematic colliders (see
                    // SolidColliders), so two non-kinematic bodies pass through each other here,
                    // unlike Unity, where they collide; the test uses axis-aligned world bounds,
                    // not the collider shapes.
                    if (!Penetration(mine.bounds, other.BoundsAt(mine.bounds.center), out push)) continue;
                    body.transform.position = body.transform.position + push;
                    body.StopAlong(push.normalized);
                }
            }
        }

        /// <summary>Smallest move that takes box a out of box b (false when they don't overlap).</summary>
        internal static bool Penetration(Bounds a, Bounds b, out Vector3 push)
        {
            push = Vector3.zero;
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            if (amax.x <= bmin.x || amin.x >= bmax.x || amax.y <= bmin.y || amin.y >= bmax.y || amax.z <= bmin.z || amin.z >= bmax.z)
                return false;
            float best = float.MaxValue;
            float d;
            // The push is always along one world axis, by the least overlap, and ties go to the
            // earlier test, up first; a box overlapping 0.2 vertically and 0.5 sideways is moved
            // 0.2 vertically, unlike Unity, which separates shapes along their contact normal.
            d = bmax.y - amin.y; if (d < best) { best = d; push = new Vector3(0f, d, 0f); }
            d = amax.y - bmin.y; if (d < best) { best = d; push = new Vector3(0f, -d, 0f); }
            d = bmax.x - amin.x; if (d < best) { best = d; push = new Vector3(d, 0f, 0f); }
            d = amax.x - bmin.x; if (d < best) { best = d; push = new Vector3(-d, 0f, 0f); }
            d = bmax.z - amin.z; if (d < best) { best = d; push = new Vector3(0f, 0f, d); }
            d = amax.z - bmin.z; if (d < best) { best = d; push = new Vector3(0f, 0f, -d); }
            return best > 0f;
        }

        internal static CollisionFlags ResolveOverlaps(CharacterController controller, Vector3 motion)
        {
            CollisionFlags flags = CollisionFlags.None;
            Transform self = controller.transform;
            foreach (Collider other in s_Colliders.ToArray())
            {
                if (other == controller || !other.IsLive || other.isTrigger || other is CharacterController { detectCollisions: false }) continue;
                if (other.transform == self || other.transform.IsChildOf(self)) continue;
                if (Ignored(controller, other)) continue;
                Vector3 push;
                Bounds mine = controller.bounds;
                Bounds theirs = other.BoundsAt(mine.center);
                if (!Penetration(mine, theirs, out push))
                {
                    // Standing on top of a surface (within the skin) still counts as grounded.
                    if (motion.y <= 0f && Mathf.Abs(mine.min.y - theirs.max.y) <= controller.skinWidth
                        && mine.max.x > theirs.min.x && mine.min.x < theirs.max.x && mine.max.z > theirs.min.z && mine.min.z < theirs.max.z)
                        flags |= CollisionFlags.Below;
                    continue;
                }
                self.position = self.position + push;
                if (push.y > 0f) flags |= CollisionFlags.Below;
                else if (push.y < 0f) flags |= CollisionFlags.Above;
                else flags |= CollisionFlags.Sides;
                ControllerColliderHit hit = new ControllerColliderHit { m_Collider = other, m_Normal = push.normalized };
                controller.gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
            }
            return flags;
        }

        private static void UpdateContacts()
        {
            if (!CollectLive()) return;
            foreach (Pair p in s_Contacts.Values) p.Seen = false;
            int n = s_Live.Count;
            var entered = new List<Pair>();
            for (int i = 0; i < n; i++)
            {
                Live a = s_Live[i];
                if (!a.Dynamic) continue;
                for (int j = 0; j < n; j++)
                {
                    if (j == i) continue;
                    Live b = s_Live[j];
                    if (b.Dynamic && j < i) continue; // dynamic pairs once
                    if (a.Body != null && a.Body == b.Body) continue;
                    if (!a.Bounds.Intersects(b.Collider is TerrainCollider ? b.Collider.BoundsAt(a.Bounds.center) : b.Bounds)) continue;
                    if (Ignored(a.Collider, b.Collider)) continue;
                    long key = PairKey(a.Collider, b.Collider);
                    Pair pair;
                    if (s_Contacts.TryGetValue(key, out pair))
                    {
                        pair.Seen = true;
                        continue;
                    }
                    // Any non-trigger pair with a body or controller on one side gets collision
                    // messages here, including kinematic bodies and CharacterControllers against
                    // static colliders, for which Unity sends none.
                    pair = new Pair { A = a.Collider, B = b.Collider, Trigger = a.Collider.isTrigger || b.Collider.isTrigger, Seen = true };
                    s_Contacts[key] = pair;
                    entered.Add(pair);
                }
            }
            var stayed = new List<Pair>();
            var exited = new List<long>();
            foreach (KeyValuePair<long, Pair> kv in s_Contacts)
            {
                if (!kv.Value.Seen) exited.Add(kv.Key);
                else if (!entered.Contains(kv.Value)) stayed.Add(kv.Value);
            }
            foreach (long key in exited)
            {
                Pair p = s_Contacts[key];
                s_Contacts.Remove(key);
                if (p.A == null || p.B == null) continue;
                Send(p, p.Trigger ? "OnTriggerExit" : "OnCollisionExit");
            }
            foreach (Pair p in entered) Send(p, p.Trigger ? "OnTriggerEnter" : "OnCollisionEnter");
            foreach (Pair p in stayed) Send(p, p.Trigger ? "OnTriggerStay" : "OnCollisionStay");
        }

        private static void Send(Pair p, string message)
        {
            SendTo(p.A, p.B, message, p.Trigger);
            SendTo(p.B, p.A, message, p.Trigger);
        }

        private static void SendTo(Collider self, Collider other, string message, bool trigger)
        {
            if (self == null || other == null) return;
            GameObject go = self.gameObject;
            if (go == null) return;
            object arg;
            if (trigger)
            {
                arg = other;
            }
            else
            {
                Rigidbody mine = self.attachedRigidbody, theirs = other.attachedRigidbody;
                Vector3 rel = (theirs != null ? theirs.m_StepVelocity : Vector3.zero) - (mine != null ? mine.m_StepVelocity : Vector3.zero);
                arg = new Collision { m_Collider = other, m_RelativeVelocity = rel };
            }
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != go)
                body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        // ---- ignore lists ----
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null) return;
            // The pair stays ignored until the engine resets, even if a collider is deactivated,
            // unlike Unity, which drops the ignore state when a collider is deactivated.
            long key = PairKey(collider1, collider2);
            if (ignore) s_IgnoredPairs.Add(key); else s_IgnoredPairs.Remove(key);
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { s_LayerIgnore[layer1] |= 1u << layer2; s_LayerIgnore[layer2] |= 1u << layer1; }
            else { s_LayerIgnore[layer1] &= ~(1u << layer2); s_LayerIgnore[layer2] &= ~(1u << layer1); }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) return false;
            return (s_LayerIgnore[layer1] & (1u << layer2)) != 0;
        }

        // ---- query core ----
        private static bool Accepts(Collider c, int layerMask, QueryTriggerInteraction q)
        {
            if (!c.IsLive) return false;
            if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
            if (c.isTrigger)
            {
                if (q == QueryTriggerInteraction.Ignore) return false;
                if (q == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers) return false;
            }
            return true;
        }

        private static List<Collider> Candidates(int layerMask, QueryTriggerInteraction q)
        {
            Prune();
            var list = new List<Collider>();
            foreach (Collider c in s_Colliders)
                if (Accepts(c, layerMask, q)) list.Add(c);
            return list;
        }

        internal static bool RayBox(Ray ray, Bounds b, float maxDistance, Collider collider, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
            float tmin = 0f, tmax = maxDistance;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i], lo = min[i], hi = max[i];
                if (Mathf.Abs(di) < 1e-8f)
                {
                    if (oi < lo || oi > hi) return false;
                    continue;
                }
                float inv = 1f / di;
                float t1 = (lo - oi) * inv, t2 = (hi - oi) * inv;
                float s = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            Vector3 normal;
            if (axis < 0)
            {
                // A ray that starts inside the box gives a hit at distance 0 with a normal facing
                // back along the ray, unlike Unity's raycasts, which do not detect a collider they
                // start inside.
                normal = -d; // the origin is inside the box
            }
            else
            {
                normal = Vector3.zero;
                normal[axis] = sign;
            }
            hit.m_Collider = collider;
            hit.distance = tmin;
            hit.point = o + d * tmin;
            hit.normal = normal;
            return true;
        }

        private static bool CastOne(Collider c, Ray ray, float radius, float maxDistance, out RaycastHit hit)
        {
            if (radius <= 0f) return c.RaycastShape(ray, maxDistance, out hit);
            SphereCollider sphere = c as SphereCollider;
            if (sphere != null)
            {
                Vector3 center = sphere.transform.TransformPoint(sphere.center);
                float r = sphere.WorldRadius + radius;
                Vector3 oc = ray.origin - center;
                float b = Vector3.Dot(oc, ray.direction);
                float cc = Vector3.Dot(oc, oc) - r * r;
                float disc = b * b - cc;
                hit = default(RaycastHit);
                if (disc < 0f) return false;
                float t = -b - Mathf.Sqrt(disc);
                // Starting inside the grown sphere gives a hit at distance 0 here, unlike Unity's
                // SphereCast, which does not detect colliders the sphere starts out overlapping.
                if (t < 0f) t = 0f;
                if (t > maxDistance) return false;
                Vector3 at = ray.origin + ray.direction * t;
                Vector3 n = (at - center).sqrMagnitude > 0f ? (at - center).normalized : -ray.direction;
                hit.m_Collider = c;
                hit.distance = t;
                hit.normal = n;
                hit.point = center + n * sphere.WorldRadius;
                return true;
            }
            Bounds grown = c.BoundsAt(ray.origin);
            // Any collider that is not a sphere is cast against its world bounds grown by the
            // radius on every side (Expand takes the full size increase), a box with square
            // corners, unlike Unity's exact sweep; the point is then the bounds point nearest the
            // sphere's centre at the hit distance.
            grown.Expand(radius * 2f);
            if (!RayBox(ray, grown, maxDistance, c, out hit)) return false;
            Vector3 centerAtHit = ray.origin + ray.direction * hit.distance;
            hit.point = c.ClosestPointOnBounds(centerAtHit);
            return true;
        }

        private static List<RaycastHit> CastAll(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = ray.direction;
            if (dir.sqrMagnitude < 1e-12f) return hits;
            ray = new Ray(ray.origin, dir.normalized);
            foreach (Collider c in Candidates(layerMask, q))
            {
                RaycastHit hit;
                if (CastOne(c, ray, radius, maxDistance, out hit)) hits.Add(hit);
            }
            // Hits are sorted nearest first, so CastFirst returns the closest and the NonAlloc
            // call keeps the nearest when results is too short; Unity gives no order for
            // RaycastAll or NonAlloc results.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        private static bool CastFirst(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q, out RaycastHit hitInfo)
        {
            List<RaycastHit> hits = CastAll(ray, radius, maxDistance, layerMask, q);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        private static int Fill(List<RaycastHit> hits, RaycastHit[] results)
        {
            int n = System.Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        // ---- Raycast ----
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return CastFirst(new Ray(origin, direction), 0f, maxDistance, layerMask, queryTriggerInteraction, out hit);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return CastFirst(new Ray(origin, direction), 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return CastFirst(ray, 0f, maxDistance, layerMask, queryTriggerInteraction, out hit);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return CastFirst(ray, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return CastAll(ray, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 d = end - start;
            return CastFirst(new Ray(start, d), 0f, d.magnitude, layerMask, queryTriggerInteraction, out hitInfo);
        }

        // ---- SphereCast ----
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return CastFirst(new Ray(origin, direction), radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool SphereCast(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return CastFirst(ray, radius, maxDistance, layerMask, queryTriggerInteraction, out hit);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return CastFirst(ray, radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return CastAll(ray, radius, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        }

        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(CastAll(new Ray(origin, direction), radius, maxDistance, layerMask, queryTriggerInteraction), results);
        }

        // ---- overlaps ----
        private static bool SphereTouches(Collider c, Vector3 position, float radius)
        {
            SphereCollider sphere = c as SphereCollider;
            if (sphere != null)
            {
                float r = sphere.WorldRadius + radius;
                return (sphere.transform.TransformPoint(sphere.center) - position).sqrMagnitude <= r * r;
            }
            // Colliders other than spheres are tested by their world bounds here, so a sphere near
            // a corner of a rotated box's bounds counts as touching, unlike Unity, which tests the
            // exact shape.
            return (c.ClosestPointOnBounds(position) - position).sqrMagnitude <= radius * radius;
        }

        private static bool CapsuleTouches(Collider c, Vector3 point0, Vector3 point1, float radius)
        {
            Vector3 center = c.bounds.center;
            Vector3 seg = point1 - point0;
            float len2 = seg.sqrMagnitude;
            // The segment point nearest the collider's centre, then the one nearest its closest
            // bounds point, is tested as a sphere, so a capsule can touch or miss where Unity's
            // exact test would differ.
            float t = len2 > 0f ? Mathf.Clamp01(Vector3.Dot(center - point0, seg) / len2) : 0f;
            Vector3 nearest = point0 + seg * t;
            // Refine once: the segment point nearest to the collider's closest point.
            Vector3 onBox = c.ClosestPointOnBounds(nearest);
            t = len2 > 0f ? Mathf.Clamp01(Vector3.Dot(onBox - point0, seg) / len2) : 0f;
            nearest = point0 + seg * t;
            return SphereTouches(c, nearest, radius);
        }

        private static bool BoxTouches(Collider c, Vector3 center, Vector3 halfExtents, Quaternion orientation)
        {
            // The rotated box is widened to its axis-aligned bounds and tested against the
            // collider's bounds, so it reports more colliders than Unity's exact oriented-box
            // test.
            Bounds box = Collider.TransformBoxAt(center, orientation, halfExtents);
            return box.Intersects(c.bounds);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Candidates(layerMask, queryTriggerInteraction).FindAll(c => SphereTouches(c, position, radius)).ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<Collider> found = Candidates(layerMask, queryTriggerInteraction).FindAll(c => SphereTouches(c, position, radius));
            int n = System.Math.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = found[i];
            return n;
        }

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Candidates(layerMask, queryTriggerInteraction).FindAll(c => CapsuleTouches(c, point0, point1, radius)).ToArray();
        }

        internal static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Candidates(layerMask, queryTriggerInteraction).FindAll(c => BoxTouches(c, center, halfExtents, orientation)).ToArray();
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents)
        {
            return OverlapBox(center, halfExtents, Quaternion.identity);
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Candidates(layerMask, queryTriggerInteraction).Exists(c => SphereTouches(c, position, radius));
        }

        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Candidates(layerMask, queryTriggerInteraction).Exists(c => CapsuleTouches(c, start, end, radius));
        }
    }
}
