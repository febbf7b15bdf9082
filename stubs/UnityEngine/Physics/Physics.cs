// Stand-in for Unity's Physics queries, RaycastHit, Collision and ContactPoint: rays, sphere sweeps and
// overlaps are tested for real against the simple shapes of enabled colliders on active objects, nearest
// hit first. Bodies are not simulated: a host or test sends OnCollisionEnter and the like with SendMessage.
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
        /// <summary>Host hook: Unity makes contacts itself.</summary>
        public ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    public class Collision
    {
        /// <summary>Host hook: Unity makes collisions itself; a host or test builds one to send with
        /// SendMessage("OnCollisionEnter", collision).</summary>
        public Collision(Collider other, Vector3 relativeVelocity, params ContactPoint[] contacts)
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
    }
}
