// Stand-in for Unity's ParticleSystem: no particles; it keeps whether it is playing.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [System.NonSerialized] bool playing;

        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void Clear() { }
    }
}
