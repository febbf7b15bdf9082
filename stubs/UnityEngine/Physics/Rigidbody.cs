// Stand-in for Unity's Rigidbody: a non-kinematic body is moved by Physics in the fixed step, by its velocity,
// gravity and drag; AddForce and AddForceAtPosition change its velocity by their ForceMode (an off-centre force
// also turns it about its up axis). Other torques and explosions are not simulated; MovePosition moves the
// transform.
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float drag;
        public float maxAngularVelocity = 7f;
        public CollisionDetectionMode collisionDetectionMode;
        /// <summary>The turn about the body's up axis, in radians a second (the only rotation simulated).</summary>
        [System.NonSerialized] internal float upTurn;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void MovePosition(Vector3 position) => transform.position = position;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            velocity += Change(force, mode);
        }

        /// <summary>The force at its point also turns the body about its up axis, as its torque about the centre
        /// would (the body's mass and inertia are taken as 1, Unity's default mass).</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            velocity += Change(force, mode);
            Vector3 torque = Vector3.Cross(position - transform.position, force);
            upTurn = Mathf.Clamp(upTurn + Vector3.Dot(Change(torque, mode), transform.up), -maxAngularVelocity, maxAngularVelocity);
        }

        Vector3 Change(Vector3 amount, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force:
                case ForceMode.Acceleration: return amount * Time.fixedDeltaTime;
                default: return amount;
            }
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius,
            float upwardsModifier = 0f, ForceMode mode = ForceMode.Force) { }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
    }
}
