/*
 * Drives the elevator and switch animators from the toggled state; an objective elevator also
 * reports activation to the operation manager.
 */
using UnityEngine;

public class FreightElevator : InteractableItem
{
	[Header("General")]
	public bool startFromTop;
	public bool isObjectiveElevator;
	
	[Header("Animators")]
	public Animator elevatorAnimator;
	public Animator switchAnimator;
	
	private void Start()
	{
		// Toggling once in Start flips isOn so the elevator begins at the top.
		if (startFromTop)
		{
			Toggle();
		}
	}
	
	public override void Toggle()
	{
		base.Toggle();
		elevatorAnimator.SetBool("GoUp", isOn);
		switchAnimator.SetBool("GoUp", isOn);
		if (isObjectiveElevator)
		{
			OperationManager.instance.ActivateElevator();
		}
	}
}
