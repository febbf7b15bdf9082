/*
 * Walks an object around a loop of waypoints at a set speed, turning gradually toward each one.
 * Update dispatches on a small state enum. Arrival at the current waypoint advances the index,
 * which wraps back to the first waypoint after the last.
 */
using UnityEngine;

public class MuscleMouse : MonoBehaviour
{
    [SerializeField] private Transform[] waypoints;
    [SerializeField] private float moveSpeed;
    [SerializeField] private float rotationSpeed;

    /// <summary>
    /// Index into waypoints of the current target; it starts at 0.
    /// </summary>
    private int currentWaypointsIndex;
    private Transform myTransform;


    //State
    private enum MuscleMouseState { GetWaypoint, MoveToWaypoint, Salute }
    /// <summary>
    /// Starting in MoveToWaypoint makes waypoint 0 the first target, with no advance beforehand.
    /// </summary>
    private MuscleMouseState state = MuscleMouseState.MoveToWaypoint;

    private void Awake()
    {
        myTransform = transform;
    }

    private void Update()
    {
        switch (state)
        {
            case MuscleMouseState.GetWaypoint:
                GetWaypoint();
                break;
            case MuscleMouseState.MoveToWaypoint:
                MoveToWaypoint();
                break;
            case MuscleMouseState.Salute:
                Salute();
                break;
        }
    }

    private void GetWaypoint()
    {
        // Wraps at the end: with 3 waypoints, index 2 becomes 3 and is then reset to 0.
        currentWaypointsIndex++;

        if (currentWaypointsIndex > waypoints.Length - 1)
        {
            currentWaypointsIndex = 0;
        }

        state = MuscleMouseState.MoveToWaypoint;
    }

    private void MoveToWaypoint()
    {
        //Move towards
        Vector3 targetPos = waypoints[currentWaypointsIndex].position;
        Vector3 currentPos = myTransform.position;


        // MoveTowards never overshoots, so the object lands exactly on the waypoint once it is
        // within one frame's step.
        currentPos = Vector3.MoveTowards(currentPos, waypoints[currentWaypointsIndex].position, moveSpeed * Time.deltaTime);

        myTransform.position = currentPos;

        //Rotate
        Vector3 directionToTarget =
        targetPos - currentPos;
        // Turns at most rotationSpeed radians per second toward the target. The last argument of 0
        // leaves the vector's length unchanged.
        Vector3 nextDirection = Vector3.RotateTowards(myTransform.forward,
        directionToTarget, rotationSpeed * Time.deltaTime, 0);

        myTransform.rotation = Quaternion.LookRotation(nextDirection);

        //Have we arrived at the waypoint?
        if (Vector3.Distance(myTransform.position, waypoints[currentWaypointsIndex].position) < 0.1f)
        {
            // Advances directly in the same frame instead of switching to the GetWaypoint state.
            GetWaypoint();
        }

    }

    private void Salute()
    {
    }
}
