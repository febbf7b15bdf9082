// Stand-in for Unity's Light and ReflectionProbe: nothing is lit; they keep their settings.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public sealed class ReflectionProbe : Behaviour
    {
        [System.NonSerialized] int renders;

        /// <summary>Nothing is rendered; returns the number of the render, like Unity's render id.</summary>
        public int RenderProbe() => ++renders;
    }
}
