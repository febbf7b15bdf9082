/*
 * Runs the operation level's scripted chain, from opening the blast doors through the laser
 * corridors to the exit. Each public step plays door animations and switches laser grid groups on
 * or off. It then passes ObjectiveSystem the id it handles, paired with the id of the following
 * step. Quick saves follow the blast doors closing, entry to the first laser corridor and the end
 * of the second corridor. ExitOperation fades out and, after a delay, ChangeScene unlocks the next
 * level and loads the report scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;

public class OperationManager : Manager
{
    public static OperationManager instance;

    public Animator blastDoorsAnim;
    public GameObject blastDoorsPlayerBlock;

    public Animator sideroomDoorsAnim;

    public Animator elevatorDoorsAnim;

    [SerializeField] private LaserGrid[] firstSetOfLasers;
    [SerializeField] private LaserGrid[] firstLaserCorridorLasers;
    [SerializeField] private LaserGrid[] secondLaserCorridorLasers;
    [SerializeField] private LaserGrid[] descendTubeLasers;

    bool firstLaserCorridorSaved = false;
    bool blastDoorClosed = false;

    bool elevatorActivated = false;

    public override void Awake()
    {
        // The block object starts active. Only OpenBlastDoors switches it off, and
        // MakeYourWayToBlastDoors switches it back on.
        blastDoorsPlayerBlock.SetActive(true);
        base.Awake();
        instance = this;
    }

    private void Update()
    {
        if (!GameManager.instance.initialized)
            return;

        // Initialize runs once, on the first frame GameManager reports ready; turning the
        // component off stops further Update calls.
        Initialize();

        enabled = false;
    }

    private void Initialize()
    {
        var playerWeaponSystem = Player.instance.playerWeaponSystem;

        foreach (var weapon in playerWeaponSystem.weapons)
        {
            if (weapon.weaponType == WeaponType.Spytacles)
            {
                weapon.isEnabled = false;
                // Only the first Spytacles weapon found is disabled.
                break;
            }
        }
    }

    public void QuickSaveBeforeFirstLaserCorridor()
    {
        foreach(LaserGrid lasers in firstLaserCorridorLasers)
        {
            lasers.LasersActive = true;

        }

        foreach (LaserGrid lasers in secondLaserCorridorLasers)
        {

            lasers.LasersActive = true;
        }

        // Both corridors' lasers are re-armed on every call, but the quick save is taken only the
        // first time.
        if (!firstLaserCorridorSaved)
        {
            firstLaserCorridorSaved = true;

            GameManager.instance.SaveQuickSave();
        }
    }

    public void GiveStartingObjectives()
    {
        ObjectiveSystem.instance.AddObjective("operation.open_blast_doors");
    }

    public void OpenBlastDoors()
    {
        blastDoorsPlayerBlock.SetActive(false);

        blastDoorsAnim.Play("OpenDoors");

        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("operation.open_blast_doors", "operation.flip_the_switch"));
    }

    public void FlipTheSwitch()
    {
        sideroomDoorsAnim.Play("OpenDoors");

        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("operation.flip_the_switch", "operation.make_your_way_to_blast_doors"));
    }

    [ObjectiveCompletionMethod("operation.make_your_way_to_blast_doors")]
    public void MakeYourWayToBlastDoors()
    {
        blastDoorsPlayerBlock.SetActive(true);

        foreach (LaserGrid lasers in firstSetOfLasers)
        {
            lasers.LasersActive = true;
            
        }

        // If flip_the_switch was neither completed nor failed, the player reached this step
        // without it, so it is failed and this step's objective is added before the check below.
        if (ObjectiveSystem.instance.completedObjectives.All(x => x.id != "operation.flip_the_switch"))
        {
            if (ObjectiveSystem.instance.failedObjectives.All(x => x.id != "operation.flip_the_switch"))
            {
                ObjectiveSystem.instance.FailObjective("operation.flip_the_switch", false);
                ObjectiveSystem.instance.AddObjective("operation.make_your_way_to_blast_doors");
            }
        }


        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("operation.make_your_way_to_blast_doors", "operation.activate_elevator"));


        // The flag stops the doors from closing and the game from quick saving again on a later
        // call. The close and the save run one frame later, after the lasers are already on.
        if (!blastDoorClosed)
        {
            StartCoroutine(WaitFrame(() =>
            {
                blastDoorsAnim.StopPlayback();
                blastDoorsAnim.Play("CloseDoors");
                blastDoorClosed = true;
                GameManager.instance.SaveQuickSave();
            }));
        }
        
    }
    private IEnumerator WaitFrame(System.Action callback)
    {
        yield return null;

        callback();
    }

    public void ActivateElevator()
    {
        // The flag makes a second activation do nothing, so the laser grids are not switched
        // again.
        if (elevatorActivated)
            return;

        elevatorActivated = true;

        elevatorDoorsAnim.Play("OpenDoors");

        foreach (LaserGrid lasers in firstSetOfLasers)
        {
            lasers.LasersActive = false;
        }

        foreach (LaserGrid lasers in firstLaserCorridorLasers)
        {
            lasers.LasersActive = true;
        }

        foreach (LaserGrid lasers in secondLaserCorridorLasers)
        {
            lasers.LasersActive = true;
        }

        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("operation.activate_elevator", "operation.survive_laser_corridor"));
    }

    [ObjectiveCompletionMethod("operation.survive_laser_corridor")]
    public void SurviveLaserCorridor()
    {
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("operation.survive_laser_corridor", "operation.survive_second_laser_corridor"));
    }

    [ObjectiveCompletionMethod("operation.survive_second_laser_corridor")]
    public void SurviveSecondLaserCorridor()
    {
        // Both corridor groups are switched off and the descent tube's lasers on before the quick
        // save is taken.
        foreach (LaserGrid lasers in firstLaserCorridorLasers)
        {
            lasers.LasersActive = false;
        }

        foreach (LaserGrid lasers in secondLaserCorridorLasers)
        {
            lasers.LasersActive = false;
        }

        foreach (LaserGrid lasers in descendTubeLasers)
        {
            lasers.LasersActive = true;
        }

        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("operation.survive_second_laser_corridor", "operation.descend_to_bottom"));

        GameManager.instance.SaveQuickSave();
    }

    public void DescendToBottom()
    {
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("operation.descend_to_bottom", "operation.get_to_elevator"));
    }

    public void ExitOperation()
    {
        // The objective is added here and completed straight away, since no earlier step in this
        // class adds it with AddObjective.
        ObjectiveSystem.instance.AddObjective("operation.get_to_elevator");
        ObjectiveSystem.instance.CompleteObjective("operation.get_to_elevator", false);

        if (SteamworksManager.Instance)
        {
            SteamworksManager.Instance.UnlockAchievement("OPERATION_COMPLETE");
        }

        FaderCanvas.instance.FadeOut(1f);

        if (MissionReportTracker.instance)
        {
            MissionReportTracker.instance.SaveMissionReportData();
        }

        Application.backgroundLoadingPriority = ThreadPriority.Low;
        // The 1.25 second delay outlasts the 1 second fade, so the scene changes after the fade
        // has finished.
        Invoke(nameof(ChangeScene), 1.25f);
    }

    public void ChangeScene()
    {
        LevelFinished();

        // LabsScene is stored under NextLevel before the report scene loads.
        PlayerPrefs.SetString("NextLevel", "LabsScene");

        LevelProgressSerialization.UnlockLevel("LabsScene");
        SceneManager.LoadSceneAsync("MissionReportScene");
    }
}
