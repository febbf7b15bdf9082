// Stand-in for Unity's CharacterController: a capsule collider along the transform's up axis that Move
// carries along (no collision response: the move is taken whole).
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
            if (motion.sqrMagnitude >= minMoveDistance * minMoveDistance) transform.position += motion;
            lastVelocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            return motion.y <= 0f ? CollisionFlags.Below : CollisionFlags.None;
        }

        internal override Shape WorldShape() => CapsuleAlong(center, radius, height, 1);
    }
}
