/*
 * Plays a random footstep clip at a random pitch and volume whenever the NPC is moving and the
 * time since its last step passes the walking or running interval.
 */
using System;
using UnityEngine;

/// <summary>
/// Makes NPCs create step sounds while walking around
/// </summary>
public class FootStepManager : MonoBehaviour
{
    public AudioSource footStepAudioSource;
    public AudioClip[] footStepSounds;
    
    public float walkingInterval = 0.75f;
    public float runningInterval = 0.4f;
    
    [Header("Variation")]
    public float minPitch = 0.9f;
    public float maxPitch = 1.1f;
    
    public float minVol = 0.75f;
    public float maxVol = 1f;
    
    private float timeSinceLastSound;
    
    public void MyUpdate(bool moving, bool running)
    {
        // The timer keeps running while standing still, so after a long stop the first moving
        // frame steps at once.
        timeSinceLastSound += Time.deltaTime;
        
        if (!moving) return;
        
        // With the defaults, running steps come after more than 0.4 s and walking steps after more
        // than 0.75 s.
        if (running && timeSinceLastSound > runningInterval)
        {
            PlayFootStepSound();
            timeSinceLastSound = 0;
        }
        else if (!running && timeSinceLastSound > walkingInterval)
        {
            PlayFootStepSound();
            timeSinceLastSound = 0;
        }
    }
    
    private void PlayFootStepSound()
    {
        // The int Random.Range excludes its upper bound, so any clip can be picked; footStepSounds
        // must hold at least one clip.
        footStepAudioSource.clip = footStepSounds[UnityEngine.Random.Range(0, footStepSounds.Length)];
        footStepAudioSource.pitch = UnityEngine.Random.Range(minPitch, maxPitch);
        footStepAudioSource.volume = UnityEngine.Random.Range(minVol, maxVol);
        footStepAudioSource.Play();
    }
}
