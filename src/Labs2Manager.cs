/*
 * Drives the second labs level as a chain of objectives: look around, power three switches, open
 * the blast door, escape the super soldier, investigate, reach the elevator, then load the mission
 * report scene. Each step is a pair of completed and next ids passed to
 * ObjectiveSystem.CheckObjectiveInfo. Methods tagged ObjectiveCompletionMethod are keyed to
 * objective ids. Delayed steps use Invoke with method names as strings, so renaming those methods
 * silently breaks the timers.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Labs2Manager : Manager
{
    public static Labs2Manager instance;

    [Header("Computer")]
    [SerializeField]
    private InteractableItem computerInteractable;
    [SerializeField]
    private Renderer computerRenderer;
    [SerializeField]
    private Material computerOnlineMaterial;
    [SerializeField]
    private Renderer serverRenderer;
    [SerializeField]
    private Material serverOnlineMaterial;
    [SerializeField]
    private ReflectionProbe computerReflectionProbe;
    [SerializeField]
    private GameObject[] computerObjsToActivate;

    /// <summary>
    /// One flag per power switch, indexed by the id given to TurnElectroSwitchOn. The array length
    /// also sets which marker ids are toggled: LabsRedux.switch0 to LabsRedux.switch2.
    /// </summary>
    private readonly bool[] electroSwitches = new bool[3];

    [Header("Blast door and stuff to disable")]
    [SerializeField]
    private Animator blastDoorAnimator;
    [SerializeField]
    private GameObject realtimeLights;
    /// <summary>
    /// Set in Start to the parent object of the NpcTesto found in the scene, so SetActive acts on
    /// that parent rather than on the NpcTesto object itself.
    /// </summary>
    private GameObject testo;

    [SerializeField]
    private float commotionWaitTime = 15f;
    [SerializeField]
    private float entryWaitTime = 26f;

    public override void Awake()
    {
        base.Awake();

        instance = this;
    }

    private IEnumerator Start()
    {
        yield return null;  // Try to catch some probes kindly
        yield return null;
        yield return null;

        // The computer stays unusable until TurnElectroSwitchOn sees all three switches on.
        computerInteractable.interactable = false;
        computerReflectionProbe.RenderProbe();
        testo = ((NpcTesto)FindObjectOfType(typeof(NpcTesto))).transform.parent.gameObject;

        // When a loaded game already completed the escape, the super soldier and the realtime
        // lights are hidden here, matching what EscapeSuperSoldierDelayedStuff does in a live run.
        if (ObjectiveSystem.instance.ObjectiveExistsInCompletedObjectives("labsredux.escape_the_super_soldier"))
        {
            testo.SetActive(false);
            realtimeLights.SetActive(false);
        }
    }

    public void GiveStartingObjectives()
    {
        ObjectiveSystem.instance.AddObjective("labsredux.look_around");
        // Timer by method name. TurnElectroSwitchOn cancels it once the power is fully on.
        Invoke("GiveTurnOnPower", entryWaitTime);
    }

    [ObjectiveCompletionMethod("labsredux.look_around")]
    public void GiveTurnOnPower()
    {
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("labsredux.look_around", "labsredux.turn_on_the_power_for_manual_override"));
        // Only switches still off get a marker. For example, if switch 1 was turned on before the
        // timer fired, only LabsRedux.switch0 and LabsRedux.switch2 are shown.
        ActivateSwitchMarkers();
    }

    /// <summary>
    /// On a load the power comes back after look_around, whose replay marked all three switches.
    /// </summary>
    [ObjectiveCompletionMethod("labsredux.turn_on_the_power_for_manual_override")]
    void PowerTurnedOn()
    {
        for (int i = 0; i < electroSwitches.Length; i++)
            ObjectiveSystem.instance.objectiveMarkerManager.DeactivateObjectiveMarker("LabsRedux.switch" + i);
    }

    private void ActivateSwitchMarkers()
    {
        for (int i = 0; i < electroSwitches.Length; i++)
        {
            if (!electroSwitches[i])
                ObjectiveSystem.instance.objectiveMarkerManager.ActivateObjectiveMarker("LabsRedux.switch" + i);
        }
    }

    /// <summary>
    /// id must be 0 to 2, or the array index throws. The power-up block below runs on every call
    /// made while all three flags are set, including repeated calls for the same id.
    /// </summary>
    public void TurnElectroSwitchOn(int id)
    {
        electroSwitches[id] = true;
        ObjectiveSystem.instance.objectiveMarkerManager.DeactivateObjectiveMarker("LabsRedux.switch" + id);

        foreach (bool electroSwitch in electroSwitches)
        {
            // Any switch still off ends the call here, so the computer only comes online with the
            // third switch.
            if (!electroSwitch)
                return;
        }
        computerRenderer.material = computerOnlineMaterial;
        serverRenderer.material = serverOnlineMaterial;
        foreach (var obj in computerObjsToActivate)
        {
            obj.SetActive(true);
        }
        // Re-rendered so the probe picks up the online materials and the newly activated objects.
        computerReflectionProbe.RenderProbe();
        computerInteractable.interactable = true;
        // Stops the pending timer. The next line then completes look_around itself, covering the
        // case where the timer had not yet fired before the power objective is chained on.
        CancelInvoke("GiveTurnOnPower");
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("labsredux.look_around", "labsredux.turn_on_the_power_for_manual_override"));
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("labsredux.turn_on_the_power_for_manual_override", "labsredux.open_the_blast_door"));
    }

    public void OpenBlastDoor()
    {
        blastDoorAnimator.Play("OpenDoor");
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("labsredux.open_the_blast_door", "labsredux.escape_the_super_soldier"));
    }

    [ObjectiveCompletionMethod("labsredux.escape_the_super_soldier")]
    public void EscapeSuperSoldier()
    {
        // The door close and the hiding are held back half a second, while the objective moves on
        // and the save happens straight away.
        Invoke("EscapeSuperSoldierDelayedStuff", 0.5f);
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("labsredux.escape_the_super_soldier", "labsredux.investigate_the_commotion"));
        GameManager.instance.SaveQuickSave();
        if (SteamworksManager.Instance)
        {
            SteamworksManager.Instance.UnlockAchievement("TESTO");
        }
    }

    private void EscapeSuperSoldierDelayedStuff()
    {
        blastDoorAnimator.Play("CloseDoor");
        if (testo)
        {
            testo.SetActive(false);
        }
        realtimeLights.SetActive(false);
    }

    [ObjectiveCompletionMethod("labsredux.investigate_the_commotion")]
    public void InvestigateCommotion()
    {
        // Completes the objective as soon as it is marked done, then waits commotionWaitTime
        // before adding the elevator objective.
        ObjectiveSystem.instance.CompleteObjective("labsredux.investigate_the_commotion", false);
        Invoke("GiveGetToElevator", commotionWaitTime);
    }

    public void GiveGetToElevator()
    {
        ObjectiveSystem.instance.AddObjective("labsredux.get_to_the_elevator");
    }

    public void ExitLabs2()
    {
        // Cancels the timed GiveGetToElevator so it cannot add the objective again after the
        // player has left. The objective is added here directly, in case the timer never ran.
        CancelInvoke("GiveGetToElevator");
        ObjectiveSystem.instance.AddObjective("labsredux.get_to_the_elevator");
        ObjectiveSystem.instance.CompleteObjective("labsredux.get_to_the_elevator", false);
        FaderCanvas.instance.FadeOut(1f);
        ObjectiveSystem.instance.CompleteObjective("labsredux.get_to_the_elevator", false);
        if (MissionReportTracker.instance)
        {
            MissionReportTracker.instance.SaveMissionReportData();
        }
        // Lowers background loading priority for the asynchronous scene load that follows.
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        // 1.25 seconds gives the 1-second fade time to finish before ChangeScene loads the report
        // scene.
        Invoke("ChangeScene", 1.25f);
    }

    public void ChangeScene()
    {
        LevelFinished();
        // The report scene reads NextLevel; the residence scene is also unlocked for level
        // selection.
        PlayerPrefs.SetString("NextLevel", "GeneralFatResidenceScene");
        LevelProgressSerialization.UnlockLevel("GeneralFatResidenceScene");
        SceneManager.LoadSceneAsync("MissionReportScene");
    }
}
