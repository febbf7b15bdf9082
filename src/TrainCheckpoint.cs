/*
 * A one-shot trigger: on any collider entering, it reports its transform to TrainManager as the
 * new checkpoint and then disables itself.
 */
using UnityEngine;

public class TrainCheckpoint : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		TrainManager.instance.NewCheckpoint(transform);
		gameObject.SetActive(false);
	}
}
