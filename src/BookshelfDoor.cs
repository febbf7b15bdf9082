/*
 * Plays the open or close animation on toggle, then blocks interaction for two seconds until
 * Reactivate restores it.
 */
using UnityEngine;

public class BookshelfDoor : InteractableItem
{
	[SerializeField] Animator animator;
	
	public override void Toggle()
	{
		base.Toggle();
		animator.Play(isOn ? "OpenDoor" : "CloseDoor");
		interactable = false;
		Invoke(nameof(Reactivate), 2.0f);
	}
	
	private void Reactivate()
	{
		interactable = true;
	}
}
