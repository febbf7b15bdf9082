// Stand-in for Wwise's AK.Wwise types: no sound is played here.
namespace AK.Wwise
{
    // A Wwise event; posting it plays nothing and returns a playing id.
    public class Event
    {
        static uint nextPlayingId = 1;

        public uint Post(UnityEngine.GameObject gameObject) => nextPlayingId++;
    }
}
