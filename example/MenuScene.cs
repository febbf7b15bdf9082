// The example host's menu scenes: MenuScene, LoadingScreenScene, NewGameScene and MenuCreditsScene, built as Unity would load them.
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Example.Menus;

namespace Example
{
    public static class MenuScene
    {
        /// <summary>The title screen: settings applied on start, Steam, the translations, the main menu and its
        /// submenus.</summary>
        public static void Build()
        {
            CreateInputSystem();
            CreateMenuManager();
            // LocalizationTest sets its inspector language in Start; ApplySettingsOnGameAwake, starting after it,
            // puts the saved language in its place.
            Add<LocalizationTest>("LocalizationTest", null).localizationLanguage = LocalizationTest.LocalizationLanguage.English;
            // It starts before ApplySettingsOnGameAwake, so a language saved as an index is applied as "English".
            Add<ConvertSettingsLanguageToString>("ConvertSettingsLanguageToString", null);
            Add<ApplySettingsOnGameAwake>("ApplySettingsOnGameAwake", null);
            Add<SteamworksManager>("SteamworksManager", null);

            MainMenu menu = Node("MainMenu", null, typeof(RectTransform), typeof(Canvas)).AddComponent<MainMenu>();
            Transform t = menu.transform;
            menu.loadGameButton = Button("Continue", t, menu.OnLoadGamePressed);
            Button newGame = Button("New Game", t, menu.OnNewGamePressed);
            Button chapters = Button<Button>("Chapters", t);
            chapters.onClick.AddPersistentListener(menu.OnChaptersPressed, chapters);
            Button options = Button<Button>("Options", t);
            options.onClick.AddPersistentListener(menu.OnOptionsPressed, options);
            Button codex = Button<Button>("Codex", t);
            codex.onClick.AddPersistentListener(menu.OnCodexPressed, codex);
            menu.otherButtons = new[] { newGame, chapters, options, codex, Button("Credits", t, menu.OnCreditsPressed), Button("Quit", t, menu.OnExitGamePressed) };
            menu.defaultSelectable = newGame;

            EventSystem eventSystem = Node("EventSystem", null, typeof(EventSystem), typeof(RewiredStandaloneInputModule)).GetComponent<EventSystem>();
            eventSystem.firstSelectedGameObject = newGame.gameObject;
        }

        /// <summary>The loading screen: loads PlayerPrefs "SceneToLoad" behind a screen for that level and goes on
        /// when Select is pressed.</summary>
        public static void BuildLoading()
        {
            CreateInputSystem();
            Fader();
            LoadingScene loading = Add<LoadingScene>("LoadingScene", null);
            loading.loadingPanel = Node("Loading Panel", loading.transform);
            loading.loadingReadyText = Text("Press Select To Continue", loading.transform).gameObject;
            LoadingScreen[] screens = new LoadingScreen[ChapterScenes.Length];
            for (int i = 0; i < screens.Length; i++)
                screens[i] = new LoadingScreen { scene = ChapterScenes[i], screen = Node(ChapterScenes[i] + " Screen", loading.transform) };
            SetField(loading, "loadingScreens", screens);
        }

        /// <summary>The new-game cutscene with its subtitles (the language's NewGame.srt): after it, the first level
        /// loads.</summary>
        public static void BuildNewGame()
        {
            CreateInputSystem();
            Fader();
            ChangeSceneDelayed change = Add<ChangeSceneDelayed>("Cutscene", null);
            change.timeToWait = 5f;
            change.sceneToLoad = Scenes.Level;
            change.useAsync = true;
            SubtitleDisplayer subtitles = Node("Subtitles", null, typeof(RectTransform), typeof(Canvas)).AddComponent<SubtitleDisplayer>();
            subtitles.Text = Text("Subtitle Text", subtitles.transform);
            subtitles.Text2 = Text("Subtitle Shadow", subtitles.transform);
            LocalizeSubtitleDisplayer localize = subtitles.gameObject.AddComponent<LocalizeSubtitleDisplayer>();
            localize.fileName = "NewGame.srt";
            localize.subDisplayer = subtitles;
        }

        /// <summary>The credits: they scroll up, then the main menu comes back.</summary>
        public static void BuildCredits()
        {
            CreateInputSystem();
            CreditsScroller credits = Node("Credits", null, typeof(RectTransform), typeof(Canvas)).AddComponent<CreditsScroller>();
            credits.credits = (RectTransform)Text("Credits Text", credits.transform).transform;
        }

        static void Fader()
        {
            ScreenFade fade = Node("Fader", null, typeof(RectTransform), typeof(Canvas)).AddComponent<ScreenFade>();
            fade.fader = Add<Image>("Fade Image", fade.transform);
            fade.fadeTime = 1f;
        }
    }
}
