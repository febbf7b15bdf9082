// Stand-in for Unity's PlayableDirector (UnityEngine.Playables): no timeline is evaluated; it keeps
// whether it was told to play.
namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1 }

    public class PlayableDirector : Behaviour
    {
        [System.NonSerialized] PlayState playState = PlayState.Paused;

        public PlayState state => playState;

        public void Play() => playState = PlayState.Playing;
        public void Stop() => playState = PlayState.Paused;
    }
}
