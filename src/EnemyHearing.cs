/*
 * Stores the position of whatever enters this trigger, but only after Init has supplied a
 * controller; until then lastSoundPosition stays at Vector3.zero.
 */
using System;
using UnityEngine;

/// <summary>
/// Remembers where the last sound came from
/// </summary>
public class EnemyHearing : MonoBehaviour
{
	[NonSerialized]
	public Vector3 lastSoundPosition = Vector3.zero;
	private BaseNpcController baseNpcController;

	public void Init(BaseNpcController baseNpcController)
	{
		this.baseNpcController = baseNpcController;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (!baseNpcController) return;
		
		lastSoundPosition = other.transform.position;
	}
}
