/*
 * Fires the assigned event when a collider whose root object is tagged Player enters.
 */
using UnityEngine;
using UnityEngine.Events;

public class BossStartTrigger : MonoBehaviour
{
	public UnityEvent triggerEvent;

	private void OnTriggerEnter(Collider other)
	{
		if (!other.transform.root.CompareTag("Player"))
		{
			return;
		}
		if (triggerEvent != null)
		{
			triggerEvent.Invoke();
		}
	}
}
