/*
 * Rotates a hatch about Z to open or closed on interaction or when ToggleHatch is called, and
 * enables the parcel pickup collider only while open.
 */
using System.Collections;
using UnityEngine;

public class MailMissileHatch : InteractableItem
{
	[SerializeField] private float hatchOpenRotZ;
	[SerializeField] private float smoothTime = 0.3f;
	[SerializeField] private Collider parcelPickupCollider;
	
	private bool inProgress;
	[System.NonSerialized] public bool isOpen;
	
	private float t;
	private float refVelocity;
	private float targetRotZ;
	private float currentRotZ;
	Vector3 targetPos;
	Vector3 targetRot;
	
	private void Start()
	{
		interactEvent.AddListener(ToggleHatch);
		parcelPickupCollider.enabled = false;
	}
	
	public void ToggleHatch()
	{
		// Interaction is turned off on every call and this class never turns it back on; the silo
		// sets it each frame.
		interactable = false;
		// Calls made while a swing runs are ignored, so isOpen flips once per finished swing.
		if (!inProgress)
		{
			StartCoroutine(ToggleHatchRoutine());
		}
	}
	
	private IEnumerator ToggleHatchRoutine()
	{
		inProgress = true;
		isOpen = !isOpen;
		parcelPickupCollider.enabled = isOpen;
		targetRotZ = isOpen ? hatchOpenRotZ : 0;
		targetRot = transform.localEulerAngles;
		t = 0;
		// SmoothDamp eases currentRotZ toward the target for about one second of frames;
		// currentRotZ and refVelocity carry over into the next swing.
		while (t < 1)
		{
			t += Time.deltaTime;
			if (t > 1) t = 1;
			currentRotZ = Mathf.SmoothDamp(currentRotZ, targetRotZ, ref refVelocity, smoothTime);
			targetRot.z = currentRotZ;
			transform.localEulerAngles = targetRot;
			yield return null;
		}
		inProgress = false;
	}
}
