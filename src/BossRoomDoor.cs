/*
 * Slides two doors toward their open or closed positions each frame, with the right door mirroring
 * the left across local x. ToggleDoor and Open set the target state, and while locked, Update
 * forces the closing state every frame.
 */
using UnityEngine;

public class BossRoomDoor : MonoBehaviour
{
	private enum DoorState
	{
		Opening,
		Closing
	}

	private DoorState currentState = DoorState.Closing;

	public Transform leftDoor;

	public Transform rightDoor;

	public Vector3 leftDoorOpenPosition;

	public Vector3 leftDoorClosedPosition;

	public Vector3 rightDoorOpenPosition;

	public Vector3 rightDoorClosedPosition;

	/// <summary>
	/// SmoothDamp velocity carried across frames and shared by both states, so a reversal begins
	/// with the motion already under way.
	/// </summary>
	private Vector3 refVelocity = Vector3.zero;

	public float smoothTime = 0.3f;

	private bool locked;

	private void Update()
	{
		if (locked)
		{
			currentState = DoorState.Closing;
		}
		switch (currentState)
		{
		case DoorState.Opening:
			Opening();
			break;
		case DoorState.Closing:
			Closing();
			break;
		}
	}

	private void Opening()
	{
		leftDoor.localPosition = Vector3.SmoothDamp(leftDoor.localPosition, leftDoorOpenPosition, ref refVelocity, smoothTime);
		// Mirroring example: a left position of (1.5, 0, 2) puts the right door at (-1.5, 0, 2).
		rightDoor.localPosition = new Vector3(-leftDoor.localPosition.x, leftDoor.localPosition.y, leftDoor.localPosition.z);
	}

	private void Closing()
	{
		leftDoor.localPosition = Vector3.SmoothDamp(leftDoor.localPosition, leftDoorClosedPosition, ref refVelocity, smoothTime);
		rightDoor.localPosition = new Vector3(-leftDoor.localPosition.x, leftDoor.localPosition.y, leftDoor.localPosition.z);
	}

	public void ToggleDoor()
	{
		if (currentState == DoorState.Closing)
		{
			currentState = DoorState.Opening;
		}
		else
		{
			currentState = DoorState.Closing;
		}
	}

	public void Open()
	{
		currentState = DoorState.Opening;
	}

	public void Unlock()
	{
		locked = false;
	}

	public void Lock()
	{
		locked = true;
	}
}
