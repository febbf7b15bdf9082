/*
 * Interactable door: Toggle refuses while locked, playing a one-liner and the locked sound;
 * otherwise it flips the inherited isOn state and sets the parent Animator's OPEN bool to match.
 * LockAndClose and UnlockAndOpen set the state directly, without sounds or the interactable check.
 */
using AK.Wwise;
using UnityEngine;

public class ManualDoorAnim : InteractableItem
{
    public bool locked = false;

    Animator animator;

    [Header("Sound Effects")]
    public AudioClip doorLockedSound;
    public AudioClip doorOpenSound;
    public AudioClip doorCloseSound;
    AudioSource audioSource;

    void Start()
    {
        audioSource = GetComponentInChildren<AudioSource>();
        // The Animator sits on the parent, so this component must be on a child of the animated
        // door.
        animator = transform.parent.GetComponent<Animator>();
    }

    public override void Toggle()
    {
        if (!interactable)
            return;

        if (locked)
        {
            DialogueManager.instance.PlayOneLiner(DialogueManager.instance.GetOneLiner("Audrey", "DoorLocked"));

            if (audioSource && doorLockedSound)
            {
                audioSource.clip = doorLockedSound;
                audioSource.Play();
            }

            return;
        }
        
        base.Toggle();

        // isOn is read after base.Toggle, so the open sound plays only when the door ends up open.
        if (isOn && audioSource && doorOpenSound)
        {
            audioSource.clip = doorOpenSound;
            audioSource.Play();
        }

        ToggleDoorState();
    }

    public void LockAndClose()
    {
        isOn = false;
        LockDoor();
        ToggleDoorState();
    }
    public void UnlockAndOpen()
    {
        
        isOn = true;
        LockDoor(false);
        ToggleDoorState();
    }

    public void UnlockDoor()
    {
        LockDoor(false);
    }
    public void LockDoor(bool lockState = true)
    {
        locked = lockState;
    }

    void ToggleDoorState()
    {
        animator.SetBool(AnimationInfo.OPEN, isOn);
    }
}
