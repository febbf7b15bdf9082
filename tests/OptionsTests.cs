// The options, the codex, Steam achievements and input devices, driven through the example's menu and level scenes.
using System;
using System.IO;
using System.Linq;
using Assets.SimpleLocalization;
using Example;
using Newtonsoft.Json;
using Rewired;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class OptionsTests : GameTest
{
    /// <summary>
    /// Runs one second of game time after the load, so the menu's buttons exist and can be clicked
    /// before any test clicks them.
    /// </summary>
    static void StartMenu()
    {
        SceneManager.LoadScene(Scenes.Menu);
        Engine.Run(1f);
    }

    /// <summary>The program quits and starts again with the same saved data.</summary>
    void Restart()
    {
        // Passing the same dataPath is what carries the settings, PlayerPrefs and other saved
        // files into the new run. The scenes are registered again afterwards for that run.
        Engine.Reset(dataPath);
        Scenes.Register();
    }

    static void Click(string button, float wait = 0.2f)
    {
        // Fails with the button's name when nothing interactable carries that label. Otherwise it
        // waits `wait` seconds, 0.2 by default, so the click's effect has happened before the next
        // step.
        Assert.True(Scenes.Click(button), "no interactable button " + button);
        Engine.Run(wait);
    }

    /// <summary>A tab of the options menu: its panel fades in within half a second.</summary>
    static void Tab(string tab) => Click(tab, 0.6f);

    static SettingsData Saved(Action<SettingsData> change)
    {
        // Starts from the defaults and applies only the requested changes before writing the file.
        // `Saved(s => { })` therefore writes plain defaults, and the returned object is what was
        // written.
        SettingsData settings = SettingsSerialization.GetDefaultSettings();
        change(settings);
        SettingsSerialization.SaveSettingsData(settings);
        return settings;
    }

    /// <summary>A second language, as a workshop item brings one, with the level HUD's ammo header.</summary>
    void AddWorkshopLanguage(string name)
    {
        // The folder's name is the language name the tests later expect back, as in "Testish". The
        // table needs the `Key,Text` header, and it carries the keys the menus and the HUD look
        // up.
        string folder = Path.Combine(dataPath, "workshop", name);
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, LocalizationManager.TableFileName), "Key,Text\nMenu.On,Ohn\nMenu.Off,Ohff\nMenu.Ammo,Ahmmo\n");
        // The workshop root is registered, not the language folder, so every language folder under
        // it is found.
        LocalizationManager.AddWorkshopPath(Path.Combine(dataPath, "workshop"));
    }

    static float MixerVolume(string name)
    {
        // `AudioMixer.GetFloat` returns false when the mixer has no exposed parameter of that
        // name, so a renamed parameter fails here rather than reading zero.
        Assert.True(Resources.Load<AudioMixer>("AudioMixer").GetFloat(name, out float value));
        return value;
    }

    // ----- Options -----

    [Fact]
    public void OptionsChangedInTheLevelAreSavedAndAppliedOnApply()
    {
        // Gives the Language row a second language to step to.
        AddWorkshopLanguage("Testish");
        // Starts windowed so that the Display Mode change below shows up in
        // `Screen.fullScreenMode`.
        Screen.SetResolution(1920, 1080, FullScreenMode.Windowed);
        Saved(s => { });
        StartLevel(waitForPlayer: false);
        Scenes.Press("Pause");
        Engine.Run(0.2f);
        Click("Options");
        OptionsTabbedMenu menu = Menu<OptionsTabbedMenu>.Instance;

        // Gameplay: with the first row selected, the stick held right raises the sensitivity step by step.
        Click("Row 1");
        ReInput.SetAxis("Menu Horizontal", 1f);
        Engine.Run(0.5f);
        ReInput.SetAxis("Menu Horizontal", 0f);
        Engine.Step();
        float sensitivity = menu.sensitivitySlider.value;
        // Only a range is checked because the number of steps depends on frame timing. The value
        // actually read is reused below as the expected saved and applied sensitivity.
        Assert.InRange(sensitivity, 1.03f, 1.15f);
        Click("Invert Y +");
        // Setting the slider's value directly is how a mouse drag reaches it.
        menu.fieldOfViewSlider.value = 75f;  // dragged with the mouse
        Scenes.Press("Next Tab");
        Engine.Run(0.6f);
        // `Next Tab` moves from tab 0 to tab 1, which holds the Language, Display Mode and VSync
        // rows clicked next.
        Assert.Equal(1, menu.activeTab);
        Click("Language +");
        Click("Display Mode +");
        Click("VSync +");
        Tab("Graphics");
        // Vignette + turns the vignette off, so the saved value below is false.
        Click("Vignette +");
        Tab("Audio");
        menu.musicVolumeSlider.value = 50f;
        // Before Apply nothing is applied yet. `invertY` and the language keep their old values
        // while the menu holds the pending changes.
        Assert.False(GameManager.instance.invertY);
        Assert.Equal("English", LocalizationManager.Language);

        // Apply closes the options menu and returns to the still-open pause menu.
        Click("Apply");
        Assert.Null(Menu<OptionsTabbedMenu>.Instance);
        Assert.True(PauseMenu.Instance.gameObject.activeInHierarchy);
        SettingsData saved = SettingsSerialization.GetSettingsData();
        // One tuple comparison, so a mismatch reports every saved field at once.
        Assert.Equal((sensitivity, 75f, true, "Testish", 1, true, false, 50f),
            (saved.sensitivity, saved.fieldOfView, saved.invertY, saved.language, saved.displayMode, saved.vsync, saved.vignette, saved.musicVolume));
        Assert.Equal("Testish", LocalizationManager.Language);
        Assert.Equal(FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);
        Assert.Equal(1, QualitySettings.vSyncCount);
        // A music volume of 50 lands at -20 dB in the mixer, checked to three decimals. The
        // defaults test shows that 100 lands at 0 dB.
        Assert.Equal(-20f, MixerVolume("musicVolume"), 3);
        Assert.Equal((sensitivity, 75f, true), (GameManager.instance.sensitivity, GameManager.instance.fov, GameManager.instance.invertY));
        // Only volumes that have a profile are checked. `NotEmpty` keeps `Assert.All` from passing
        // vacuously on an empty array.
        PostProcessVolume[] volumes = Object.FindObjectsOfType<PostProcessVolume>().Where(v => v.profile).ToArray();
        Assert.NotEmpty(volumes);
        Assert.All(volumes, v => Assert.False(v.profile.GetSetting<Vignette>().enabled.value));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ResolutionDisplayModeAndDetailRowsStepFromTheSavedValue()
    {
        // Saves values other than the defaults, so each row's step can be traced from the saved
        // value: 1600×900, display mode 2 and detail level 3.
        Saved(s => { s.resolutionWidth = 1600; s.resolutionHeight = 900; s.displayMode = 2; s.detailLevel = 3; });
        StartMenu();
        Click("Options");
        Tab("Display");
        // One step up from the saved 1600×900 gives 1920×1080. A row that started from the
        // defaults would give something else.
        Click("Resolution +");
        // Display mode steps past its last index, from 2, and wraps to 0, which the assertions
        // below show to be Windowed.
        Click("Display Mode +");
        Tab("Graphics");
        // Detail level 3 steps down to 2, which becomes the QualitySettings level.
        Click("Detail Level -");
        Click("Apply");

        SettingsData saved = SettingsSerialization.GetSettingsData();
        Assert.Equal((1920, 1080, 0, 2), (saved.resolutionWidth, saved.resolutionHeight, saved.displayMode, saved.detailLevel));
        Assert.Equal((1920, 1080, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
        Assert.Equal(2, QualitySettings.GetQualityLevel());
    }

    [Fact]
    public void DefaultsAreSavedAndApplied()
    {
        AddWorkshopLanguage("Testish");
        // Every value saved here differs from a default, so the assertions below prove that the
        // Defaults button replaced each one.
        Saved(s => { s.language = "Testish"; s.detailLevel = 2; s.vsync = true; s.musicVolume = 50; });
        StartMenu();
        // The saved workshop language is already applied when the menu scene starts.
        Assert.Equal("Testish", LocalizationManager.Language);
        Click("Options");
        // Defaults closes the menu straight away and saves and applies the defaults: English,
        // detail 5, vsync off and music 100 (0 dB).
        Click("Defaults");

        Assert.Null(Menu<OptionsTabbedMenu>.Instance);
        SettingsData saved = SettingsSerialization.GetSettingsData();
        Assert.Equal(("English", 5, false, 100f), (saved.language, saved.detailLevel, saved.vsync, saved.musicVolume));
        Assert.Equal("English", LocalizationManager.Language);
        Assert.Equal(5, QualitySettings.GetQualityLevel());
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(0f, MixerVolume("musicVolume"), 3);
    }

    [Fact]
    public void AMissingSavedLanguageBecomesEnglishAndKeepsTheOtherSavedOptions()
    {
        // "Testish" is saved, but no workshop folder is added for it in this test, so the saved
        // language cannot be found.
        Saved(s => { s.language = "Testish"; s.sensitivity = 2f; s.fieldOfView = 75f; s.musicVolume = 50f; });
        StartMenu();
        Click("Options");
        SettingsData saved = SettingsSerialization.GetSettingsData();
        // Once the options menu is open, the file holds English, and the other three saved values
        // survive unchanged.
        Assert.Equal(("English", 2f, 75f, 50f), (saved.language, saved.sensitivity, saved.fieldOfView, saved.musicVolume));
        Assert.Equal("English", LocalizationManager.Language);
    }

    [Fact]
    public void LanguageSavedAsAnIndexBecomesEnglishAndAFirstStartHasNoSettingsYet()
    {
        // No settings file has been saved yet at this point. The converter must still run without
        // a NullReferenceException and leave English in the file.
        Make<ConvertSettingsLanguageToString>("Convert");
        Engine.Step();
        Assert.DoesNotContain(Debug.errors, e => e.Contains(nameof(NullReferenceException)));
        Assert.Equal("English", SettingsSerialization.Read().language);

        // A language saved as an index string, here "2", is converted to English as well.
        Saved(s => s.language = "2");
        Make<ConvertSettingsLanguageToString>("Convert");
        Engine.Step();
        Assert.Equal("English", SettingsSerialization.Read().language);
    }

    // ----- Codex -----

    [Fact]
    public void CodexCountsTheUnlockedCollectiblesAndShowsTheirPages()
    {
        var found = new CollectibleData();
        found.hiddenCollectibleData.AddRange(new[] { HiddenCollectible.VHSTape, HiddenCollectible.Snowglobe });
        // The collectibles file is written directly with two unlocked collectibles, VHSTape and
        // Snowglobe.
        File.WriteAllText(Path.Combine(dataPath, "collectibles.json"), JsonConvert.SerializeObject(found));
        // A fresh program has no cached read of collectibles.json (Engine.Reset does not clear the game's statics).
        SetStaticField(typeof(CollectibleSerialization), "collectibleDataCache", null);
        Saved(s => { });
        StartMenu();
        Click("Codex");
        Codex codex = Menu<Codex>.Instance;
        // The first number is the two collectibles written above.
        Assert.Equal("2/11", codex.collectiblesText.text);
        // `Single` fails unless each collectible has exactly one page.
        CodexPage Page(HiddenCollectible c) => codex.codexPages.Single(p => p.name == c);
        // `Assert.Same` checks that an unlocked page shows that page's own unlocked sprite
        // instance.
        Assert.Same(Page(HiddenCollectible.VHSTape).unlockedImage, Page(HiddenCollectible.VHSTape).image.sprite);
        Assert.Same(Page(HiddenCollectible.Snowglobe).unlockedImage, Page(HiddenCollectible.Snowglobe).image.sprite);
        // A locked page shows no sprite at all.
        Assert.Null(Page(HiddenCollectible.DrinkingBird).image.sprite);
        // VHSTape's details panel is already open when the codex opens.
        Assert.True(Page(HiddenCollectible.VHSTape).detailsPanel.activeSelf);

        Click(nameof(HiddenCollectible.Snowglobe));
        // Clicking Snowglobe leaves its details panel as the only one active.
        Assert.Equal(new[] { HiddenCollectible.Snowglobe }, codex.codexPages.Where(p => p.detailsPanel.activeSelf).Select(p => p.name));
        // Back closes the codex.
        Click("Back");
        Assert.Null(Menu<Codex>.Instance);
        Assert.Empty(Debug.errors);
    }

    // ----- Steam achievements -----

    [Fact]
    public void FinishingTheLastLevelUnlocksTheDifficultyAchievementsUpToTheLowestDifficultyPlayed()
    {
        // Every other level was finished before, on Superspy; the train is played on Normal.
        DifficultyHelper.SetDifficulty(Difficulty.Hard);
        // The loop covers levels 1 to 9 and leaves out levels 0 and 10.
        for (int level = 1; level < 10; level++) DifficultySerialization.LevelFinished(level);
        DifficultyHelper.SetDifficulty(Difficulty.Normal);
        Saved(s => { });
        StartMenu();
        SteamworksManager steam = SteamworksManager.Instance;
        // Before the train is finished, no difficulty achievement is unlocked.
        Assert.False(steam.AchievementIsUnlocked("DIFFICULTY_EASY"));

        StartLevel(waitForPlayer: false);
        // The SteamworksManager from the menu survives the load into the level.
        Assert.Same(steam, SteamworksManager.Instance);
        // The level's finish is triggered directly on the TrainManager, not by playing it through.
        TrainManager.instance.LevelFinished();
        // The lowest difficulty played is now Normal, so EASY and MEDIUM unlock. HARD stays locked
        // even though nine levels were finished on Hard.
        Assert.Equal((true, true, false), (steam.AchievementIsUnlocked("DIFFICULTY_EASY"),
            steam.AchievementIsUnlocked("DIFFICULTY_MEDIUM"), steam.AchievementIsUnlocked("DIFFICULTY_HARD")));

        // Back in the menu, the scene's own SteamworksManager gives way to the one kept.
        StartMenu();
        // `Single` also proves that exactly one SteamworksManager remains in the menu.
        Assert.Same(steam, Object.FindObjectsOfType<SteamworksManager>().Single());
        Assert.True(steam.AchievementIsUnlocked("DIFFICULTY_MEDIUM"));
        Assert.Empty(Debug.errors);

        // The next start has a new Steam client; UnlockDifficultyAchievements unlocks them from difficulty.json.
        Restart();
        StartMenu();
        // The new client starts without the earlier unlocks.
        Assert.False(SteamworksManager.Instance.AchievementIsUnlocked("DIFFICULTY_MEDIUM"));
        Make<UnlockDifficultyAchievements>("UnlockDifficultyAchievements");
        Engine.Step();
        Assert.True(SteamworksManager.Instance.AchievementIsUnlocked("DIFFICULTY_MEDIUM"));
        // Unlocking from the saved difficulties gives the same result as before: up to MEDIUM, not
        // HARD.
        Assert.False(SteamworksManager.Instance.AchievementIsUnlocked("DIFFICULTY_HARD"));
        Assert.Empty(Debug.errors);
    }

    // ----- Input devices and prompts -----

    static readonly Guid DualShock = new Guid("cd9718bf-a87a-44bc-8716-60a0def28a9f");

    static void UseDevice(ControllerType type, Guid guid = default)
    {
        // The guid tells which pad it is, for example DualShock. It is left at default for the
        // keyboard. Pressing Select afterwards gives the input system activity to react to within
        // 0.1 s.
        ReInput.SetLastActiveController(type, guid);
        Scenes.Press("Select");
        Engine.Run(0.1f);
    }

    [Fact]
    public void SwitchingToAPadShowsItsPromptsAndLocksTheCursorInTheMenu()
    {
        Saved(s => { });
        StartMenu();
        GetKeyPromptIcon prompt = null;
        ShowCorrectControls controls = null;
        // The prompt and the controls get their fields inside the batch. The Step below is their
        // first update with those fields set.
        Engine.Batch(() =>
        {
            prompt = new GameObject("Interact Prompt").AddComponent<GetKeyPromptIcon>();
            prompt.action = InputAction.Interact;
            // The prompt writes its chosen sprite into this Image, and the test reads the sprite's
            // name.
            prompt.targetImage = prompt.gameObject.AddComponent<UnityEngine.UI.Image>();
            controls = new GameObject("Controls").AddComponent<ShowCorrectControls>();
            GameObject Image(string name)
            {
                var image = new GameObject(name);
                // Passing false keeps each image at its local origin under the controls object.
                image.transform.SetParent(controls.transform, false);
                return image;
            }
            controls.imageKeyboard = Image("Keyboard");
            controls.imageXbox = Image("Xbox");
            controls.imagePlayStation = Image("PlayStation");
            controls.imageNintendo = Image("Nintendo");
        });
        Engine.Step();
        GameObject[] images = { controls.imageKeyboard, controls.imageXbox, controls.imagePlayStation, controls.imageNintendo };
        // Default input is keyboard: keyboard sprite, keyboard image only, cursor free and
        // visible.
        Assert.Equal("Interact Keyboard", prompt.targetImage.sprite.name);
        Assert.Equal(new[] { true, false, false, false }, images.Select(i => i.activeSelf));
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));

        // The DualShock guid selects the PlayStation style. The choice is stored in PlayerPrefs,
        // the PlayStation image is the only one shown, and the cursor is locked and hidden.
        UseDevice(ControllerType.Joystick, DualShock);
        Assert.True(InputSystem.instance.usingController);
        Assert.Equal(1, PlayerPrefs.GetInt("UsingController"));
        Assert.Equal("Interact Playstation", prompt.targetImage.sprite.name);
        Assert.Equal(new[] { false, false, true, false }, images.Select(i => i.activeSelf));
        Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));

        // Switching back to the keyboard restores the keyboard prompt and frees the cursor again.
        UseDevice(ControllerType.Keyboard);
        Assert.False(InputSystem.instance.usingController);
        Assert.Equal("Interact Keyboard", prompt.targetImage.sprite.name);
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ThePadAndItsPromptStyleAreRestoredOnTheNextStart()
    {
        Saved(s => { });
        StartMenu();
        // The pad choice is written to PlayerPrefs, and Restart keeps the data folder, so both the
        // pad and its PlayStation style come back on the next start.
        UseDevice(ControllerType.Joystick, DualShock);
        Restart();
        StartMenu();
        Assert.True(InputSystem.instance.usingController);
        Assert.Equal(ControllerStyle.Playstation, InputSystem.instance.currentControllerStyle);
    }
}
