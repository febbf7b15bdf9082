/*
 * Shakes a motor by a small random local offset every physics step. StopGenerator runs a
 * one-second fade that shrinks the shake and the audio volume to zero, then disables the audio
 * source and this component.
 */
using System.Collections;
using UnityEngine;

public class CommunibotGenerator : MonoBehaviour
{
	[SerializeField] private Transform motor;
	[SerializeField] private AudioSource audioSource;
	
	private float moveAmount = 0.005f;
	
	private void FixedUpdate()
	{
		motor.localPosition = new Vector3(0.0f, Random.Range(-moveAmount, moveAmount), Random.Range(-moveAmount, moveAmount));
	}
	
	public void StopGenerator()
	{
		// The coroutine is started by its string name, so renaming Stop would break this call.
		StartCoroutine("Stop");
	}
	
	private IEnumerator Stop()
	{
		var origMoveAmount = moveAmount;
		for (float i = 0; i < 1.0f; i += Time.deltaTime)
		{
			// Scales the jitter by 1 - i, which falls from 1 to 0 during the fade.
			moveAmount = origMoveAmount * (1.0f - i);
			audioSource.volume = 1.0f - i;
			yield return null;
		}
		audioSource.enabled = false;
		// Disabling the component stops FixedUpdate, which leaves the motor at its last offset.
		enabled = false;
	}
}
