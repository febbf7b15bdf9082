// Stand-in for Unity's CharacterController: a capsule collider along the transform's up axis that Move
// carries along. The vertical part of a move stops at the solid colliders below or above the capsule, so it
// stands on floors; the horizontal part is taken whole (no sliding along walls).
namespace UnityEngine
{
    [System.Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public sealed class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public float skinWidth = 0.08f;
        public float stepOffset = 0.3f;
        public float minMoveDistance = 0.001f;
        public bool detectCollisions = true;

        [System.NonSerialized] Vector3 lastVelocity;

        /// <summary>The speed of the last move (its motion over Time.deltaTime).</summary>
        public Vector3 velocity => lastVelocity;

        public CollisionFlags Move(Vector3 motion)
        {
            var flags = CollisionFlags.None;
            if (motion.y != 0f)
            {
                // The sphere at the capsule's end that leads the vertical move is swept (colliders it
                // already touches, its own capsule among them, are skipped); it stops a skin width short.
                Vector3 s = transform.lossyScale, dir = motion.y < 0f ? Vector3.down : Vector3.up;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z)), half = Mathf.Max(height * Mathf.Abs(s.y) * 0.5f - r, 0f);
                if (Physics.SphereCast(transform.TransformPoint(center) + dir * half, r, dir, out RaycastHit hit,
                        Mathf.Abs(motion.y) + skinWidth, Physics.AllLayers, QueryTriggerInteraction.Ignore))
                {
                    motion.y = dir.y * Mathf.Max(hit.distance - skinWidth, 0f);
                    flags = dir.y < 0f ? CollisionFlags.Below : CollisionFlags.Above;
                }
            }
            if (motion.sqrMagnitude >= minMoveDistance * minMoveDistance) transform.position += motion;
            lastVelocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            return flags;
        }

        internal override Shape WorldShape() => CapsuleAlong(center, radius, height, 1);
    }
}
