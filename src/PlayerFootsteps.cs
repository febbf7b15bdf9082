/*
 * Plays a random footstep clip with random pitch and volume at intervals set by gait, and a random
 * landing clip on request; PlayerMovement calls MyUpdate each frame and PlayLandingSound on
 * landing.
 */
using UnityEngine;

public class PlayerFootsteps : MonoBehaviour
{
    public AudioSource footStepAudioSource;
    public AudioClip[] footStepSounds;
    public AudioClip[] landingSounds;

    private float timeSinceLastSound;

    public float crouchInterval = 1.0f;
    public float walkingInterval = 0.75f;
    public float runningInterval = 0.4f;

    [Header("Variation")]
    public float minPitch = 0.9f;

    public float maxPitch = 1.1f;
    public float minVol = 0.75f;
    public float maxVol = 1f;

    public void MyUpdate(bool moving, bool running, bool crouching)
    {
        // Returning before the timer advances freezes it while shrunken, so no steps play at that
        // size.
        if (Player.instance && Player.instance.isShrunken)
        {
            return;
        }

        // The timer keeps counting while standing still, so the first step after a pause plays at
        // once if the interval has already passed.
        timeSinceLastSound += Time.deltaTime;
        if (!moving)
        {
            return;
        }

        float interval;

        // Running wins over crouching when both flags are set.
        if (running)
        {
            interval = runningInterval;
        }
        else if (crouching)
        {
            interval = crouchInterval;
        }
        else
        {
            interval = walkingInterval;
        }

        if (timeSinceLastSound > interval)
        {
            PlayFootStepSound();
            timeSinceLastSound = 0;
        }
    }

    void PlayFootStepSound()
    {
        // The int overload of Random.Range excludes its upper bound, so any index in the array can
        // be picked.
        footStepAudioSource.clip = footStepSounds[Random.Range(0, footStepSounds.Length)];
        footStepAudioSource.pitch = Random.Range(minPitch, maxPitch);
        footStepAudioSource.volume = Random.Range(minVol, maxVol);
        footStepAudioSource.Play();
    }

    public void PlayLandingSound()
    {
        footStepAudioSource.clip = landingSounds[Random.Range(0, landingSounds.Length)];
        footStepAudioSource.pitch = Random.Range(minPitch, maxPitch);
        footStepAudioSource.volume = Random.Range(minVol, maxVol);
        footStepAudioSource.Play();
    }
}
