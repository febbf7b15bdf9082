// Stand-in for Unity's Physics, RaycastHit, Collision and ContactPoint: rays, sphere sweeps and overlaps are
// tested for real against the simple shapes of enabled colliders on active objects, nearest hit first. In each
// fixed step the engine runs Simulate: non-kinematic bodies move and stop at solid colliders (OnCollisionEnter),
// and bodies and character controllers that start or stop touching triggers get OnTriggerEnter/OnTriggerExit.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public struct RaycastHit
    {
        internal Collider hitCollider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => hitCollider;
        public Rigidbody rigidbody => hitCollider != null ? hitCollider.attachedRigidbody : null;
        /// <summary>The hit rigidbody's transform, else the collider's, as in Unity.</summary>
        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                if (body != null) return body.transform;
                return hitCollider != null ? hitCollider.transform : null;
            }
        }
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    public class Collision
    {
        internal Collision(Collider other, Vector3 relativeVelocity, params ContactPoint[] contacts)
        {
            collider = other;
            this.relativeVelocity = relativeVelocity;
            this.contacts = contacts;
        }
        public Collider collider { get; }
        public Vector3 relativeVelocity { get; }
        public ContactPoint[] contacts { get; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider?.gameObject;
        public Transform transform => gameObject?.transform;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        /// <summary>Enabled colliders on active objects within the layer mask; UseGlobal hits triggers, as Unity's
        /// default setting does.</summary>
        static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction triggers)
            => Object.FindObjectsOfType<Collider>().Where(c => c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0
                && !(c.isTrigger && triggers == QueryTriggerInteraction.Ignore));

        static bool Test(Collider c, Vector3 origin, Vector3 dir, float radius, float maxDistance, ref RaycastHit hit)
        {
            if (!c.WorldShape().Sweep(origin, dir, radius, out float t, out Vector3 point, out Vector3 normal) || t > maxDistance)
                return false;
            hit = new RaycastHit { hitCollider = c, point = point, normal = normal, distance = t };
            return true;
        }

        static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hitInfo, float maxDistance,
            int layerMask, QueryTriggerInteraction triggers)
        {
            hitInfo = default;
            bool found = false;
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            foreach (Collider c in Candidates(layerMask, triggers))
            {
                RaycastHit hit = default;
                if (Test(c, origin, dir, radius, maxDistance, ref hit) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, 0f, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(start, end - start, 0f, out _, (end - start).magnitude, layerMask, queryTriggerInteraction);

        /// <summary>Sweeps a sphere along the ray; colliders it already touches at the start are not hit, as in Unity.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Candidates(layerMask, queryTriggerInteraction).Where(c => c.WorldShape().Distance(position) <= radius).ToArray();

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var box = new BoxShape(center, orientation, halfExtents);
            return Candidates(layerMask, queryTriggerInteraction).Any(c => c.WorldShape().Overlaps(box));
        }
    
        // ----- the simulation -----

        static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        /// <summary>A body's spheres are swept this much thinner, and are set back out of what they hit by as much: it
        /// comes to rest touching it, and starts the next sweep clear of it.</summary>
        const float Skin = 0.01f;
        /// <summary>Unity's default friction: sliding loses this share of the speed that a contact takes away.</summary>
        const float Friction = 0.6f;
        static HashSet<(Collider, Collider)> triggerPairs = new HashSet<(Collider, Collider)>();
        /// <summary>When each body last touched each collider: a contact is new after a tenth of a second apart.</summary>
        static readonly Dictionary<(Rigidbody, Collider), float> contacts = new Dictionary<(Rigidbody, Collider), float>();

        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        /// <summary>Host hook as well: the project's layer collision matrix, which Unity keeps in its settings.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            ignoredLayers.Add((layer1, layer2));
            ignoredLayers.Add((layer2, layer1));
        }

        static bool Ignored(Collider a, Collider b) => ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer));

        internal static void Reset()
        {
            triggerPairs.Clear();
            contacts.Clear();
            ignoredLayers.Clear();
        }

        /// <summary>One fixed step: moves the bodies, then sends the trigger messages of the contacts that began or
        /// ended (none when a collider is disabled or its object deactivated or destroyed, as in Unity).</summary>
        internal static void Simulate(float dt)
        {
            Collider[] colliders = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
            // The solid colliders with their bodies, looked up once for all the moves of the step.
            var solids = colliders.Where(c => !c.isTrigger).Select(c => (collider: c, body: c.attachedRigidbody)).ToArray();
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
                if (body && !body.isKinematic && body.gameObject.activeInHierarchy) Move(body, solids, dt);

            var now = new HashSet<(Collider, Collider)>();
            var parts = colliders.Where(c => c).Select(c => (collider: c, shape: c.WorldShape(), body: c.attachedRigidbody)).ToArray();
            var bounds = parts.Select(p => p.shape.Bound()).ToArray();
            for (int i = 0; i < parts.Length; i++)
            {
                var (a, shape, body) = parts[i];
                if (!(a is CharacterController) && body == null) continue;
                for (int j = 0; j < parts.Length; j++)
                {
                    Collider b = parts[j].collider;
                    if (i == j || !(a.isTrigger || b.isTrigger) || (body != null && body == parts[j].body) || Ignored(a, b)
                        || (bounds[i].center - bounds[j].center).magnitude > bounds[i].radius + bounds[j].radius
                        || !shape.Overlaps(parts[j].shape))
                        continue;
                    // One entry a pair: the trigger first, and of two triggers the one of lower id.
                    if (!a.isTrigger || (b.isTrigger && b.GetInstanceID() < a.GetInstanceID())) now.Add((b, a));
                    else now.Add((a, b));
                }
            }
            foreach (var pair in now)
                if (!triggerPairs.Contains(pair)) Send(pair.Item1, pair.Item2, "OnTriggerEnter");
            foreach (var pair in triggerPairs)
                if (!now.Contains(pair) && Live(pair.Item1) && Live(pair.Item2)) Send(pair.Item1, pair.Item2, "OnTriggerExit");
            triggerPairs = now;
        }

        static bool Live(Collider c) => c && c.enabled && c.gameObject.activeInHierarchy;

        /// <summary>Both objects get the message with the other's collider, and so does a body's object when the
        /// collider sits on another.</summary>
        static void Send(Collider a, Collider b, string message)
        {
            foreach ((Collider to, Collider other) in new[] { (a, b), (b, a) })
            {
                if (!Live(to) || !Live(other)) continue;
                to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
                Rigidbody body = to.attachedRigidbody;
                if (body != null && body.gameObject != to.gameObject) body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>Gravity and drag change the body's velocity, it turns by its turn about its up axis and moves
        /// by its velocity; the spheres at the ends of its solid colliders are swept along the move, and at the
        /// first solid collider of another body it stops and keeps only its sliding speed, less friction. A contact
        /// that is new gets OnCollisionEnter, on both objects.</summary>
        static void Move(Rigidbody body, (Collider collider, Rigidbody body)[] solids, float dt)
        {
            if (body.useGravity) body.velocity += gravity * dt;
            body.velocity *= Mathf.Clamp01(1f - body.drag * dt);
            if (body.upTurn != 0f)
            {
                body.upTurn *= Mathf.Clamp01(1f - 0.05f * dt);
                body.transform.rotation = Quaternion.AngleAxis(body.upTurn * dt * Mathf.Rad2Deg, body.transform.up) * body.transform.rotation;
            }
            Vector3 move = body.velocity * dt;
            float length = move.magnitude;
            if (length < 1e-7f) return;
            Vector3 dir = move / length;
            Collider[] own = solids.Where(s => s.body == body).Select(s => s.collider).ToArray();
            RaycastHit first = default;
            Collider mine = null;
            float nearest = float.PositiveInfinity;
            foreach (Collider c in own)
            {
                (Vector3 a, Vector3 b, float r) = c.WorldShape().Core();
                foreach (Vector3 start in new[] { a, b })
                    foreach ((Collider other, Rigidbody attached) in solids)
                    {
                        if (attached == body || Ignored(c, other)) continue;
                        RaycastHit hit = default;
                        if (Test(other, start, dir, Mathf.Max(r - Skin, 0.001f), length + Skin, ref hit) && hit.distance < nearest)
                        {
                            nearest = hit.distance;
                            first = hit;
                            mine = c;
                        }
                    }
            }
            if (mine == null)
            {
                body.transform.position += move;
                return;
            }
            // A body at rest stays exactly where it lies, as a sleeping one does in Unity.
            Vector3 step = dir * nearest + first.normal * Skin;
            if (step.sqrMagnitude > 1e-8f) body.transform.position += step;
            Rigidbody otherBody = first.collider.attachedRigidbody;
            Vector3 relative = body.velocity - (otherBody != null ? otherBody.velocity : Vector3.zero);
            float into = Mathf.Min(Vector3.Dot(body.velocity, first.normal), 0f);
            Vector3 slide = body.velocity - first.normal * into;
            body.velocity = slide.magnitude <= -into * Friction ? Vector3.zero : slide - slide.normalized * (-into * Friction);
            bool touched = contacts.TryGetValue((body, first.collider), out float last) && Time.fixedTime - last <= 0.1f;
            contacts[(body, first.collider)] = Time.fixedTime;
            if (touched) return;
            var contact = new ContactPoint(first.point, first.normal);
            body.gameObject.SendMessage("OnCollisionEnter", new Collision(first.collider, relative, contact), SendMessageOptions.DontRequireReceiver);
            if (first.collider)
                first.collider.gameObject.SendMessage("OnCollisionEnter", new Collision(mine, -relative, contact), SendMessageOptions.DontRequireReceiver);
        }
    }
}
