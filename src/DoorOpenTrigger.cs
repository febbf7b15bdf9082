/*
 * Keeps an animated door open while at least one collider tagged Enemy or Player is inside its
 * trigger, and closes it when the last one leaves.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class DoorOpenTrigger : MonoBehaviour
{
	private Animator anim;

	/// <summary>
	/// Counts tagged colliders currently inside, so a door with two occupants stays open when only
	/// one of them leaves.
	/// </summary>
	private int triggerCounter;

	private void Start()
	{
		anim = GetComponent<Animator>();
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Enemy") || other.CompareTag("Player"))
		{
			triggerCounter++;
			anim.SetBool("isOpen", true);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("Enemy") || other.CompareTag("Player"))
		{
			triggerCounter--;
			if (triggerCounter == 0)
			{
				anim.SetBool("isOpen", false);
			}
		}
	}
}
