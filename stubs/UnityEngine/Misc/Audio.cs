// Stand-in for Unity's AudioSource and AudioClip: no sound is made; a source counts as playing for its
// clip's length (in unscaled time), so scripts that wait on audio move on.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        int lengthSamples, clipChannels, clipFrequency;

        AudioClip() { }

        /// <summary>Unity's way to make a clip in code; the host uses it to give clips their length
        /// (length = lengthSamples / frequency). The clip holds silence.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (frequency <= 0) throw new ArgumentException("Frequency must be greater than zero.");
            return new AudioClip { name = name, lengthSamples = lengthSamples, clipChannels = channels, clipFrequency = frequency };
        }

        public float length => (float)lengthSamples / clipFrequency;
        public int samples => lengthSamples;
        public int channels => clipChannels;
        public int frequency => clipFrequency;

        /// <summary>Reads samples from offsetSamples on; the stand-in's clips are silent, so all are 0.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Clear(data, 0, data.Length);
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;

        // Play state, measured in Time.unscaledTime.
        [NonSerialized] bool playing, paused;
        [NonSerialized] float startedAt, pausedElapsed;
        [NonSerialized] float oneShotsEndAt = float.NegativeInfinity;

        internal override void Awoken()
        {
            if (playOnAwake && clip != null && enabled) Play();
        }

        float Elapsed => paused ? pausedElapsed : Time.unscaledTime - startedAt;

        public bool isPlaying
        {
            get
            {
                if (!isActiveAndEnabled) return false;
                if (Time.unscaledTime < oneShotsEndAt) return true;
                if (!playing || paused || clip == null) return false;
                return loop || Elapsed < clip.length;
            }
        }

        /// <summary>The play position in samples of the clip.</summary>
        public int timeSamples
        {
            get
            {
                if (clip == null || !playing) return 0;
                float t = Elapsed;
                if (loop && clip.length > 0f) t %= clip.length;
                return Mathf.Min((int)(t * clip.frequency), clip.samples);
            }
        }

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            playing = true;
            paused = false;
            startedAt = Time.unscaledTime;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            oneShotsEndAt = Mathf.Max(oneShotsEndAt, Time.unscaledTime + clip.length);
        }

        public void Stop()
        {
            playing = paused = false;
            oneShotsEndAt = float.NegativeInfinity;
        }

        public void Pause()
        {
            if (!playing || paused) return;
            pausedElapsed = Elapsed;
            paused = true;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startedAt = Time.unscaledTime - pausedElapsed;
        }

        /// <summary>The mixed output of the source; nothing is mixed here, so all samples are 0.</summary>
        public void GetOutputData(float[] samples, int channel) => Array.Clear(samples, 0, samples.Length);

        /// <summary>As Unity: a temporary "One shot audio" object plays the clip and is destroyed after it.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            if (clip == null) return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.spatialBlend = 1f;
            source.volume = volume;
            source.Play();
            Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }
    }
}
