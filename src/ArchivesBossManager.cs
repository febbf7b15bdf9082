/*
 * Runs the archives boss room as a chain of objectives. Releasing the elevator lockdown asks for
 * something to sabotage the first computer with, and picking up the magnet adds the first sabotage
 * objective. Each computer sabotage, whether live or replayed when a saved state is restored, adds
 * one to a shared counter, and the second one makes the communibot unpluggable. Unplugging it
 * leads to the elevator objective, and ExitBossroom fades out, saves the mission report and loads
 * the report scene a second later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ArchivesBossManager : Manager
{
    public static ArchivesBossManager instance;

    /// <summary>
    /// Starts out non-interactable; SabotagedComputer turns it on once both computers are done.
    /// </summary>
    [SerializeField] private InteractableItem unplugComputer;

    [SerializeField] private MechBossSabotageComputer sabotageComputer1;
    [SerializeField] private MechBossSabotageComputer sabotageComputer2;

    /// <summary>
    /// Counts sabotaged computers, both live and replayed, and is never reset here. Unplugging
    /// unlocks when it reaches 2.
    /// </summary>
    private int computersDone;

    public override void Awake()
    {
        base.Awake();
        instance = this;

        // Fixed IDs tell the two otherwise identical sabotage computers apart.
        sabotageComputer1.ID = 0;
        sabotageComputer2.ID = 1;
    }

    /// <summary>
    /// Computer two sabotaged before computer one is only queued in the checkpoint: once GameManager
    /// has restored the queue, it is sabotaged again, and this disables itself.
    /// </summary>
    private void Update()
    {
        if (!GameManager.instance.initialized)
            return;

        if (ObjectiveSystem.instance.objectivesToBeCompleted.Exists(o => o.objectiveToComplete == "archivesboss.sabotage_computer_two"))
            SabotageSecond();
        // Disabling after the first initialized frame means the queued objective check runs
        // exactly once.
        this.enabled = false;
    }

    public void ReleaseElevatorLockdown()
    {
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("archivesboss.release_elevator_lockdown", "archivesboss.find_something_to_sabotage_first_computer"));
    }

    public void PickupMagnet()
    {
        // The next objective is added only when CompleteObjective returns true, so a failed
        // completion adds nothing.
        if (ObjectiveSystem.instance.CompleteObjective("archivesboss.find_something_to_sabotage_first_computer", false))
            ObjectiveSystem.instance.AddObjective("archivesboss.sabotage_computer_one");
    }

    /// <summary>
    /// This is the replay path, keyed by objective id. It marks the computer as already sabotaged
    /// and counts it, without moving objectives on or saving.
    /// </summary>
    [ObjectiveCompletionMethodAttribute("archivesboss.sabotage_computer_one")]
    void SabotageFirst()
    {
        sabotageComputer1.AlreadySabotaged();
        SabotagedComputer();
    }

    public void FirstComputerSabotaged()
    {
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("archivesboss.sabotage_computer_one", "archivesboss.sabotage_computer_two"));
        // The quick save comes after the objective change, so a reload sees computer two as the
        // current goal.
        GameManager.instance.SaveQuickSave();
        SabotagedComputer();
    }

    [ObjectiveCompletionMethodAttribute("archivesboss.sabotage_computer_two")]
    void SabotageSecond()
    {
        sabotageComputer2.AlreadySabotaged();
        SabotagedComputer();
    }

    public void SecondComputerSabotaged()
    {
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("archivesboss.sabotage_computer_two", "archivesboss.unplug_the_communibot"));
        GameManager.instance.SaveQuickSave();
        // Counting after the save leaves the counter at 2 here, which makes the communibot
        // interactable.
        SabotagedComputer();
    }

    void SabotagedComputer()
    {
        computersDone++;

        // Uses >= rather than ==, so a replayed and a live sabotage of the same computer still
        // leave the unplug enabled.
        if(computersDone >= 2)
        {
            unplugComputer.interactable = true;
        }
    }

    public void UnplugCommunibot()
    {
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("archivesboss.unplug_the_communibot", "archivesboss.get_to_the_elevator"));

        if (SteamworksManager.Instance)
        {
            SteamworksManager.Instance.UnlockAchievement("EYEBOT_DISCONNECT");
        }
    }

    public void ExitBossroom()
    {
        FaderCanvas.instance.FadeOut(1f);

        ObjectiveSystem.instance.CompleteObjective("archivesboss.get_to_the_elevator", false);

        //make sure mission report data is available
        if (MissionReportTracker.instance)
        {
            MissionReportTracker.instance.SaveMissionReportData();
        }

        // Low background loading priority together with the 1 second Invoke lets the 1 second fade
        // finish before ChangeScene starts loading.
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        Invoke(nameof(ChangeScene), 1f);
    }

    public void ChangeScene()
    {
        LevelFinished();
        // Finishing the boss room unlocks LabsReduxScene, while the mission report scene loads in
        // between.
        LevelProgressSerialization.UnlockLevel("LabsReduxScene");
        SceneManager.LoadSceneAsync("MissionReportScene");
    }
}
