/*
 * Slides a door between closed and open local positions, with framerate-independent smoothing in
 * unscaled time, driven by isOn. An opened door closes itself after it has stayed fully open for
 * closeTimer seconds, unless OpenAndDisable opened it. Toggle refuses when the door is locked,
 * playing a one-liner and a locked sound instead. The lock methods can force the door shut.
 */
using UnityEngine;

public class TrainDoorSlide : InteractableItem
{
    [Header("Sound Effects")]
    public AudioClip doorLockedSound;
    public AudioClip doorOpenSound;
    public AudioClip doorCloseSound;
    private AudioSource audioSource;
    //Configurable by designers:
    public Vector3 closedPos;
    public Vector3 openPos;
    public float smoothDamp;
    /// <summary>
    /// One velocity is shared by both directions, so reversing mid-slide carries the current
    /// momentum.
    /// </summary>
    Vector3 refVelocity = Vector3.zero;
    /// <summary>
    /// Set only by OpenAndDisable; it stops the auto-close countdown.
    /// </summary>
    private bool disabled;
    public bool locked;
    /// <summary>
    /// Seconds the door stays fully open before closing itself.
    /// </summary>
    public float closeTimer = 8f;
    float timer;
    private void Start()
    {
        audioSource = GetComponentInChildren<AudioSource>();
    }
    private void Update()
    {
        if (isOn)
        {
            // Unscaled time keeps the door moving even when Time.timeScale is 0.
            transform.localPosition = Vector3.SmoothDamp(transform.localPosition,
            openPos, ref refVelocity, smoothDamp, Mathf.Infinity,
            Time.unscaledDeltaTime);

            // The countdown runs only once the door is within 0.01 units of openPos.
            if (!disabled && Vector3.Distance(transform.localPosition,
            openPos) < 0.01f)
            {
                timer += Time.unscaledDeltaTime;
                // With closeTimer at 8, the door closes about 8 seconds after it reaches the open
                // position.
                if (timer > closeTimer)
                {
                    isOn = false;
                }
            }
        }
        else
        {
            transform.localPosition = Vector3.SmoothDamp(transform.localPosition,
            closedPos, ref refVelocity, smoothDamp, Mathf.Infinity,
            Time.unscaledDeltaTime);
        }

    }

    public override void Toggle()
    {
        // A non-interactable door ignores toggles completely, so no locked feedback plays.
        if (!interactable) return;

            if (locked)
        {
            DialogueManager.instance.PlayOneLiner(DialogueManager.instance.GetOneLiner("Audrey"
,
            "DoorLocked"));

            if (audioSource && doorLockedSound)
            {
                audioSource.clip = doorLockedSound;
                audioSource.Play();
            }
        }
        else
        {
            base.Toggle();

            // The open sound plays only when the toggle has left the door open.
            if (isOn && audioSource && doorOpenSound)
            {
                audioSource.clip = doorOpenSound;
                audioSource.Play();
            }

            // Resets the countdown so a reopened door gets the full time again.
            timer = 0;
        }

    }

    public void LockAndClose()
    {
        LockDoor(true, true);
    }

    public void UnlockDoor()
    {
        LockDoor(false, false);
    }

    /// <summary>
    /// Locking alone leaves an open door open; alsoCloseTheDoor also sends it toward closedPos.
    /// </summary>
    public void LockDoor(bool lockState = true, bool alsoCloseTheDoor = false)
    {
        if (alsoCloseTheDoor)
        {
            isOn = false;
        }

        locked = lockState;
    }

    public void OpenAndDisable()
    {
        if (audioSource && doorOpenSound)
        {
            audioSource.clip = doorOpenSound;
            audioSource.Play();
        }

        // The door opens permanently: it never auto-closes and can no longer be toggled.
        isOn = true;

        interactable = false;
        disabled = true;
    }
}
