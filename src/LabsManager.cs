/*
 * Runs the first labs level. The exit doors start locked, and the Spytacles gadget is switched off
 * until its pickup objective is completed. Player actions advance a chain from picking up the
 * Spytacles, through capturing and bagging the head scientist, to leaving for the mission report
 * scene. Update polls until GameManager is initialized, runs Initialize once, then disables
 * itself. The bagging path and the death path both end in GiveExitLabs, which adds exit_labs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LabsManager : Manager
{
    public static LabsManager instance;

    [SerializeField]
    private InteractableItem doorsLabsExit;
    [SerializeField]
    private HamsterCage hamsterCage;
    [SerializeField]
    private Animator scientistInfoPanelAnimator;
    /// <summary>
    /// Seconds the scientist info panel stays open before its Close animation is played.
    /// </summary>
    [SerializeField]
    private float scientistInfoPanelDuration;

    public override void Awake()
    {
        base.Awake();

        instance = this;

        // The exit doors stay locked until CaptureHeadScientist or UnlockElevator sets them back
        // to interactable.
        doorsLabsExit.interactable = false;
    }

    private void Update()
    {
        if (!GameManager.instance.initialized)
            return;

        Initialize();
        // Disabling the component stops Update, so Initialize runs exactly once, on the first
        // frame after initialization.
        this.enabled = false;
    }

    private void Initialize()
    {
        // Only the first Spytacles entry is switched off, because of the break.
        // CheckIfPlayerSpytaclesCompleted re-enables that same first entry.
        foreach (Weapons weapons in Player.instance.playerWeaponSystem.weapons)
        {
            if(weapons.weaponType == WeaponType.Spytacles)
            {
                weapons.isEnabled = false;
                break;
            }
        }

        scientistInfoPanelAnimator.gameObject.SetActive(true);
        scientistInfoPanelAnimator.Play("Open");
        Invoke("CloseScientistInfoPanel", scientistInfoPanelDuration);

        StartCoroutine(CheckIfPlayerSpytaclesCompleted());
    }

    private void CloseScientistInfoPanel()
    {
        scientistInfoPanelAnimator.Play("Close");
    }

    private IEnumerator CheckIfPlayerSpytaclesCompleted()
    {
        // Waits three frames before reading completed objectives, the same wait Labs2Manager.Start
        // uses.
        yield return null;
        yield return null;
        yield return null;

        // Without a completed pickup, the gadget stays switched off from Initialize.
        if (!ObjectiveSystem.instance.ObjectiveExistsInCompletedObjectives("labs.pick_up_spytacles"))
            yield break;

        foreach (Weapons weapons in Player.instance.playerWeaponSystem.weapons)
        {
            if (weapons.weaponType == WeaponType.Spytacles)
            {
                weapons.isEnabled = true;
                break;
            }
        }
    }

    [ObjectiveCompletionMethod("labs.pick_up_spytacles")]
    public void PickupUpSpytacles()
    {
        CollectibleSerialization.UnlockStoryCollectible(StoryCollectible.Spytacles);
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("labs.pick_up_spytacles", "labs.unlock_mainlabs_doors"));
        if (SteamworksManager.Instance)
        {
            SteamworksManager.Instance.UnlockAchievement("SPYTACLES_COMPLETE");
        }
        if (VideoTutorialCanvas.instance)
        {
            VideoTutorialCanvas.instance.ShowTutorial("spytacles");
        }
    }

    public void GiveStartingObjectives()
    {
        ObjectiveSystem.instance.AddObjective("labs.pick_up_spytacles");
    }

    public void UnlockDoors()
    {
        // Unlocking the doors starts the sneak objective and adds the assembly line sabotage
        // alongside it as a separate objective.
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("labs.unlock_mainlabs_doors", "labs.sneak_into_mainlabs"));
        ObjectiveSystem.instance.AddObjective("labs.sabotage_assemblyline");
    }

    public void EnterMainLabs()
    {
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("labs.sneak_into_mainlabs", "labs.capture_headscientist"));
    }

    public void CaptureHeadScientist()
    {
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("labs.capture_headscientist", "labs.throw_headscientist_into_bag_and_pick_it_up"));
        // Doors open as soon as the capture happens, and the quick save records that state.
        doorsLabsExit.interactable = true;
        GameManager.instance.SaveQuickSave();
    }

    public void GiveExitLabs()
    {
        ObjectiveSystem.instance.FailObjective("labs.throw_headscientist_into_bag_and_pick_it_up", false);
        ObjectiveSystem.instance.AddObjective("labs.exit_labs");
    }

    [ObjectiveCompletionMethod("labs.capture_headscientist")]
    private void UnlockElevator()
    {
        doorsLabsExit.interactable = true;
    }

    [ObjectiveCompletionMethod("labs.eierkopf_hamster")]
    private void RestoreHamsterkopf()
    {
        hamsterCage.SetFilledWithEierkopf();
    }

    public void BagHeadScientist()
    {
        // Order matters: the bag objective is completed before GiveExitLabs adds exit_labs, and
        // the save comes last so it includes the new objective.
        CollectibleSerialization.UnlockStoryCollectible(StoryCollectible.EierkopfPurse);
        ObjectiveSystem.instance.CompleteObjective("labs.throw_headscientist_into_bag_and_pick_it_up", false);
        GiveExitLabs();
        GameManager.instance.SaveQuickSave();
    }

    [ObjectiveCompletionMethod("labs.eierkopf_dead")]
    public void LoseHeadScientist()
    {
        if (DialogueManager.instance)
        {
            DialogueManager.instance.PlayDialogue("labs.headscientist_dead", true);
        }
        CollectibleSerialization.UnlockStoryCollectible(StoryCollectible.EierkopfGoggles);
        ObjectiveSystem.instance.FailObjective("labs.throw_headscientist_into_bag_and_pick_it_up", false);
        ObjectiveSystem.instance.CompleteFakeObjective("labs.eierkopf_dead");
        GameManager.instance.SaveQuickSave();
        GiveExitLabs();
    }

    public void SabotageAssemblylines()
    {
        ObjectiveSystem.instance.CompleteObjective("labs.sabotage_assemblyline", false);
    }

    public void ExitLabs()
    {
        // Both optional objectives are failed before exit_labs completes.
        ObjectiveSystem.instance.FailObjective("labs.throw_headscientist_into_bag_and_pick_it_up", false);
        ObjectiveSystem.instance.FailObjective("labs.sabotage_assemblyline", false);
        FaderCanvas.instance.FadeOut(1f);
        ObjectiveSystem.instance.CompleteObjective("labs.exit_labs", false);
        if (MissionReportTracker.instance)
        {
            MissionReportTracker.instance.SaveMissionReportData();
        }
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        // 1.5 seconds leaves the 1-second fade time to finish before the scene load.
        Invoke("ChangeScene", 1.5f);
    }

    public void ChangeScene()
    {
        LevelFinished();
        // Sets the archives as the next level and unlocks it, then loads the report scene.
        PlayerPrefs.SetString("NextLevel", "ArchivesScene");
        LevelProgressSerialization.UnlockLevel("ArchivesScene");
        SceneManager.LoadSceneAsync("MissionReportScene");
    }
}
