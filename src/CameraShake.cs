/*
 * Shakes a transform around the local position it had when enabled while shakeDuration stays above
 * zero, then snaps it back. Setting shakeDuration from outside starts a shake; decreaseFactor sets
 * how fast it runs out.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
	public Transform camTransform;
	public float shakeDuration = 0f;
	public float shakeAmount = 0.7f;
	public float decreaseFactor = 1.0f;
	Vector3 originalPos;

	void Awake()
	{
		// Awake runs before OnEnable, so this fallback to the object's own transform is in place
		// before originalPos is read.
		if (camTransform == null)
		{
			camTransform = GetComponent(typeof(Transform)) as Transform;
		}
	}

	void OnEnable()
	{
		// Recorded on every enable, so any local movement made while disabled becomes the new rest
		// position.
		originalPos = camTransform.localPosition;
	}

	void Update()
	{
		if (shakeDuration > 0)
		{
			camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;
			// With decreaseFactor 1 a shakeDuration of 0.5 lasts about half a second; with
			// decreaseFactor 2 it lasts about a quarter.
			shakeDuration -= Time.deltaTime * decreaseFactor;
		}
		else
		{
			// Writes originalPos every frame, so while enabled this overrides any other change to
			// the transform's local position.
			shakeDuration = 0f;
			camTransform.localPosition = originalPos;
		}
	}
}
