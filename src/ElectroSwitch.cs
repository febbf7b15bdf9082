/*
 * An interactable switch whose toggle waits one frame, locks further interaction and plays its
 * animation. After another second it reports to the first scene manager it finds, then shows
 * sparks and plays a sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ElectroSwitch : InteractableItem
{
	[SerializeField]
	private int id;

	[SerializeField]
	private GameObject sparksParent;

    [SerializeField]
    private AudioClip switchOnSound;
    private AudioSource audioSource;

	private void Start()
	{
        audioSource = GetComponent<AudioSource>();
        audioSource.clip = switchOnSound;
    }

	public override void Toggle()
	{
		// WaitHack runs the toggle body on the next frame rather than immediately.
		StartCoroutine(WaitHack(delegate
		{
			base.Toggle();
			interactable = false;
			GetComponent<Animator>().SetTrigger("ToggleOn");
			// SwitchOn runs one second later, after the toggle animation has had time to play.
			Invoke("SwitchOn", 1f);
		}));
	}

    public IEnumerator WaitHack(Action cb)
    {
        yield return null;
        cb();
    }

    private void SwitchOn()
	{
		// Only one manager is notified, checked in this order: Labs2Manager, then
		// OperationManager, then QuaternionManager.
		if (Labs2Manager.instance)
		{
			Labs2Manager.instance.TurnElectroSwitchOn(id);
		}
		else if (OperationManager.instance)
		{
			OperationManager.instance.FlipTheSwitch();
		}
		else if (QuaternionManager.instance)
		{
			QuaternionManager.instance.FlipTheSwitch(false);
		}
		// Sparks and sound play even when none of the managers exists.
		sparksParent.SetActive(true);
        audioSource.Play();
    }
}
