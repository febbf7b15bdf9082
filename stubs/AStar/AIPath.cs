// Stand-in for A* Pathfinding Project's AIPath, Seeker and RVOController: the agent walks straight to its destination.
using UnityEngine;

namespace Pathfinding
{
    // Moves its transform in a straight line to destination at maxSpeed each Update (through a
    // CharacterController on the same object if there is one, as AIPath does). Paths are found at once,
    // so pathPending is always false.
    public class AIPath : MonoBehaviour
    {
        public float maxSpeed = 1f;
        public bool canMove = true;
        public bool isStopped;
        public bool enableRotation = true;
        // Degrees per second.
        public float rotationSpeed = 360f;
        public float endReachedDistance = 0.2f;

        // Where the agent goes; infinite (none) until set.
        public Vector3 destination { get; set; } = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);

        public Vector3 velocity { get; private set; }

        public bool pathPending => false;
        public bool hasPath => !float.IsPositiveInfinity(destination.x);
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, destination) : float.PositiveInfinity;
        public bool reachedEndOfPath => hasPath && remainingDistance <= endReachedDistance;
        public bool reachedDestination => reachedEndOfPath;

        // The velocity the agent wants this frame.
        public Vector3 desiredVelocity
        {
            get
            {
                if (!hasPath || isStopped) return Vector3.zero;
                Vector3 toTarget = destination - transform.position;
                return toTarget.sqrMagnitude > 0f ? toTarget.normalized * maxSpeed : Vector3.zero;
            }
        }

        // Recalculates the path to destination (immediate here).
        public void SearchPath()
        {
        }

        // Puts the agent at newPosition; the path on to destination is searched again at once.
        public void Teleport(Vector3 newPosition, bool clearPath = true)
        {
            transform.position = newPosition;
            velocity = Vector3.zero;
        }

        void Update()
        {
            if (!canMove || Time.deltaTime <= 0f) return;

            Vector3 start = transform.position;
            Vector3 delta = Vector3.zero;
            if (hasPath && !isStopped)
                delta = Vector3.MoveTowards(start, destination, maxSpeed * Time.deltaTime) - start;

            var controller = GetComponent<CharacterController>();
            if (controller != null && controller.enabled) controller.Move(delta);
            else transform.position = start + delta;
            velocity = (transform.position - start) / Time.deltaTime;

            Vector3 flat = new Vector3(delta.x, 0f, delta.z);
            if (enableRotation && flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), rotationSpeed * Time.deltaTime);
        }
    }

    // Computes paths for an AIPath; its work is done by AIPath itself here.
    public class Seeker : MonoBehaviour
    {
    }
}

namespace Pathfinding.RVO
{
    // Local avoidance between agents; not simulated.
    public class RVOController : MonoBehaviour
    {
    }
}
