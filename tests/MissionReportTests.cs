// Mission end and report: the train's end (eavesdrop, hide, TrainManager's hand-off) through
// Manager.LevelFinished and MissionReportTracker into the example's MissionReportScene, whose MissionReportCanvas
// shows the run, ranks it (SpyRankCalculator) and records progress, best scores and the finished difficulty.
using System;
using System.IO;
using System.Linq;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The game run from its menu into the example's level (GameTest.StartLevel), and what its tests add to
/// the level, as a level scene would hold it.</summary>
static class GameFromMenu
{
    /// <summary>The title screen first: it starts Steam, which stays for the whole program.</summary>
    public static void StartGame()
    {
        SceneManager.LoadScene(Scenes.Menu);
        // One second of frames lets the menu scene's start-up run before a test loads the next
        // scene, so the Steam manager exists for the level and report that follow.
        Engine.Run(1f);
    }

    /// <summary>The player steps into a trigger, and physics tells it.</summary>
    public static void Enter(Component trigger) => GameTest.Carry(Player.instance, trigger);

    /// <summary>
    /// This reads the Steam manager that StartGame brought up, so only tests that ran StartGame
    /// first can call it.
    /// </summary>
    public static bool AchievementUnlocked(string id) => SteamworksManager.Instance.AchievementIsUnlocked(id);

    /// <summary>What the player looks at from the start, in reach: 1.8 m ahead of the eyes.</summary>
    public static readonly Vector3 InReach = new Vector3(0, 1.6f, 1.8f);

    /// <summary>
    /// The tests poll this name to see where a fade or a button click has led.
    /// </summary>
    public static string ActiveScene => SceneManager.GetActiveScene().name;
}

/// <summary>
/// The constructor runs before every test, so each scene that reads the settings file finds default
/// settings on disk.
/// </summary>
public class MissionReportTests : GameTest
{
    /// <summary>The game has been started before: its settings file exists.</summary>
    public MissionReportTests() => SettingsSerialization.SaveSettingsData(SettingsSerialization.GetDefaultSettings());

    /// <summary>
    /// These three fields stay null until TrainEnd runs, so Eavesdrop and the hide checks must come
    /// after it.
    /// </summary>
    PlayerTriggerEvent eavesdropTrigger;
    PlayerTriggerEvent hideTrigger;
    TrainCheckpoint checkpoint;

    /// <summary>The train's end as the level holds it: the eavesdrop spot, the hiding place that the eavesdrop opens,
    /// and the checkpoint before them; the last carriages, out of the guard's sight.</summary>
    void TrainEnd()
    {
        // GameObject.Find sees only active objects in loaded scenes, so TrainEnd must follow
        // StartLevel.
        eavesdropTrigger = GameObject.Find("EavesdropPosition").GetComponent<PlayerTriggerEvent>();
        // The hide trigger starts inactive, so it is reached through TrainManager's reference
        // rather than by a name search, which would miss it.
        hideTrigger = TrainManager.instance.hideCompleteTrigger.GetComponent<PlayerTriggerEvent>();
        checkpoint = Object.FindObjectOfType<TrainCheckpoint>();
    }

    /// <summary>The player walks to the eavesdrop spot.</summary>
    void Eavesdrop() => GameFromMenu.Enter(eavesdropTrigger);

    /// <summary>
    /// This is only set once the report scene has loaded and run its start.
    /// </summary>
    static MissionReportCanvas Report => MissionReportCanvas.instance;

    /// <summary>
    /// A method group, so Select(Text) can turn the alarm, kill and retry counters into their
    /// strings in one call.
    /// </summary>
    static string Text(TMP_Text text) => text.text;

    /// <summary>
    /// Single throws unless exactly one progress entry carries this level name, so a duplicate or
    /// missing entry fails the test.
    /// </summary>
    static LevelProgress Progress(string scene)
        => LevelProgressSerialization.GetLevelProgressData().levelProgressData.Single(p => p.levelName == scene);

    /// <summary>The report scene on its own, for a report saved before.</summary>
    static void OpenReport()
    {
        // No level is played here, so the report shows whatever report data the test saved
        // beforehand.
        SceneManager.LoadScene(Scenes.Report);
        Engine.Run(0.5f);
    }

    [Fact]
    public void FinishingTheTrainShowsTheReportAndRecordsTheRun()
    {
        // The finished-difficulty record checked near the end of this test must hold the value
        // written for this difficulty.
        DifficultyHelper.SetDifficulty(Difficulty.Hard);
        LevelProgressSerialization.UnlockLevel(Scenes.Level);
        GameFromMenu.StartGame();
        StartLevel();
        TrainEnd();
        // This writes the level's checkpoint file, so the later File.Exists check proves that
        // finishing the level deletes it.
        GameManager.instance.SaveQuickSave();

        Eavesdrop();
        Assert.Contains(ObjectiveSystem.instance.currentObjectives, o => o.id == "train.eavesdrop");
        // Together with the 1.5 s below, this brackets the eavesdrop minute: the hide trigger is
        // still off at 59 s and on at 60.5 s.
        Engine.Run(59f);
        Assert.False(hideTrigger.gameObject.activeSelf, "the eavesdrop lasts a minute");
        Engine.Run(1.5f);
        Assert.Contains(ObjectiveSystem.instance.completedObjectives, o => o.id == "train.eavesdrop");
        Assert.True(hideTrigger.gameObject.activeSelf);

        // The saved report must carry exactly this value, so the mission timer has to stop when
        // the hide trigger is entered.
        float time = MissionReportTracker.instance.time;
        GameFromMenu.Enter(hideTrigger);
        Assert.True(FaderCanvas.instance.isFading);
        Engine.RunUntil(() => GameFromMenu.ActiveScene == Scenes.Report, 5f);
        Engine.Run(0.5f);

        MissionReportData data = MissionReportDataSerialization.GetMissionReportDataOfLatestCompletedMission();
        Assert.Equal(Scenes.Level, data.sceneName);
        Assert.Equal(time, data.time);
        Assert.Equal(new[] { "train.eavesdrop", "train.hide" }, data.objectives.Select(o => o.id));
        Assert.Equal("Chapter 1", Text(Report.levelPreTitle.TmpText));
        Assert.Equal("\"The Night Train\"", Text(Report.levelTitle.TmpText));
        Assert.Equal("Train Report", Report.backgroundImage.sprite.name);
        // Example: 719.7 s rounds to 720, and 720 / 60 = 12 with remainder 0 gives "12:00".
        int seconds = (int)Math.Round(data.time);
        Assert.Equal($"{seconds / 60}:{seconds % 60:00}", Text(Report.time));
        Assert.Equal(new[] { "0", "0", "0" }, new[] { Report.alarms, Report.kills, Report.retries }.Select(Text));
        Assert.True(Report.ghostSuccess.activeSelf && !Report.ghostFail.activeSelf);
        Assert.True(Report.pacifistSuccess.activeSelf && !Report.pacifistFail.activeSelf);
        // Two of the train's three report objectives done: 100 - 40 * 1/3.
        Assert.Equal("A", Text(Report.spyScoreRank));
        Assert.Equal("A very good mission.", Text(Report.spyScoreDescription.TmpText));
        // Five objective rows exist, and only as many are shown as the report holds objectives:
        // two here.
        Assert.Equal(new[] { true, true, false, false, false }, Report.objectiveHolders.Select(h => h.activeSelf));
        Assert.Equal(new[] { "Eavesdropped", "Hid" }, Report.objectiveTitles.Take(2).Select(t => Text(t.TmpText)));

        LevelProgress train = Progress(Scenes.Level);
        Assert.True(train.cleared && train.ghostAchieved && train.pacifistAchieved);
        Assert.Equal(data.time, train.bestTime);
        // 100 - 40/3 is about 86.667, compared to three decimals because it is a float.
        Assert.Equal(100f - 40f / 3f, train.bestScore, 3);
        Assert.True(Progress("OfficeScene").unlocked);
        Assert.Equal("OfficeScene", PlayerPrefs.GetString("NextLevel"));
        Assert.Equal(2, DifficultySerialization.GetData()[(int)SceneNameAsEnum.Train]);
        Assert.True(GameFromMenu.AchievementUnlocked("TRAIN_COMPLETE"));
        // The level's checkpoint save must be gone once the level is cleared.
        Assert.False(File.Exists(Path.Combine(dataPath, Scenes.Level + "_save.json")));
        Assert.Empty(Debug.errors);

        // Continue leads through the loading scene, which reads the next level from PlayerPrefs.
        Assert.True(Scenes.Click("Continue"));
        Engine.Step();
        Assert.Equal(Scenes.Loading, GameFromMenu.ActiveScene);
        Assert.Equal("OfficeScene", PlayerPrefs.GetString("SceneToLoad"));
    }

    [Fact]
    public void AFaderThatDoesNotFadeOnStartStillFadesOutTheScreen()
    {
        // The callback runs before the level starts, so the fader begins with its image disabled.
        // FadeOut must still enable it and reach full alpha within its one second.
        StartLevel(() => Object.FindObjectOfType<FaderCanvas>().fadeOnStart = false);
        Assert.False(FaderCanvas.instance.fadeImage.enabled);
        FaderCanvas.instance.FadeOut(1f);
        Engine.Run(1.1f);
        Assert.True(FaderCanvas.instance.fadeImage.enabled, "the screen did not darken");
        Assert.Equal(1f, FaderCanvas.instance.fadeImage.color.a);
    }

    [Fact]
    public void CaughtWhileEavesdroppingStopsTheEavesdropUntilThePlayerIsBack()
    {
        GameFromMenu.StartGame();
        StartLevel();
        TrainEnd();
        // The checkpoint is entered first, so the caught reset has this place to return the player
        // to.
        GameFromMenu.Enter(checkpoint);
        // Single fails unless the level, apart from the tutorial, spawns exactly one NPC.
        BaseNpcController guard = AIDirector.instance.npcs.Single();

        Eavesdrop();
        // Caught shortly before the minute is up: the caught screen outlasts the rest of it.
        Engine.Run(56f);
        // At 56 s, 4 s short of the minute, the player is placed six metres straight ahead of the
        // guard, in his sight.
        Player.instance.transform.position = guard.transform.position + guard.transform.forward * 6f;
        // The wait first sees the caught routine start and then end, so the reset has finished
        // before the position is checked.
        Engine.RunUntil(() => TrainManager.instance.youGotCaughtRoutine, 20f);
        Engine.RunUntil(() => !TrainManager.instance.youGotCaughtRoutine, 10f);
        Assert.Equal(checkpoint.transform.position, Player.instance.transform.position);
        Assert.Contains(ObjectiveSystem.instance.currentObjectives, o => o.id == "train.eavesdrop");

        // 45 s is far beyond the 4 s that were left, so a timer that kept running while the player
        // was away would have completed the objective.
        Engine.Run(45f);
        Assert.DoesNotContain(ObjectiveSystem.instance.completedObjectives, o => o.id == "train.eavesdrop");
        Assert.False(hideTrigger.gameObject.activeSelf, "the eavesdrop went on while the player was away");

        Eavesdrop();
        // A full 60.5 s is needed, showing that the minute starts over rather than resuming.
        Engine.Run(60.5f);
        Assert.Contains(ObjectiveSystem.instance.completedObjectives, o => o.id == "train.eavesdrop");
        Assert.True(hideTrigger.gameObject.activeSelf);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ReportOfARunWithAlarmsAndKillsShowsThemAndKeepsTheBestRecords()
    {
        LevelProgressSerialization.UnlockLevel(Scenes.Level);
        LevelProgressSerialization.ClearLevel(Scenes.Level);
        // The earlier best time of 300 s beats this run's 719.7 s, so it must be kept. No earlier
        // score exists, so this run's 60 becomes the best.
        LevelProgressSerialization.BestTime(Scenes.Level, 300f);
        // The first entry of the objective data is taken to be the train's.
        var objectives = Resources.Load<ObjectiveDataSO>("ObjectiveData").objectiveData[0].objectives;
        // Seen, one alarm, one kill, over the target time of 600 s, every report objective done: 100 - 10 - 10 - 15 - 5.
        MissionReportDataSerialization.SaveMissionReportData(new MissionReportData
        {
            sceneName = Scenes.Level, time = 719.7f, alarms = 1, kills = 1, retries = 2, detected = true,
            objectives = objectives.Where(o => o.showOnMissionReport).ToList(),
        });
        OpenReport();

        // 719.7 s rounds to 720 s, shown as twelve minutes.
        Assert.Equal("12:00", Text(Report.time));
        Assert.Equal(new[] { "1", "1", "2" }, new[] { Report.alarms, Report.kills, Report.retries }.Select(Text));
        Assert.True(Report.ghostFail.activeSelf && !Report.ghostSuccess.activeSelf);
        Assert.True(Report.pacifistFail.activeSelf && !Report.pacifistSuccess.activeSelf);
        // A score of 60 ranks B, while the first test's score of about 86.7 ranks A.
        Assert.Equal("B", Text(Report.spyScoreRank));
        Assert.Equal(3, Report.objectiveHolders.Count(h => h.activeSelf));
        LevelProgress train = Progress(Scenes.Level);
        Assert.False(train.ghostAchieved || train.pacifistAchieved);
        Assert.Equal(300f, train.bestTime);
        Assert.Equal(60f, train.bestScore);
        Assert.Empty(Debug.errors);

        // Restart loads the played level directly, without the loading scene.
        Assert.True(Scenes.Click("Restart"));
        Engine.Step();
        Assert.Equal(Scenes.Level, GameFromMenu.ActiveScene);
    }

    [Fact]
    public void ReportWithoutAFinishedMissionShowsNothingAndLeadsBackToTheMenu()
    {
        OpenReport();
        // With no saved report, the canvas logs exactly this one error and shows nothing.
        Assert.Equal(new[] { "No MissionReportData" }, Debug.errors);
        Assert.True(Scenes.Click("Back To Menu"));
        Engine.Step();
        Assert.Equal(Scenes.Menu, GameFromMenu.ActiveScene);
    }

    [Fact]
    public void PreviousMissionReportWithoutSceneDataIsEmpty()
    {
        // For the office, the previous mission is the train, so the train's saved report comes
        // back.
        MissionReportDataSerialization.SaveMissionReportData(new MissionReportData { sceneName = Scenes.Level, kills = 3 });
        Assert.Equal(3, MissionReportDataSerialization.GetMissionReportDataOfPreviousMission("OfficeScene").kills);
        // Once the scene data is gone from Resources, the same lookup returns an empty report with
        // a null scene name and logs one error.
        Resources.Clear();
        MissionReportData data = MissionReportDataSerialization.GetMissionReportDataOfPreviousMission("OfficeScene");
        Assert.Null(data.sceneName);
        Assert.Equal(new[] { "SceneData not found form Resources folder" }, Debug.errors);
    }

    [Fact]
    public void FinishedDifficultyOnlyRises()
    {
        DifficultyHelper.SetDifficulty(Difficulty.Normal);
        // Level 0 is first finished on Normal, then on Easy. The record keeps the value written
        // for Normal, because a lower difficulty never replaces a higher one.
        DifficultySerialization.LevelFinished(0);
        DifficultyHelper.SetDifficulty(Difficulty.Easy);
        DifficultySerialization.LevelFinished(0);
        Assert.Equal(1, DifficultySerialization.GetData()[0]);
        Assert.Empty(Debug.errors);
    }
}
