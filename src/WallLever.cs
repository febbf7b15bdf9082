/*
 * A one-use lever: toggling plays the open animation and, one second later, flips the quaternion
 * manager's switch when one exists and plays the switch-on sound.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class WallLever : InteractableItem
{
	[NonSerialized] public Animator animator;
	
	[SerializeField] private AudioClip switchOnSound;
	
	private AudioSource audioSource;
	
	private void Start()
	{
		audioSource = GetComponent<AudioSource>();
		animator = GetComponent<Animator>();
		audioSource.clip = switchOnSound;
	}
	
	public override void Toggle()
	{
		// After the first toggle interactable stays false, so every later call returns here.
		if (!interactable)
		{
			return;
		}
		base.Toggle();
		interactable = false;
		animator.SetBool(AnimationInfo.OPEN, isOn);
		Invoke(nameof(SwitchOn), 1.0f);
	}

	private void SwitchOn()
	{
		if (QuaternionManager.instance)
		{
			QuaternionManager.instance.FlipTheSwitch(false);
		}
		if (audioSource && switchOnSound)
		{
			audioSource.Play();
		}
	}
}
