// The example host's level scene, built as Unity would load it.
namespace Example
{
    public static class LevelScene
    {
        public static void Build() { }
    }
}
