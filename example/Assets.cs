// The example host's assets: what the game's Resources folders hold, registered by path.
namespace Example
{
    public static class Assets
    {
        public static void Register() { }
    }
}
