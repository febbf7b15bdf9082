// The menus, run through the example's scenes: start and main menu, new game, continue, chapter select.
using System.IO;
using System.Linq;
using Assets.SimpleLocalization;
using Example;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Loads the menu scene and lets the engine run for one second, so that the scene's start-up
    /// code (saved settings, the Continue button's state) has run before a test checks anything.
    /// </summary>
    static void StartGame()
    {
        SceneManager.LoadScene(Scenes.Menu);
        Engine.Run(1f);
    }

    /// <summary>
    /// The assertion fails the test with the button's name if no interactable button of that name
    /// took the click; the half second after it lets the click take effect (a menu opening or a
    /// scene change) before the next check.
    /// </summary>
    static void Click(string button)
    {
        Assert.True(Scenes.Click(button), "no interactable button " + button);
        Engine.Run(0.5f);
    }

    static string ActiveScene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Single throws on no match and on more than one match, so a missing button or two buttons
    /// with the same name both fail the test.
    /// </summary>
    static Button FindButton(string name) => Object.FindObjectsOfType<Button>().Single(b => b.name == name);

    [Fact]
    public void StartAppliesSavedSettingsAndMainMenuOpensAndClosesItsMenus()
    {
        // Starting from the defaults leaves only these four fields different, and saving before
        // StartGame means the menu has to read them at start-up.
        SettingsData saved = SettingsSerialization.GetDefaultSettings();
        saved.language = "German";
        saved.detailLevel = 3;
        saved.vsync = true;
        saved.musicVolume = 50;
        SettingsSerialization.SaveSettingsData(saved);

        StartGame();
        Assert.Equal("German", LocalizationManager.Language);
        Assert.Equal(3, QualitySettings.GetQualityLevel());
        Assert.Equal(1, QualitySettings.vSyncCount);
        Assert.True(Resources.Load<AudioMixer>("AudioMixer").GetFloat("musicVolume", out float music));
        // A saved music volume of 50 must reach the mixer's musicVolume parameter as -20, compared
        // to three decimal places.
        Assert.Equal(-20f, music, 3);
        // No NextLevel is stored yet, so Continue starts disabled; the end of the test stores one
        // and checks that it becomes enabled.
        Assert.False(MainMenu.Instance.loadGameButton.interactable);

        Click("Options");
        Assert.NotNull(Menu<OptionsTabbedMenu>.Instance);
        Press("Back", 0.5f);
        Assert.Null(Menu<OptionsTabbedMenu>.Instance);
        Click("Codex");
        Assert.NotNull(Menu<Codex>.Instance);
        Press("Back", 0.5f);
        Assert.Null(Menu<Codex>.Instance);
        // Closing the codex hands the selection back to the button that opened it.
        Assert.Same(FindButton("Codex").gameObject, EventSystem.current.currentSelectedGameObject);
        Click("Chapters");
        Assert.NotNull(Menu<ChaptersMenu>.Instance);
        Press("Back", 0.5f);
        Assert.Null(Menu<ChaptersMenu>.Instance);
        // No error may be logged during the whole round of opening and closing the menus.
        Assert.Empty(Debug.errors);

        PlayerPrefs.SetString("NextLevel", Scenes.Level);
        StartGame();
        Assert.True(MainMenu.Instance.loadGameButton.interactable);
    }

    [Fact]
    public void NewGameStoresTheChosenDifficultyAndGoesThroughTheCutsceneToTheFirstLevel()
    {
        // A leftover save of the first level, which starting a new game must delete.
        string oldSave = Path.Combine(dataPath, Scenes.Level + "_save.json");
        File.WriteAllText(oldSave, "{}");
        StartGame();
        Click("New Game");
        Assert.IsType<SelectDifficultyMenuNewGame>(Menu<SelectDifficultyMenu>.Instance);

        // The Superspy button stands for Difficulty.Hard, which is stored in PlayerPrefs as the
        // integer 2.
        Click("Superspy");
        Click("Start");
        Assert.Equal(Difficulty.Hard, DifficultyHelper.GetDifficulty());
        Assert.Equal(2, PlayerPrefs.GetInt("Difficulty"));
        Assert.Equal(Scenes.NewGame, ActiveScene);
        Assert.False(File.Exists(oldSave));
        Assert.True(LevelProgressSerialization.GetLevelProgressData().levelProgressData.Single(p => p.levelName == Scenes.Level).unlocked);
        // Half a second into the new-game scene, the first subtitle of the cutscene is on screen.
        Engine.Run(0.5f);
        Assert.Equal("The night train leaves the city at midnight.", Object.FindObjectOfType<SubtitleDisplayer>().Text.text);

        // The cutscene must hand over to the level by itself within ten seconds.
        Engine.RunUntil(() => ActiveScene == Scenes.Level, 10f);
    }

    [Fact]
    public void NewGameWritesOverAPartlyWrittenProgressFileAndUnlocksTheTrain()
    {
        string progress = Path.Combine(dataPath, "progress.json");
        // The progress file breaks off in the middle of its second record, so it is not valid
        // JSON; a new game must still leave readable progress with the train level unlocked.
        const string partlyWritten = "{\"levelProgressData\":[{\"levelName\":\"TrainScene\",\"unlocked\":true},{\"levelName\":\"OfficeSc";
        File.WriteAllText(progress, partlyWritten);
        StartGame();
        Click("New Game");
        Click("Normal");
        Click("Start");
        Assert.Equal(Scenes.NewGame, ActiveScene);
        Assert.True(LevelProgressSerialization.GetLevelProgressData().levelProgressData.Single(p => p.levelName == Scenes.Level).unlocked);
    }

    [Fact]
    public void ContinueLoadsTheSavedLevelThroughTheLoadingScreen()
    {
        PlayerPrefs.SetString("NextLevel", Scenes.Level);
        StartGame();
        Click("Continue");
        // Continue goes through the loading scene and passes the level's name on in the
        // SceneToLoad preference.
        Assert.Equal(Scenes.Loading, ActiveScene);
        Assert.Equal(Scenes.Level, PlayerPrefs.GetString("SceneToLoad"));

        LoadingScene loading = Object.FindObjectOfType<LoadingScene>();
        Engine.RunUntil(() => loading.loadingReadyText.activeInHierarchy, 10f);
        Assert.False(loading.loadingPanel.activeSelf);
        Assert.True(GameObject.Find(Scenes.Level + " Screen").activeSelf);
        // After the ready text appears, a further second passes without the level opening: the
        // loading scene waits for Select.
        Engine.Run(1f);
        Assert.Equal(Scenes.Loading, ActiveScene);

        Scenes.Press("Select");
        Engine.RunUntil(() => ActiveScene == Scenes.Level, 10f);
    }

    [Fact]
    public void ChapterSelectShowsProgressAndStartsAnUnlockedChapterWithoutOldSaves()
    {
        // The train level is unlocked and cleared with a best score of 96; the chapter's score
        // text must contain " SS<".
        LevelProgressSerialization.UnlockLevel(Scenes.Level);
        LevelProgressSerialization.ClearLevel(Scenes.Level);
        LevelProgressSerialization.BestScore(Scenes.Level, 96f);
        // Saves for both levels: starting the chapter deletes all of them, not only the chosen
        // chapter's save.
        string[] saves = { "TrainScene_save.json", "OfficeScene_save.json" };
        foreach (string save in saves) File.WriteAllText(Path.Combine(dataPath, save), "{}");

        StartGame();
        Click("Chapters");
        Chapter train = Menu<ChaptersMenu>.Instance.chapters.Single(c => c.sceneName == Scenes.Level);
        Chapter office = Menu<ChaptersMenu>.Instance.chapters.Single(c => c.sceneName == "OfficeScene");
        Assert.True(train.button.interactable);
        Assert.False(train.lockGameObject.activeSelf);
        Assert.True(train.spyscorePanel.activeSelf);
        Assert.Contains(" SS<", train.spycore.text);
        Assert.False(office.button.interactable);
        Assert.True(office.lockGameObject.activeSelf);
        // Start Chapter stays disabled until a chapter is chosen.
        Assert.False(FindButton("Start Chapter").interactable);

        Click(Scenes.Level);
        Click("Start Chapter");
        Assert.Equal(Scenes.Loading, ActiveScene);
        Assert.DoesNotContain(saves, save => File.Exists(Path.Combine(dataPath, save)));

        Engine.RunUntil(() => Object.FindObjectOfType<LoadingScene>().loadingReadyText.activeInHierarchy, 10f);
        Scenes.Press("Select");
        Engine.RunUntil(() => ActiveScene == Scenes.Level, 10f);
    }

    [Fact]
    public void LevelProgressUnlocksAndKeepsOnlyImprovedBestTimeAndScore()
    {
        // With no progress stored, the data is null instead of an empty list.
        Assert.Null(LevelProgressSerialization.GetLevelProgressData());
        LevelProgressSerialization.UnlockLevel("OfficeScene");
        // A second unlock adds no duplicate entry. BestTime keeps the lower value (300 over 400),
        // BestScore keeps the higher one (80 over 70), and a score for a level that was never
        // unlocked adds no entry, which Single checks.
        LevelProgressSerialization.UnlockLevel("OfficeScene");
        LevelProgressSerialization.BestTime("OfficeScene", 300f);
        LevelProgressSerialization.BestTime("OfficeScene", 400f);
        LevelProgressSerialization.BestScore("OfficeScene", 80f);
        LevelProgressSerialization.BestScore("OfficeScene", 70f);
        LevelProgressSerialization.BestScore("TrainScene", 90f);

        LevelProgress office = LevelProgressSerialization.GetLevelProgressData().levelProgressData.Single();
        Assert.Equal("OfficeScene", office.levelName);
        Assert.True(office.unlocked);
        Assert.False(office.cleared);
        Assert.Equal(300f, office.bestTime);
        Assert.Equal(80f, office.bestScore);
    }

    [Fact]
    public void CreditsScrollAndGoBackToTheMainMenuAtTheirEndOrOnBack()
    {
        StartGame();
        Click("Credits");
        Assert.Equal(Scenes.Credits, ActiveScene);
        Vector3 start = CreditsScroller.instance.credits.localPosition;
        Engine.Run(1f);
        Assert.True(CreditsScroller.instance.credits.localPosition.y > start.y);

        Press("Back", 0.5f);
        Assert.Equal(Scenes.Menu, ActiveScene);
        // A destroyed Unity object converts to false, so this checks that the scroller went away
        // with the credits scene.
        Assert.False(CreditsScroller.instance, "the credits are gone");

        Click("Credits");
        // Without Back the credits must return to the menu on their own; the limit is 3000/60 + 2,
        // which is 52 simulated seconds.
        Engine.RunUntil(() => ActiveScene == Scenes.Menu, 3000f / 60f + 2f);
    }
}
