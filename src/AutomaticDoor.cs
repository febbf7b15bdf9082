/*
 * Slides a door open while any Player- or Enemy-tagged collider is inside its trigger and back to
 * its local origin otherwise. It plays the opening or closing clip whenever that direction flips.
 */
using UnityEngine;

public class AutomaticDoor : MonoBehaviour 
{
    public Vector3 openPosition;
	public Transform doorTransform;
	/// <summary>
	/// Counts overlapping qualifying colliders, so one body with two such colliders adds two.
	/// </summary>
	int triggerCounter;

	[Header("Sound Effects")]
	public AudioClip openingSound;
	public AudioClip closingSound;
	AudioSource audioSource;
	bool opening;
	bool lastFrameOpening;

	void Start()
	{
		audioSource = GetComponentInChildren<AudioSource>();
	}
	
	void Update () 
	{
		if (triggerCounter > 0)
		{
			opening = true;
			// Moving a fraction of the remaining gap each frame gives an easing motion; unscaled
			// time keeps the door moving regardless of the time scale.
			doorTransform.localPosition = Vector3.Lerp(doorTransform.localPosition, openPosition, Time.unscaledDeltaTime * 5f);
		}
		else
		{
			opening = false;
			doorTransform.localPosition = Vector3.Lerp(doorTransform.localPosition, Vector3.zero, Time.unscaledDeltaTime * 5f);
		}

		if (!openingSound || !closingSound)
		{
			return;
		}

		if (opening != lastFrameOpening)
		{
			lastFrameOpening = opening;
			audioSource.clip = opening ? openingSound : closingSound;
			audioSource.Play();
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.transform.root.CompareTag("Enemy") || other.CompareTag("Player"))
		{
			triggerCounter++;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.transform.root.CompareTag("Enemy") || other.CompareTag("Player"))
		{
			triggerCounter--;
		}
	}
}
