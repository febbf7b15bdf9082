// The level, driven through the example's TrainScene: level start with and without a checkpoint, the
// checkpoint save, pause, death and difficulty.
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests : GameTest
{
    /// <summary>
    /// Checkpoint file for the level scene, under dataPath. The tests expect it to be absent after
    /// a fresh StartLevel and after Restart Level, and present after SaveQuickSave once the game
    /// manager is initialized.
    /// </summary>
    string SavePath => dataPath + "/" + Scenes.Level + "_save.json";

    /// <summary>The game has been started before: its settings file exists.</summary>
    public LevelTests() => SettingsSerialization.SaveSettingsData(SettingsSerialization.GetDefaultSettings());

    /// <summary>
    /// Single() throws unless exactly one NPC is registered, so every read also asserts the scene
    /// holds one guard. After a level start it is read again rather than reusing a reference taken
    /// before the reload.
    /// </summary>
    static BaseNpcController Guard => AIDirector.instance.npcs.Single();

    /// <summary>
    /// Matches by id alone, so neither order nor duplicates in the list affect the result.
    /// </summary>
    static bool HasObjective(System.Collections.Generic.List<Objective> list, string id) => list.Any(o => o.id == id);

    [Fact]
    public void LevelStartsFreshThenFromTheCheckpoint()
    {
        NpcScene.Load(NpcScene.OrdinaryGuard);
        Assert.Same(GameManager.instance.player, Player.instance);
        Assert.Same(GameManager.instance.aiDirectorInstance, AIDirector.instance);
        BaseNpcController guard = Guard;
        Assert.True(guard.IsActive && guard.gameObject.activeInHierarchy);
        Assert.IsType<PatrolState>(guard.currentState);
        // One frame lets the start trigger register the player before the first objective is
        // checked.
        Engine.Step();
        Assert.True(HasObjective(ObjectiveSystem.instance.currentObjectives, "train.grab_bananas"), "the player stands in the start trigger");

        Engine.Run(6f);
        Assert.True(guard.patrolIndex > 0, "the guard walks its route");
        Assert.False(Player.instance.isDisabled);
        // Bob's transform holds the view models; walking must move them away from their resting
        // local position.
        Transform viewModels = Object.FindObjectOfType<Bob>().transform;
        Vector3 viewModelsAtRest = viewModels.localPosition;
        // The vertical axis is held for one second, then reset to 0 so later steps don't keep
        // walking the player forward.
        Rewired.ReInput.SetAxis("Move Vertical", 1f);
        Engine.Run(1f);
        Rewired.ReInput.SetAxis("Move Vertical", 0f);
        Assert.True(Player.instance.transform.position.z > 3f, "the player walks ahead");
        Assert.NotEqual(viewModelsAtRest, viewModels.localPosition);
        // Finishes the first objective and opens the next, so the checkpoint holds one completed
        // and one current objective.
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("train.grab_bananas", "train.get_past_first_guard"));
        // Six metres straight ahead of the guard puts the player in view; RunUntil waits at most
        // 20 s for combat.
        Player.instance.transform.position = guard.transform.position + guard.transform.forward * 6f;
        Engine.RunUntil(() => guard.IsInCombat, 20f);
        GameManager.instance.SaveQuickSave();
        Vector3 playerPosition = Player.instance.transform.position;
        Vector3 guardPosition = guard.transform.position;

        // The reload must restore the player exactly, and the guard to within 0.2 m. Combat, the
        // alarm and both objective lists must come back as they were saved.
        StartLevel(waitForPlayer: false);
        Assert.Equal(playerPosition, Player.instance.transform.position);
        Assert.True(Vector3.Distance(guardPosition, Guard.transform.position) < 0.2f);
        Assert.IsType<CombatState>(Guard.currentState);
        Assert.True(AIDirector.instance.AlarmSystem.AlarmActive);
        Assert.True(HasObjective(ObjectiveSystem.instance.completedObjectives, "train.grab_bananas"));
        Assert.True(HasObjective(ObjectiveSystem.instance.currentObjectives, "train.get_past_first_guard"));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void CheckpointIsWrittenButNotWhileTheSaveIsRestored()
    {
        StartLevel(waitForPlayer: false);
        // A plain level start must not write a checkpoint.
        Assert.False(File.Exists(SavePath));
        GameManager.instance.SaveQuickSave();
        Assert.Contains("\"npcs\"", File.ReadAllText(SavePath));

        // Deleting the file one frame into the reload means any file found later was written
        // during this load.
        SceneManager.LoadScene(Scenes.Level);
        Engine.Step();
        File.Delete(SavePath);
        // Each frame before initialized is true, a save attempt must leave no file. Right after
        // initialization the same call must write one.
        while (!GameManager.instance.initialized)
        {
            GameManager.instance.SaveQuickSave();
            Assert.False(File.Exists(SavePath), "a checkpoint written while the save is restored");
            Engine.Step();
        }
        GameManager.instance.SaveQuickSave();
        Assert.True(File.Exists(SavePath));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void PauseStopsTimeAndFreesTheCursorUntilResumeOrBack()
    {
        StartLevel(waitForPlayer: false);
        Engine.Step();
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // Both ways out of the pause menu are exercised in turn: clicking Resume and pressing
        // Back.
        foreach (string resume in new[] { "Resume", "Back" })
        {
            Scenes.Press("Pause");
            Engine.Run(0.2f);
            Assert.True(GameManager.instance.IsPaused);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.True(PauseMenu.Instance && PauseMenu.Instance.gameObject.activeInHierarchy);
            Vector3 guardPosition = Guard.transform.position;
            // With time scale 0, a second of running must leave the guard exactly where it was.
            Engine.Run(1f);
            Assert.Equal(guardPosition, Guard.transform.position);

            if (resume == "Resume") Assert.True(Scenes.Click("Resume"));
            else Scenes.Press("Back");
            Engine.Run(0.2f);
            Assert.False(GameManager.instance.IsPaused);
            Assert.Equal(1f, Time.timeScale);
            // Unity's bool conversion on the instance passes when it is null or destroyed.
            Assert.False(PauseMenu.Instance);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Engine.Run(0.5f);
            // Half a second after resuming, the guard must have moved again, proving time runs.
            Assert.NotEqual(guardPosition, Guard.transform.position);
        }
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void DeathOpensGameOverWhoseChoicesWork()
    {
        NpcScene.Load(NpcScene.OrdinaryGuard);
        // The checkpoint is taken at (1, 0, 3), before the guard sees the player.
        Player.instance.transform.position = new Vector3(1, 0, 3);
        GameManager.instance.SaveQuickSave();

        // Seen by the guard, who raises the alarm and shoots until the player dies.
        Player.instance.transform.position = Guard.transform.position + Guard.transform.forward * 6f;
        // Waits up to 30 s for the game-over menu to exist.
        Engine.RunUntil(() => GameOverMenu.Instance, 30f);
        Assert.True(GameOverMenu.Instance.gameObject.activeInHierarchy);
        Assert.True(GameManager.instance.IsPaused);
        Engine.Step();
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Guard.IsInCombat && AIDirector.instance.AlarmSystem.AlarmActive);
        Scenes.Press("Pause");
        Engine.Run(0.2f);
        // Pause must not close the game-over menu.
        Assert.True(GameOverMenu.Instance, "game over cannot be dismissed");

        Assert.True(Scenes.Click("Load Checkpoint"));
        WaitForLevelStart(waitForPlayer: false);
        Assert.Equal(new Vector3(1, 0, 3), Player.instance.transform.position);
        Assert.False(AIDirector.instance.AlarmSystem.AlarmActive);
        // Loading the checkpoint restores the saved position with the alarm off, and counts one
        // retry.
        Assert.Equal(1, MissionReportTracker.instance.retries);

        // 200 damage is expected to bring game over back, since the next click needs its buttons.
        Player.instance.playerHealthSystem.TakeDamage(200);
        Engine.Step();
        Assert.True(Scenes.Click("Restart Level"));
        WaitForLevelStart(waitForPlayer: false);
        // Restart removes the checkpoint, starts the player at the origin and raises retries to 2.
        Assert.False(File.Exists(SavePath));
        Assert.Equal(Vector3.zero, Player.instance.transform.position);
        Assert.Equal(2, MissionReportTracker.instance.retries);

        Player.instance.playerHealthSystem.TakeDamage(200);
        Engine.Step();
        Assert.True(Scenes.Click("Exit To Main Menu"));
        Engine.Step();
        Assert.Equal(Scenes.Menu, SceneManager.GetActiveScene().name);
        Assert.Empty(Debug.errors);
    }

    /// <summary>How far the guard's spot meter fills in one second with the player 6 m ahead of it.</summary>
    static float SpottingInOneSecond()
    {
        BaseNpcController guard = Guard;
        Player.instance.transform.position = guard.transform.position + guard.transform.forward * 6f;
        Engine.Run(1f);
        Assert.True(guard.Sight.PlayerInSight);
        // verifyPercentage is the fill reached after one second in sight.
        return guard.Spotting.verifyPercentage;
    }

    [Fact]
    public void DifficultyChoosesTheGuardGroupAndDetectionSpeed()
    {
        // Difficulty is set before StartLevel so the new level picks its guard group from it.
        DifficultyHelper.SetDifficulty(Difficulty.Easy);
        StartLevel(waitForPlayer: false);
        TrainManager train = TrainManager.instance;
        // One guard group is active per difficulty: the first for Easy, the third for Hard.
        Assert.Equal(new[] { true, false, false }, train.difficultyVariables.Select(d => d.guardsParent.activeSelf));
        // The one guard must come from the Easy group's spawn.
        Assert.Equal(train.difficultyVariables[0].guardsParent.GetComponentInChildren<NpcSpawn>().IdForSave, Guard.spawnHash);
        Assert.Equal(1.5f, GameManager.instance.DifficultySetting.detectionTimeMultiplier);
        float easy = SpottingInOneSecond();

        DifficultyHelper.SetDifficulty(Difficulty.Hard);
        StartLevel(waitForPlayer: false);
        Assert.Equal(new[] { false, false, true }, TrainManager.instance.difficultyVariables.Select(d => d.guardsParent.activeSelf));
        float hard = SpottingInOneSecond();
        // Easy's detection multiplier is 1.5 and Hard's is taken as 0.75, so Hard fills 1.5 / 0.75
        // = 2 times as much in the same second. The check is to one decimal place.
        Assert.Equal(1.5f / 0.75f, hard / easy, 1);
        Assert.Empty(Debug.errors);
    }
}
