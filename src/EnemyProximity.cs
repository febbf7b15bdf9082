using System;
using UnityEngine;

/// <summary>
/// Handles NPCs being alerted when the player comes too close
/// </summary>
public class EnemyProximity : MonoBehaviour
{
	private BaseNpcController baseNpcController;
	private CapsuleCollider capsuleCollider;
	public float colliderNormalRadius = 0.5f;
	public float colliderAlertedRadius = 0.5f;

	public void Init(BaseNpcController baseNpcController)
	{
		this.baseNpcController = baseNpcController;
		capsuleCollider = GetComponent<CapsuleCollider>();
	}
	
	/// <summary>
	/// Swaps the trigger radius by alert state; both radii default to 0.5 unless the prefab sets
	/// them.
	/// </summary>
	public void MyUpdate(bool isAlerted)
	{
		if (!capsuleCollider) return;
		
		if (isAlerted)
		{
			capsuleCollider.radius = colliderAlertedRadius;
		}
		else
		{
			capsuleCollider.radius = colliderNormalRadius;
		}
	}
	
	private void OnTriggerEnter(Collider other)
	{
		// Does nothing before Init or while no director exists.
		if (!baseNpcController || !AIDirector.instance) return;
		
		// Records the player's own position, not the collider that entered.
		AIDirector.instance.AlarmSystem.latestPlayerPosition = Player.instance.transform.position;
		baseNpcController.ProximityAlert();
	}
}
