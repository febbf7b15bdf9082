/*
 * Sets up the office level. Once GameManager is initialized, the Stopwatch and Spytacles gadgets
 * are switched off. Three frames later the Stopwatch is switched back on if its pickup objective
 * is already completed. Completing hack_server moves on to the Stopwatch pickup, and the pickup
 * unlocks the collectible, starts the keycard objective and shows the tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OfficeManager : Manager
{
    public static OfficeManager instance;

    public override void Awake()
    {
        base.Awake();

        instance = this;
    }

    private void Update()
    {
        if (!GameManager.instance.initialized)
            return;

        Initialize();
        // Disabling stops Update, so Initialize runs once.
        this.enabled = false;
    }

    private void Initialize()
    {
        foreach (Weapons weapons in Player.instance.playerWeaponSystem.weapons)
        {
            // Every matching entry is switched off here, with no break. Only the first Stopwatch
            // entry is switched back on later, and nothing in this class re-enables the Spytacles.
            if (weapons.weaponType == WeaponType.Stopwatch || weapons.weaponType == WeaponType.Spytacles)
            {
                weapons.isEnabled = false;
            }
        }
        StartCoroutine(CheckIfPlayerStopwatchCompleted());
    }

    private IEnumerator CheckIfPlayerStopwatchCompleted()
    {
        yield return null;
        yield return null;
        yield return null;

        // Builds strings such as "a | b | " listing each completed and pending objective id, which
        // are then printed to the log.
        string completedObjectives = string.Empty;
        string toBeCompletedObjectives = string.Empty;
        foreach (Objective objective in ObjectiveSystem.instance.completedObjectives)
            completedObjectives = completedObjectives + objective.id + " | ";
        foreach (ObjectiveInfo info in ObjectiveSystem.instance.objectivesToBeCompleted)
            toBeCompletedObjectives = toBeCompletedObjectives + info.objectiveToComplete + " | ";

        print("Completed objectives: " + completedObjectives);
        print("Objectives to be completed: " + toBeCompletedObjectives);

        // If the stopwatch is not picked up yet, the gadget stays off until something else enables
        // it.
        if (!ObjectiveSystem.instance.ObjectiveExistsInCompletedObjectives("office.pick_up_stopwatch"))
            yield break;

        foreach (Weapons weapons in Player.instance.playerWeaponSystem.weapons)
        {
            if (weapons.weaponType == WeaponType.Stopwatch)
            {
                weapons.isEnabled = true;
                break;
            }
        }
    }

    [ObjectiveCompletionMethod("office.hack_server")]
    public void HackingCompleted()
    {
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("office.hack_server", "office.pick_up_stopwatch"));
        if (SteamworksManager.Instance)
        {
            SteamworksManager.Instance.UnlockAchievement("SERVERCLEAR_COMPLETE");
        }
        // This log line runs whether or not Steamworks is present.
        Debug.Log("SERVERCLEAR_COMPLETE achievement");

        GameManager.instance.SaveQuickSave();
    }

    [ObjectiveCompletionMethod("office.pick_up_stopwatch")]
    public void PickupUpStopwatch()
    {
        CollectibleSerialization.UnlockStoryCollectible(StoryCollectible.Stopwatch);
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("office.pick_up_stopwatch", "office.find_correct_keycard"));
        // Unlike LabsManager, this call is not guarded by a null check on
        // VideoTutorialCanvas.instance.
        VideoTutorialCanvas.instance.ShowTutorial("stopwatch");
        if (SteamworksManager.Instance)
        {
            SteamworksManager.Instance.UnlockAchievement("STOPWATCH_COMPLETE");
        }
    }
}
