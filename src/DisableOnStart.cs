/*
 * Deactivates its own game object when Start runs.
 */
using UnityEngine;

public class DisableOnStart : MonoBehaviour
{
	private void Start()
	{
		gameObject.SetActive(false);
	}
}
