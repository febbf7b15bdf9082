/*
 * Opens a pair of sliding doors while any Player, Enemy or NPC collider is inside the trigger and
 * closes them otherwise. Each frame the left door is eased toward its open or closed local
 * position with SmoothDamp. The right door copies it, mirrored across X.
 */
using UnityEngine;

public class AutomaticDoubleDoor : MonoBehaviour
{
    private enum DoorState
    {
        Opening, Closing
    }

    public Transform leftDoor;
    public Transform rightDoor;


    public Vector3 leftDoorOpenPosition;
    public Vector3 leftDoorClosedPosition;

    public Vector3 rightDoorOpenPosition;
    public Vector3 rightDoorClosedPosition;

    private int counter = 0;

    private DoorState currentState = DoorState.Closing;

    /// <summary>
    /// One velocity serves both directions, so when the door reverses mid-motion SmoothDamp starts
    /// from its current speed instead of jumping.
    /// </summary>
    private Vector3 refVelocity = Vector3.zero;

    public float smoothTime = 0.3f;

    void Update()
    {
        if (counter > 0)
        {
            currentState = DoorState.Opening;
        }
        else
        {
            currentState = DoorState.Closing;
        }

        switch(currentState)
        {
            case DoorState.Opening:
            {
                Opening();
                break;
            }
            case DoorState.Closing:
            {
                Closing();
                break;
            }
        }
    }

    private void Opening()
    {
        leftDoor.localPosition = Vector3.SmoothDamp(leftDoor.localPosition, leftDoorOpenPosition, ref refVelocity, smoothTime);
        // Mirror of the left door: left at x = 1.2 puts right at x = −1.2, with y and z copied.
        rightDoor.localPosition = new Vector3(-leftDoor.localPosition.x, leftDoor.localPosition.y, leftDoor.localPosition.z);
    }

    private void Closing()
    {
        leftDoor.localPosition = Vector3.SmoothDamp(leftDoor.localPosition, leftDoorClosedPosition, ref refVelocity, smoothTime);
        rightDoor.localPosition = new Vector3(-leftDoor.localPosition.x, leftDoor.localPosition.y, leftDoor.localPosition.z);
    }

    void OnTriggerEnter(Collider other)
    {
        // A collider counts if it is tagged Player or Enemy, or if its root object has a
        // BaseNpcController anywhere below it.
        if (!other.CompareTag("Player") && !other.CompareTag("Enemy") && !other.transform.root.GetComponentInChildren<BaseNpcController>())
        {
            return;
        }

        counter++;
        if (counter < 0)
        {
            counter = 0;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Player") && !other.CompareTag("Enemy") && !other.transform.root.GetComponentInChildren<BaseNpcController>())
        {
            return;
        }

        counter--;
        // The clamp keeps an exit without a counted enter from leaving the count negative, which
        // would hold the doors shut through the next entry.
        if (counter < 0)
        {
            counter = 0;
        }
    }
}
