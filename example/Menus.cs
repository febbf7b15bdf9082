// The example host's shared scene objects: the InputSystem object and the MenuManager with its menu prefabs,
// built as the game's scenes hold them (MenuScene and the level scene both use them).
using System;
using System.Reflection;
using Rewired.Integration.UnityUI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The small builders at the top make named UI objects and wire their clicks. The InputSystem,
    /// MenuManager and menu prefab builders below are assembled from them.
    /// </summary>
    public static class Menus
    {
        /// <summary>The scenes the chapter list offers, in order; the example builds only the first.</summary>
        public static readonly string[] ChapterScenes = { Scenes.Level, "OfficeScene" };

        // ----- building blocks -----

        internal static GameObject Node(string name, Transform parent, params Type[] components)
        {
            // The component types are added when the object is created, so a caller passing
            // typeof(RectTransform) gets a UI node in place of a plain Transform.
            var go = new GameObject(name, components);
            // With worldPositionStays false, the node keeps its local position, rotation and scale
            // under the new parent. A null parent leaves it a scene root.
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// Returns the added component rather than the GameObject, so callers reach the object
        /// through the component.
        /// </summary>
        internal static T Add<T>(string name, Transform parent) where T : Component => Node(name, parent).AddComponent<T>();

        internal static TextMeshProUGUI Text(string name, Transform parent) => Add<TextMeshProUGUI>(name, parent);

        /// <summary>A UI button of that name whose onClick calls the method, as wired in the inspector.</summary>
        internal static T Button<T>(string name, Transform parent, UnityAction onClick = null) where T : Button
        {
            T button = Node(name, parent, typeof(RectTransform)).AddComponent<T>();
            // Without an action the button has no listener yet. The two-argument overload below,
            // and MenuScene's Chapters, Options and Codex buttons, attach their own after this
            // returns.
            if (onClick != null) button.onClick.AddPersistentListener(onClick);
            return button;
        }

        /// <summary>
        /// This form requires an action, so a call such as Button("Apply", t,
        /// menu.ApplySettingsButton) resolves here and always builds a plain Button.
        /// </summary>
        internal static Button Button(string name, Transform parent, UnityAction onClick) => Button<Button>(name, parent, onClick);

        internal static T Button<T, TArg>(string name, Transform parent, UnityAction<TArg> onClick, TArg argument) where T : Button
        {
            T button = Button<T>(name, parent);
            // The argument is fixed when the prefab is built and passed on each click. That is how
            // Arrows gets change(-1) and change(1), and how the tab loop gets TabChange(0) through
            // TabChange(3).
            button.onClick.AddPersistentListener(onClick, argument);
            return button;
        }

        /// <summary>Sets a private [SerializeField] as the inspector does.</summary>
        public static void SetField(object target, string field, object value)
            => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

        /// <summary>A menu's root: its own canvas, drawn above the scene's (MenuManager stacks the next ones).</summary>
        static T MenuRoot<T>(string name) where T : Menu
        {
            GameObject root = Node(name, null, typeof(RectTransform), typeof(Canvas));
            root.GetComponent<Canvas>().sortingOrder = 1;
            // The menu script sits on the same object as its Canvas, so menu.transform is the root
            // that each builder parents its buttons to.
            return root.AddComponent<T>();
        }

        static Slider Slider(string name, Transform parent, float min, float max, bool wholeNumbers)
        {
            Slider slider = Add<Slider>(name, parent);
            slider.minValue = min;
            slider.maxValue = max;
            // With wholeNumbers true the slider snaps to integers, as for field of view (60 to 90)
            // and the volumes (0 to 100). Sensitivity keeps fractional values from 0.1 to 5.
            slider.wholeNumbers = wholeNumbers;
            return slider;
        }

        // ----- InputSystem -----

        /// <summary>The InputSystem object with its prefabs (Rewired's manager, the Rewired event system), the
        /// controller data and the fallback fonts.</summary>
        public static InputSystem CreateInputSystem()
        {
            // The local is assigned inside the Batch callback, so the returned value is set only
            // if Batch has run the callback by the time it returns.
            InputSystem input = null;
            Engine.Batch(() =>
            {
                var manager = Engine.MakePrefab(Node("Rewired Input Manager", null).AddComponent<Rewired.InputManager>());
                GameObject eventSystem = Node("Rewired Event System", null, typeof(EventSystem));
                var module = Engine.MakePrefab(eventSystem.AddComponent<RewiredStandaloneInputModule>());

                var data = ScriptableObject.CreateInstance<ControllerDataSO>();
                data.name = "ControllerData";
                // Placeholder GUIDs, one pad of each prompt style; icons: a blank sprite per action and style.
                data.controllers = new[]
                {
                    new ControllerData { controllerName = "Xbox Controller", guid = "d74a350e-fe8b-4e9e-bbcd-efff16d34115", controllerStyle = ControllerStyle.Xbox },
                    new ControllerData { controllerName = "Sony DualShock 4", guid = "cd9718bf-a87a-44bc-8716-60a0def28a9f", controllerStyle = ControllerStyle.Playstation },
                    new ControllerData { controllerName = "Nintendo Switch Pro Controller", guid = "521b808c-0248-4526-bc10-f1d16ee76bf1", controllerStyle = ControllerStyle.Nintendo },
                };
                InputAction[] actions = (InputAction[])Enum.GetValues(typeof(InputAction));
                ControllerStyle[] styles = (ControllerStyle[])Enum.GetValues(typeof(ControllerStyle));
                // There is one ControllerIcon per InputAction value, each with one sprite per
                // ControllerStyle value, so each action has an entry for each prompt style. The
                // sprites are only named, as the action followed by a space and the style.
                data.icons = Array.ConvertAll(actions, action => new ControllerIcon
                {
                    action = action,
                    sprites = Array.ConvertAll(styles, style => new ControllerSprite { controllerStyle = style, sprite = new Sprite { name = action + " " + style } }),
                });

                // The InputSystem component is added only after its prefabs and controller data
                // exist, and all its fields are filled before the callback ends.
                input = Add<InputSystem>("InputSystem", null);
                input.rewiredInputManagerPrefab = manager;
                input.rewiredEventSystemPrefab = module;
                input.controllerData = data;
                // The two fallback fonts are separate, newly created TMP_FontAsset instances that
                // differ only in name.
                input.fallbackFont = ScriptableObject.CreateInstance<TMP_FontAsset>();
                input.fallbackFont.name = "Fallback Font";
                input.fallbackFontShadowed = ScriptableObject.CreateInstance<TMP_FontAsset>();
                input.fallbackFontShadowed.name = "Fallback Font Shadowed";
            });
            return input;
        }

        // ----- MenuManager and its menu prefabs -----

        /// <summary>The MenuManager object with every menu prefab its fields name.</summary>
        public static MenuManager CreateMenuManager()
        {
            // As with CreateInputSystem, this local is filled inside the Batch callback and
            // returned after it.
            MenuManager manager = null;
            Engine.Batch(() =>
            {
                manager = Add<MenuManager>("MenuManager", null);
                // Each menu is built as a scene object and passed to MakePrefab, and the result
                // goes into the matching MenuManager field. The two difficulty prefabs share one
                // builder and differ only in the type that picks their confirm button.
                manager.pauseMenuPrefab = Engine.MakePrefab(PauseMenuPrefab());
                manager.optionsTabbedMenuPrefab = Engine.MakePrefab(OptionsPrefab());
                manager.codexPrefab = Engine.MakePrefab(CodexPrefab());
                manager.gameOverMenuPrefab = Engine.MakePrefab(GameOverPrefab());
                manager.chaptersMenuPrefab = Engine.MakePrefab(ChaptersPrefab());
                manager.selectDifficultyMenuPrefab = Engine.MakePrefab(DifficultyPrefab<SelectDifficultyMenu>("SelectDifficultyMenu"));
                manager.selectDifficultyMenuNewGamePrefab = Engine.MakePrefab(DifficultyPrefab<SelectDifficultyMenuNewGame>("SelectDifficultyMenuNewGame"));
            });
            return manager;
        }

        static PauseMenu PauseMenuPrefab()
        {
            PauseMenu menu = MenuRoot<PauseMenu>("PauseMenu");
            Transform t = menu.transform;
            // This menu takes its default selectable as a GameObject. Only Resume and Load
            // Checkpoint are kept in fields, and the other four buttons are reached only through
            // their click listeners.
            menu.defaultSelectable = Button("Resume", t, menu.OnResumePressed).gameObject;
            menu.loadCheckpointButton = Button("Load Checkpoint", t, menu.OnLoadLastCheckpointPressed);
            Button("Restart Level", t, menu.OnRestartLevelPressed);
            Button("Options", t, menu.OnOptionsPressed);
            Button("Codex", t, menu.OnCodexPressed);
            Button("Exit To Main Menu", t, menu.OnExitToMainMenuPressed);
            return menu;
        }

        static GameOverMenu GameOverPrefab()
        {
            GameOverMenu menu = MenuRoot<GameOverMenu>("GameOverMenu");
            Transform t = menu.transform;
            // The game-over menu has three buttons, and Load Checkpoint is its first selection.
            menu.defaultSelectable = Button("Load Checkpoint", t, menu.OnLoadLastCheckpointPressed).gameObject;
            Button("Restart Level", t, menu.OnRestartLevelPressed);
            Button("Exit To Main Menu", t, menu.OnExitToMainMenuPressed);
            return menu;
        }

        static OptionsTabbedMenu OptionsPrefab()
        {
            OptionsTabbedMenu menu = MenuRoot<OptionsTabbedMenu>("OptionsTabbedMenu");
            // The tab logic is a second component on the same root object, and the menu reaches it
            // through optionsTabs.
            OptionsTabs tabs = menu.gameObject.AddComponent<OptionsTabs>();
            menu.optionsTabs = tabs;
            Transform t = menu.transform;

            string[] tabNames = { "Gameplay", "Display", "Graphics", "Audio" };
            tabs.tabButtons = new RectTransform[tabNames.Length];
            tabs.tabPanels = new CanvasGroup[tabNames.Length];
            // Index i pairs tabButtons[i] with tabPanels[i], and that button calls TabChange(i).
            // For example, the Audio button calls TabChange(3) and goes with "Audio Panel".
            for (int i = 0; i < tabNames.Length; i++)
            {
                tabs.tabButtons[i] = (RectTransform)Button<Button, int>(tabNames[i], t, tabs.TabChange, i).transform;
                tabs.tabPanels[i] = Add<CanvasGroup>(tabNames[i] + " Panel", t);
            }
            // GetComponent fetches the Button on the object that owns the first tab's
            // RectTransform, so Gameplay is selected first.
            menu.defaultSelectable = tabs.tabButtons[0].GetComponent<Button>();

            // The four row selectables the panels share: selecting one tells the menu which row the
            // horizontal input changes.
            tabs.selectionRows = new GameObject[4];
            // Each panel below gets exactly four options, the same count as these rows, whose
            // optionID values run from 0 to 3.
            for (int i = 0; i < 4; i++)
            {
                Button row = Button<Button>("Row " + (i + 1), t);
                row.gameObject.AddComponent<OptionsSelectionRow>().optionID = i;
                tabs.selectionRows[i] = row.gameObject;
            }
            menu.firstOptionRow = tabs.selectionRows[0].GetComponent<Button>();

            // Panels are taken by index in tabNames order: 0 Gameplay, 1 Display, 2 Graphics, 3
            // Audio. Reordering tabNames would move these options onto other tabs.
            Transform gameplay = tabs.tabPanels[0].transform, display = tabs.tabPanels[1].transform,
                      graphics = tabs.tabPanels[2].transform, audio = tabs.tabPanels[3].transform;

            // An option shown as a slider stores its Slider, and the others store their value
            // text. Each option also gets a pair of arrow buttons that call the menu's change
            // method for it.
            menu.sensitivitySlider = Slider("Sensitivity", gameplay, 0.1f, 5f, false);
            Arrows("Sensitivity", gameplay, menu.ChangeSensitivity);
            menu.fieldOfViewSlider = Slider("Field Of View", gameplay, 60f, 90f, true);
            Arrows("Field Of View", gameplay, menu.ChangeFieldOfView);
            menu.crouchText = Text("Crouch Toggle", gameplay);
            Arrows("Crouch Toggle", gameplay, menu.ChangeToggleCrouch);
            menu.invertYText = Text("Invert Y", gameplay);
            Arrows("Invert Y", gameplay, menu.ChangeInvertYAxis);

            menu.languageText = Text("Language", display);
            // Language is the only option whose arrow buttons are kept, in languageButtons.
            menu.languageButtons = Arrows("Language", display, menu.ChangeLanguage);
            menu.resolutionText = Text("Resolution", display);
            Arrows("Resolution", display, menu.ChangeResolution);
            menu.displayModeText = Text("Display Mode", display);
            Arrows("Display Mode", display, menu.ChangeDisplayMode);
            menu.vsyncText = Text("VSync", display);
            Arrows("VSync", display, menu.ChangeVSync);

            menu.detailLevelText = Text("Detail Level", graphics);
            Arrows("Detail Level", graphics, menu.ChangeDetailLevel);
            menu.vignetteText = Text("Vignette", graphics);
            Arrows("Vignette", graphics, menu.ChangeVignette);
            menu.bloomText = Text("Bloom", graphics);
            Arrows("Bloom", graphics, menu.ChangeBloom);
            menu.ssaoText = Text("SSAO", graphics);
            Arrows("SSAO", graphics, menu.ChangeSSAO);

            menu.musicVolumeSlider = Slider("Music Volume", audio, 0f, 100f, true);
            Arrows("Music Volume", audio, menu.ChangeMusicVolume);
            menu.soundEffectsVolumeSlider = Slider("Sound Effects Volume", audio, 0f, 100f, true);
            Arrows("Sound Effects Volume", audio, menu.ChangeSoundEffectsVolume);
            menu.dialogueVolumeSlider = Slider("Dialogue Volume", audio, 0f, 100f, true);
            Arrows("Dialogue Volume", audio, menu.ChangeDialogueVolume);
            menu.banterVolumeSlider = Slider("Banter Volume", audio, 0f, 100f, true);
            Arrows("Banter Volume", audio, menu.ChangeBanterVolume);

            // Apply, Defaults and Back are children of the menu root, outside the four panels.
            Button("Apply", t, menu.ApplySettingsButton);
            Button("Defaults", t, menu.DefaultSettings);
            Button("Back", t, menu.OnBackPressed);
            return menu;
        }

        /// <summary>The "&lt;" and "&gt;" buttons of an option: "NAME -" calls change(-1), "NAME +" change(1).</summary>
        static Button[] Arrows(string name, Transform parent, UnityAction<int> change)
            => new[] { Button<Button, int>(name + " -", parent, change, -1), Button<Button, int>(name + " +", parent, change, 1) };

        static Codex CodexPrefab()
        {
            Codex menu = MenuRoot<Codex>("Codex");
            Transform t = menu.transform;
            menu.collectiblesText = Text("Collectibles Count", t);

            HiddenCollectible[] collectibles = (HiddenCollectible[])Enum.GetValues(typeof(HiddenCollectible));
            // There is one more button slot than there are collectibles. With N collectibles,
            // slots 0 to N-1 hold the collectible buttons in enum order and slot N holds Back,
            // while the pages array has exactly N entries.
            menu.codexButtons = new CodexButton[collectibles.Length + 1];
            menu.codexPages = new CodexPage[collectibles.Length];
            for (int i = 0; i < collectibles.Length; i++)
            {
                CodexButton button = Button<CodexButton>(collectibles[i].ToString(), t);
                // CodexButtonValue records which collectible this button stands for; the Back
                // button gets isBackButton set instead.
                button.gameObject.AddComponent<CodexButtonValue>().codexPage = collectibles[i];
                menu.codexButtons[i] = button;

                GameObject details = Node(collectibles[i] + " Details", t);
                details.SetActive(false);
                // Each page pairs a collectible with its details panel, which starts inactive, an
                // Image inside that panel, and a sprite named after the collectible followed by "
                // Unlocked".
                menu.codexPages[i] = new CodexPage
                {
                    name = collectibles[i],
                    detailsPanel = details,
                    image = Add<Image>("Image", details.transform),
                    unlockedImage = new Sprite { name = collectibles[i] + " Unlocked" },
                };
            }
            CodexButton back = Button<CodexButton>("Back", t, menu.OnBackPressed);
            back.gameObject.AddComponent<CodexButtonValue>().isBackButton = true;
            menu.codexButtons[collectibles.Length] = back;
            // Slot 0 is the first collectible. If HiddenCollectible had no values, slot 0 would be
            // Back.
            menu.defaultSelectable = menu.codexButtons[0];
            return menu;
        }

        static ChaptersMenu ChaptersPrefab()
        {
            ChaptersMenu menu = MenuRoot<ChaptersMenu>("ChaptersMenu");
            ChaptersMenuScroll scroll = menu.gameObject.AddComponent<ChaptersMenuScroll>();
            Transform t = menu.transform;
            scroll.chaptersMenu = menu;

            RectTransform list = Add<RectTransform>("Chapter List", t);
            // The list is 3000 by 600 units, and the chapter buttons below are parented to it, not
            // to the menu root.
            list.sizeDelta = new Vector2(3000f, 600f);
            scroll.masterChapterMenu = list;
            scroll.scrollbar = Add<Scrollbar>("Scrollbar", t);

            scroll.chapterButtons = new ChaptersButton[ChapterScenes.Length];
            for (int i = 0; i < ChapterScenes.Length; i++)
            {
                // Each chapter button passes its own scene name to SelectScene, so the first calls
                // SelectScene(Scenes.Level) and the second SelectScene("OfficeScene").
                ChaptersButton button = Button<ChaptersButton, string>(ChapterScenes[i], list, menu.SelectScene, ChapterScenes[i]);
                Chapter chapter = button.gameObject.AddComponent<Chapter>();
                chapter.sceneName = ChapterScenes[i];
                chapter.button = button;
                chapter.lockGameObject = Node("Lock", button.transform);
                chapter.spyscorePanel = Node("SpyScore Panel", button.transform);
                // The SpyScore panel starts hidden, and the Lock object is left active.
                chapter.spyscorePanel.SetActive(false);
                chapter.spycore = Text("SpyScore", chapter.spyscorePanel.transform);
                scroll.chapterButtons[i] = button;
                // scroll.chapterButtons and menu.chapters are filled in the same loop, so index i
                // refers to the same chapter in both.
                menu.chapters.Add(chapter);
            }

            scroll.btnBack = Button<ButtonWithSelectedData>("Back", t, menu.OnBackPressed);
            scroll.btnStartChapter = Button<ButtonWithSelectedData>("Start Chapter", t, menu.OnPlayMissionPressed);
            // The Start Chapter button is stored twice, once on the scroll component and once on
            // the menu.
            menu.startChapterButton = scroll.btnStartChapter;
            scroll.btnSelectDifficulty = Button<ButtonWithSelectedData>("Select Difficulty", t, menu.OnSelectDifficultyPressed);

            menu.localizationKeyDifficultyCasual = "Menu.Casual";
            menu.localizationKeyDifficultyNormal = "Menu.Normal";
            menu.localizationKeyDifficultySuperspy = "Menu.Superspy";
            menu.difficultyButtonLocalize = Text("Difficulty", scroll.btnSelectDifficulty.transform).gameObject.AddComponent<LocalizeTextMeshProText>();
            // The difficulty button's text starts on the Normal key, which is one of the three
            // keys set just above.
            menu.difficultyButtonLocalize.localizationKey = menu.localizationKeyDifficultyNormal;

            ChapterMenuCollectiblesCounter counter = Add<ChapterMenuCollectiblesCounter>("Collectibles Counter", t);
            // The counter's text field is private, so it is set by reflection through SetField.
            SetField(counter, "collectiblesText", Text("Collectibles Count", counter.transform));
            return menu;
        }

        /// <summary>The difficulty menu: the chapter version applies and closes, the new-game version starts the
        /// game.</summary>
        static T DifficultyPrefab<T>(string name) where T : SelectDifficultyMenu
        {
            T menu = MenuRoot<T>(name);
            Transform t = menu.transform;
            string[] names = { "Casual", "Normal", "Superspy" };
            menu.buttons = new ButtonWithSelectedData[names.Length];
            menu.difficultyDescriptions = new GameObject[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                // Button i calls SelectDifficulty(i), so Casual, Normal and Superspy pass 0, 1 and
                // 2. Description i belongs to the same difficulty, and all the descriptions start
                // hidden.
                menu.buttons[i] = Button<ButtonWithSelectedData, int>(names[i], t, menu.SelectDifficulty, i);
                menu.difficultyDescriptions[i] = Node(names[i] + " Description", t);
                menu.difficultyDescriptions[i].SetActive(false);
            }
            // The check is on the runtime type, so only the new-game variant gets Start wired to
            // StartNewGame. A plain SelectDifficultyMenu gets Apply wired to ApplyAndClose.
            if (menu is SelectDifficultyMenuNewGame) Button("Start", t, menu.StartNewGame);
            else Button("Apply", t, menu.ApplyAndClose);
            Button("Back", t, menu.OnBackPressed);
            return menu;
        }
    }
}
