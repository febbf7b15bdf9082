// The example host's menu scenes: MenuScene, LoadingScreenScene and NewGameScene, built as Unity would load them.
namespace Example
{
    public static class MenuScene
    {
        public static void Build() { }
        public static void BuildLoading() { }
        public static void BuildNewGame() { }
    }
}
