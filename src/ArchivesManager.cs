/*
 * Drives the archives level's objectives and how they branch. Start reads the labs mission report
 * to set Eierkopf, and that flag decides whether evidence is needed and what comes after the
 * parcel. Missile-line objectives appear only once the targeting chip is held and either Eierkopf
 * or Evidence is true. Whichever of GetTargetingChip and GetEvidence runs second adds them.
 * StopMissileline records the chosen city in targetLocation, which RemoveParcel and SendSomething
 * later read to choose the next objective and the story collectible. EnterBossroom fades out,
 * saves the report and loads the report scene after one second.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ArchivesManager : Manager
{
    public static ArchivesManager instance;

    /// <summary>
    /// True only when the labs mission report contains the head scientist bag objective. It has a
    /// private setter and is set only in Start.
    /// </summary>
    public bool Eierkopf { get; private set; }

    /// <summary>
    /// Read as an alternative to Eierkopf to open the missile lines. GetEvidence does not set it.
    /// </summary>
    public bool Evidence { get; set; }

    public bool MissileSent { get; set; }

    /// <summary>
    /// Set by GetTargetingChip and read by GetEvidence, so the two can run in either order.
    /// </summary>
    private bool playerHasTargetingChip;

    /// <summary>
    /// Holds the last city passed to StopMissileline. It keeps its default if the line string
    /// matched no city.
    /// </summary>
    private TargetLocation targetLocation;

    public Transform markerHeadScientist;
    public Transform markerEvidence;

    public Hackable[] missileLineHackingComputers;

    public InteractableItem bossroomDoor;

    public InteractableItem lockedDoorForKey;

    public override void Awake()
    {
        base.Awake();
        instance = this;
    }

    private void Start()
    {
        // Both doors stay locked until GetKey and UnlockBossRoom open them.
        bossroomDoor.interactable = false;
        lockedDoorForKey.interactable = false;

        // Without a saved labs report, Eierkopf stays false and the evidence route is used.
        if (!MissionReportDataSerialization.CheckIfMissionReportDataExists("LabsScene"))
            return;

        MissionReportData _data = MissionReportDataSerialization.GetMissionReportData("LabsScene");

        foreach (Objective o in _data.objectives)
        {
            // Stops at the first match. The loop does not look at whether the objective was
            // optional.
            if (o.id.Equals("labs.throw_headscientist_into_bag_and_pick_it_up"))
            {
                Eierkopf = true;
                break;
            }
        }
    }

    public void GiveStartingObjectives()
    {
        //Give objective if EierKopf is not active
        if (!Eierkopf)
            ObjectiveSystem.instance.AddObjective("archives.get_evidence");

        ObjectiveSystem.instance.AddObjective("archives.burn_books");
        ObjectiveSystem.instance.AddObjective("archives.get_key");
    }

    [ObjectiveCompletionMethodAttribute("archives.get_key")]
    public void GetKey()
    {
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("archives.get_key", "archives.get_targetingchip"));
        // The door that needs the key opens only after the key objective has been handled here.
        lockedDoorForKey.interactable = true;
    }

    [ObjectiveCompletionMethodAttribute("archives.get_targetingchip")]
    public void GetTargetingChip()
    {
        playerHasTargetingChip = true;
        ObjectiveSystem.instance.CompleteObjective("archives.get_targetingchip", false);

        //If EierKopf is not in the mission report and we don't have the evidence, don't continue
        if (!(Eierkopf || Evidence))
            return;

        ObjectiveSystem.instance.AddObjective("archives.stop_missileline_cuba");
        ObjectiveSystem.instance.AddObjective("archives.stop_missileline_london");
        ObjectiveSystem.instance.AddObjective("archives.stop_missileline_washington");
        // Quick-saves only on the branch that added the missile-line objectives.
        GameManager.instance.SaveQuickSave();
    }

    public void BurnBooks()
    {
        ObjectiveSystem.instance.CompleteObjective("archives.burn_books", false);
    }

    public void GetEvidence()
    {
        ObjectiveSystem.instance.CompleteObjective("archives.get_evidence", false);  

        //If we have targeting chip, add missile line objectives
        if (!playerHasTargetingChip)
            return;

        ObjectiveSystem.instance.AddObjective("archives.stop_missileline_cuba");
        ObjectiveSystem.instance.AddObjective("archives.stop_missileline_london");
        ObjectiveSystem.instance.AddObjective("archives.stop_missileline_washington");
        GameManager.instance.SaveQuickSave();
    }

    public void StopMissileline(string line)
    {
        // Every hacking computer is locked after the first choice, so only one line can be
        // stopped.
        foreach (var computer in missileLineHackingComputers)
        {
            computer.interactable = false;
        }

        //Check which line we sabotaged
        if (line.Equals("Cuba"))
        {
            targetLocation = TargetLocation.Cuba;
            ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("archives.stop_missileline_cuba", "archives.remove_parcel"));
        }
        else if (line.Equals("London"))
        {
            targetLocation = TargetLocation.London;
            ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("archives.stop_missileline_london", "archives.remove_parcel"));
        }
        else if (line.Equals("Washington"))
        {
            targetLocation = TargetLocation.Washington;
            ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("archives.stop_missileline_washington", "archives.remove_parcel"));
        }

        // All three line objectives are then failed without a check on which one was just chosen.
        ObjectiveSystem.instance.FailObjective("archives.stop_missileline_cuba", false);
        ObjectiveSystem.instance.FailObjective("archives.stop_missileline_london", false);
        ObjectiveSystem.instance.FailObjective("archives.stop_missileline_washington", false);
    }

    public void RemoveParcel()
    {
        //Remove parcel and go for the location based on what we sabotaged
        if (Eierkopf)
        {
            switch (targetLocation)
            {
                case TargetLocation.Cuba:
                    ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("archives.remove_parcel", "archives.eierkopf_cuba"));
                    break;
                case TargetLocation.London:
                    ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("archives.remove_parcel", "archives.eierkopf_london"));
                    break;
                case TargetLocation.Washington:
                    // Washington maps to the objective id ending in DC.
                    ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("archives.remove_parcel", "archives.eierkopf_DC"));
                    break;
                default:
                    // Reached only when targetLocation holds a value other than the three cities.
                    Debug.LogError("Failed to find target location!");
                    break;
            }
        }
        else
        {
            ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("archives.remove_parcel", "archives.send_evidence"));
        }

    }

    public void SendSomething()
    {
        // Completes each of the four ids RemoveParcel may have given, because which one is live
        // depends on Eierkopf and targetLocation.
        ObjectiveSystem.instance.CompleteObjective("archives.eierkopf_cuba", false);
        ObjectiveSystem.instance.CompleteObjective("archives.eierkopf_london", false);
        ObjectiveSystem.instance.CompleteObjective("archives.eierkopf_DC", false);
        ObjectiveSystem.instance.CompleteObjective("archives.send_evidence", false);

        //Add fake objective completion marker
        ObjectiveSystem.instance.CompleteFakeObjective("archives.send_something");
        //Add objective on entering the bossroom
        ObjectiveSystem.instance.AddObjective("archives.enter_bossroom");

        UnlockBossRoom();

        //Unlock collectibles
        if (Eierkopf)
        {
            // Cuba gives the letter, while London and Washington both give the purse. Without
            // Eierkopf, no collectible is unlocked.
            switch (targetLocation)
            {
                case TargetLocation.Cuba:
                    CollectibleSerialization.UnlockStoryCollectible(StoryCollectible.EierkopfLetter);
                    break;
                case TargetLocation.London:
                case TargetLocation.Washington:
                    CollectibleSerialization.UnlockStoryCollectible(StoryCollectible.EierkopfPurse);
                    break;
            }
        }
    }

    [ObjectiveCompletionMethodAttribute("archives.send_something")]
    void UnlockBossRoom()
    {
        bossroomDoor.interactable = true;
    }

    public void EnterBossroom()
    {
        // The fade and the Invoke both use 1 second, so the scene change starts as the screen goes
        // dark.
        FaderCanvas.instance.FadeOut(1f);

        ObjectiveSystem.instance.CompleteObjective("archives.enter_bossroom", false);
        
        //make sure mission report data is available
        if (MissionReportTracker.instance)
        {
            MissionReportTracker.instance.SaveMissionReportData();
        }
        
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        Invoke(nameof(ChangeScene), 1f);
    }

    public void ChangeScene()
    {
        LevelFinished();
        // Unlocks the boss scene before the mission report scene loads.
        LevelProgressSerialization.UnlockLevel("ArchivesBossScene");
        SceneManager.LoadSceneAsync("MissionReportScene");
    }
}
