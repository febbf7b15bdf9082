/*
 * Switches background music between a calm track and an alarm track, cross-fading whenever the
 * alarm state changes. Initialize must run after AIDirector is set up: it loads the active scene's
 * two clips from the SceneData resource and starts whichever one matches the alarm. Update then
 * polls the alarm and starts a Fade, and changingMusic blocks new fades until that one ends.
 * Alternative music and game-over music each stop this polling while they are active.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class MusicManager : MonoBehaviour
{
    public static MusicManager instance;

    public AudioSource normalAudioSource;
    public AudioSource alternativeAudioSource;
    public AudioSource alertedAudioSource;
    public AudioSource gameOverAudioSource;
    public float maxVolume = 0.5f;
    public float fadingTime = 1f;

    /// <summary>
    /// Set right after Update starts a fade and cleared by Fade when it finishes.
    /// </summary>
    private bool changingMusic;
    private bool initialized;
    private bool gameOverMusicPlaying;
    private bool alternativeMusic;

    public void Initialize()
    {
        instance = this;

        gameOverMusicPlaying = false;

        SceneDataSO sceneData = (SceneDataSO)Resources.Load("SceneData", typeof(SceneDataSO));

        normalAudioSource.clip = sceneData.GetSceneData(SceneManager.GetActiveScene().name).normalMusic;
        alertedAudioSource.clip = sceneData.GetSceneData(SceneManager.GetActiveScene().name).alertedMusic;

        normalAudioSource.loop = true;
        alertedAudioSource.loop = true;

        if (!AIDirector.instance.AlarmSystem.AlarmActive)
        {
            normalAudioSource.Play();
            normalAudioSource.volume = maxVolume;
            alertedAudioSource.Stop();
            alertedAudioSource.volume = 0f;
        }
        else
        {
            alertedAudioSource.Play();
            alertedAudioSource.volume = maxVolume;
            normalAudioSource.Stop();
            normalAudioSource.volume = 0f;
        }

        initialized = true;
    }

    void Update()
    {
        if (!initialized)
        {
            return;
        }

        if (gameOverMusicPlaying)
        {
            return;
        }

        if (changingMusic)
        {
            return;
        }

        // The alternative source is restarted whenever it stops, so it repeats without its loop
        // flag being set here. StartAlternativeMusic only enables it, and this call is what starts
        // it.
        if (alternativeMusic)
        {
            if (!alternativeAudioSource.isPlaying)
            {
                alternativeAudioSource.Play();
            }
            return;
        }

        if (normalAudioSource.isPlaying && AIDirector.instance.AlarmSystem.AlarmActive)
        {
            CrossFadeInAlertedMusic();
            changingMusic = true;
        }
        else if (alertedAudioSource.isPlaying && !AIDirector.instance.AlarmSystem.AlarmActive)
        {
            CrossFadeInNormalMusic();
            changingMusic = true;
        }
    }

    public void StartAlternativeMusic(AudioClip alternativeMusicClip)
    {
        alternativeAudioSource.clip = alternativeMusicClip;
        // Disabling the other sources stops their playback.
        normalAudioSource.enabled = false;
        alertedAudioSource.enabled = false;
        alternativeAudioSource.enabled = true;
        alternativeMusic = true;
    }

    public void StopAlternativeMusic()
    {
        alternativeMusic = false;
        normalAudioSource.enabled = true;
        alertedAudioSource.enabled = true;
        alternativeAudioSource.enabled = false;

        // Only the calm track restarts. If the alarm is still active, the next Update sees it
        // playing and fades into the alarm track.
        normalAudioSource.Play();
        normalAudioSource.volume = maxVolume;
    }

    /// <summary>
    /// Unlike StartAlternativeMusic, this does not set alternativeMusic, so Update keeps reacting
    /// to the alarm.
    /// </summary>
    public void CrossFadeInAlternativeMusic()
    {
        StartCoroutine(Fade(normalAudioSource, alternativeAudioSource));
    }

    public void CrossFadeInAlertedMusic()
    {
        StartCoroutine(Fade(normalAudioSource, alertedAudioSource));
    }

    public void CrossFadeInNormalMusic()
    {
        StartCoroutine(Fade(alertedAudioSource, normalAudioSource));
    }

    public void CrossFadeInGameOverMusic()
    {
        gameOverMusicPlaying = true;

        // A cross-fade between calm and alarm music that still runs would go on raising its track
        // under the game-over music: it stops here with the alarm track, and the calm one fades out.
        if (changingMusic)
        {
            StopAllCoroutines();
            alertedAudioSource.Stop();
        }

        // Fades out whichever track is audible at that moment.
        if (alternativeMusic)
        {
            StartCoroutine(Fade(alternativeAudioSource, gameOverAudioSource));
        }
        else if (normalAudioSource.isPlaying)
        {
            StartCoroutine(Fade(normalAudioSource, gameOverAudioSource));
        }
        else
        {
            StartCoroutine(Fade(alertedAudioSource, gameOverAudioSource));
        }
    }

    /// <summary>
    /// t rises by deltaTime/fadingTime each frame, so the fade lasts fadingTime seconds of scaled
    /// time and halts while Time.timeScale is 0. With maxVolume 0.5, at t = 0.25 the old track is
    /// at 0.375 and the new one at 0.125. A fadingTime of 0 makes t infinite, and since Lerp
    /// clamps, the fade ends after one frame.
    /// </summary>
    IEnumerator Fade(AudioSource from, AudioSource to)
    {
        float t = 0f;
        // The target track restarts from the beginning of its clip.
        to.Play();

        while (t < 1f)
        {
            t += Time.deltaTime / fadingTime;
            from.volume = Mathf.Lerp(maxVolume, 0f, t);
            to.volume = Mathf.Lerp(0f, maxVolume, t);
            yield return null;
        }

        from.Stop();
        changingMusic = false;
    }
}
