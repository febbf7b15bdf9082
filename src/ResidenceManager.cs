/*
 * Runs the residence level. It covers a timed lockdown of the first room, investigation triggers
 * that open and close doors, a broadcast by General Fat built from earlier-level results, a
 * miniature car escape with respawn checkpoints, and an optional three-patch corn burning
 * objective. CheckTheTable starts the broadcast, and the speech length it computes schedules
 * CompleteCheckTheTable, which hands the player the car. ResetSlavda returns the car to the last
 * checkpoint in an unbroken run of triggered ones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ResidenceManager : Manager
{
    public static ResidenceManager instance;

    [Header("Slavda theme")]
    [SerializeField]
    private AudioClip slavdaTheme;

    [Header("General")]
    [SerializeField]
    private GameObject resetCarCanvas;
    /// <summary>
    /// Counted down by Update while the lounge door animator is disabled. When it reaches zero or
    /// below, the door animator is enabled.
    /// </summary>
    [SerializeField]
    private float firstRoomLockdownTime;

    [SerializeField]
    private Transform slavda;
    /// <summary>
    /// Checkpoint transforms with triggered flags. Index 0 is where the car escape starts and the
    /// fallback reset point.
    /// </summary>
    public SlavdaCheckpoints[] slavdaCheckpoints;

    [SerializeField]
    public GameObject greenhouseCornPlants;
    /// <summary>
    /// One flag per corn patch; ids passed to TorchCornPatch must be 0 to 2.
    /// </summary>
    private readonly bool[] cornPatchBurned = new bool[3];

    [SerializeField]
    private GameObject bridgeBlocker;
    [SerializeField]
    private GameObject diningRoomDoorBlocker;
    [SerializeField]
    private GameObject hallwayDoorBlocker;

    [Header("Door animators")]
    [SerializeField]
    private Animator doorLoungeAnimator;
    [SerializeField]
    private Animator doorInvestigateFurtherAnimator;
    [SerializeField]
    private Animator doorDiningRoomAnimator;

    [Header("Markers")]
    [SerializeField]
    private Transform investigateMarker;
    /// <summary>
    /// The investigate marker moves to this position once the lockdown ends.
    /// </summary>
    [SerializeField]
    private Vector3 investigateMarkerPos2;
    [SerializeField]
    private Transform escapeDiningRoomMarker;

    /// <summary>
    /// Trigger 1 only counts after trigger 0 has been hit, and the flag is cleared once trigger 1
    /// fires.
    /// </summary>
    private bool firstInvestigateTriggerTriggered;

    [Header("General Fat Custom Speech")]
    private bool generalOnAir;
    [SerializeField]
    private GeneralFatTelevision tv;
    [SerializeField]
    private AudioClip[] startingLines;
    [SerializeField]
    private AudioClip eierkopfCuba;
    [SerializeField]
    private AudioClip eierkopfLondon;
    [SerializeField]
    private AudioClip eierkopfWashington;
    [SerializeField]
    private AudioClip burnedBooks;
    [SerializeField]
    private AudioClip shreddedNotes;
    [SerializeField]
    private AudioClip torchedWeed;
    [SerializeField]
    private AudioClip torchedCorn;

    public override void Awake()
    {
        base.Awake();

        instance = this;

        // The car reset canvas is hidden at scene start.
        resetCarCanvas.SetActive(false);
    }

    private float CustomSpeech()
    {
        // The return value is a fixed sum, not the clip lengths: 17.5 seconds plus an extra for
        // each added clip. For example, an archives report holding shred_notes with all corn
        // burned gives 17.5 + 9 + 4.5 = 31 seconds.
        float waitTime = 17.5f;
        List<AudioClip> dialogueClips = new List<AudioClip>();
        dialogueClips.AddRange(startingLines);
        print("Bolsco lines: ");
        print("startingLines");
        if (MissionReportDataSerialization.CheckIfMissionReportDataExists("ArchivesScene"))
        {
            MissionReportData missionReportData = MissionReportDataSerialization.GetMissionReportData("ArchivesScene");
            // Each branch breaks, so only the first matching archives objective in list order adds
            // a clip; later matches are ignored.
            foreach (Objective objective in missionReportData.objectives)
            {
                if (objective.id.Equals("archives.eierkopf_cuba"))
                {
                    waitTime += 7f;
                    dialogueClips.Add(eierkopfCuba);
                    print("eierkopf cuba");
                    break;
                }
                else if (objective.id.Equals("archives.eierkopf_london"))
                {
                    waitTime += 4f;
                    dialogueClips.Add(eierkopfLondon);
                    print("eierkopf london");
                    break;
                }
                else if (objective.id.Equals("archives.eierkopf_DC"))
                {
                    waitTime += 5f;
                    dialogueClips.Add(eierkopfWashington);
                    print("eierkopf dc");
                    break;
                }
                else if (objective.id.Equals("archives.burn_books"))
                {
                    waitTime += 5f;
                    dialogueClips.Add(burnedBooks);
                    print("burned books");
                    break;
                }
                else if (objective.id.Equals("archives.shred_notes"))
                {
                    waitTime += 9f;
                    dialogueClips.Add(shreddedNotes);
                    print("shredded notes");
                    break;
                }
            }
        }
        // The corn line is added only when all three patches are burned.
        if (cornPatchBurned[0] && cornPatchBurned[1] && cornPatchBurned[2])
        {
            waitTime += 4.5f;
            dialogueClips.Add(torchedCorn);
            print("torched corn");
        }

        DialogueManager.instance.PlayDialogue(dialogueClips.ToArray(), 0.15f, true);
        return waitTime;
    }

    private void Update()
    {
        // Once the lounge animator is enabled, Update returns early, so the door opening and the
        // marker move happen only once.
        if (doorLoungeAnimator.enabled)
            return;

        if (firstRoomLockdownTime > 0)
        {
            firstRoomLockdownTime -= Time.deltaTime;
        }
        else
        {
            doorLoungeAnimator.enabled = true;
            investigateMarker.position = investigateMarkerPos2;
        }
    }

    public void SlavdaCheckpointTriggered(int id)
    {
        Debug.Log("Slavda checkpoint " + id);
        // id must index slavdaCheckpoints. The marker moves on to the next checkpoint; at the last
        // checkpoint it stays where it is.
        slavdaCheckpoints[id].triggered = true;
        if (id + 1 < slavdaCheckpoints.Length)
        {
            escapeDiningRoomMarker.position = slavdaCheckpoints[id + 1].checkpoint.position;
        }
    }

    public void ResetSlavda()
    {
        // Starts at checkpoint 0 whatever its flag, and walks forward only while flags stay set.
        // With flags false, true, false, true, the car resets to index 1, and index 3 is ignored.
        Transform resetPosition = slavdaCheckpoints[0].checkpoint;

        for (int i = 1; i < slavdaCheckpoints.Length; i++)
        {
            if (slavdaCheckpoints[i].triggered)
                resetPosition = slavdaCheckpoints[i].checkpoint;
            else
                break;
        }

        slavda.position = resetPosition.position;
        slavda.rotation = resetPosition.rotation;
    }

    public void GiveStartingObjectives()
    {
        ObjectiveSystem.instance.AddObjective("residence.investigate_the_residence");
    }

    public void GiveTorchTheSuperCorn()
    {
        ObjectiveSystem.instance.AddObjective("residence.torch_the_super_corn");
    }

    public void TorchCornPatch(int id)
    {
        cornPatchBurned[id] = true;

        foreach (bool cornPatch in cornPatchBurned)
        {
            if (!cornPatch)
                return;
        }

        // Reached only when all three patches are burned. A later call for any id runs this
        // completion again.
        ObjectiveSystem.instance.CompleteObjective("residence.torch_the_super_corn", false);
    }

    public void InvestigateFurtherTrigger(int id)
    {
        if (id == 0)
        {
            firstInvestigateTriggerTriggered = true;
        }
        else if (firstInvestigateTriggerTriggered && id == 1)
        {
            firstInvestigateTriggerTriggered = false;
            doorInvestigateFurtherAnimator.enabled = true;
            ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("residence.investigate_the_residence", "residence.investigate_further"));
        }
        else if (id == 2)
        {
            // Trigger 2 removes the corn and fails its objective, closes the door behind the
            // player and blocks the hallway.
            greenhouseCornPlants.SetActive(false);
            ObjectiveSystem.instance.FailObjective("residence.torch_the_super_corn", false);
            doorInvestigateFurtherAnimator.Play("CloseDoor");
            hallwayDoorBlocker.SetActive(true);
        }
    }

    public void InvestigateFurther()
    {
        doorDiningRoomAnimator.Play("CloseDoors");
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("residence.investigate_further", "residence.check_the_table"));
        diningRoomDoorBlocker.SetActive(true);
    }

    public void CheckTheTable()
    {
        // The TV starts 3.75 seconds later. CustomSpeech plays the dialogue straight away, and its
        // returned time schedules the table objective's completion.
        Invoke("StartTv", 3.75f);
        Invoke("CompleteCheckTheTable", CustomSpeech());
    }

    private void StartTv()
    {
        tv.StartTv();
    }

    public void CompleteCheckTheTable()
    {
        ObjectiveSystem.instance.CompleteObjective("residence.check_the_table", false);
        // The TV broadcast has ended with the speech: the car objective follows at once.
        GiveGetIntoSlavda();
    }

    public void GiveGetIntoSlavda()
    {
        // Hands over the car: the TV is shut down, the car becomes interactable, the marker goes
        // to checkpoint 0, and the bridge blocker is removed.
        tv.ShutdownTv();
        slavda.GetComponent<Slavda>().MakeInteractable();
        ObjectiveSystem.instance.AddObjective("residence.get_into_the_miniature_car");
        escapeDiningRoomMarker.position = slavdaCheckpoints[0].checkpoint.position;
        bridgeBlocker.SetActive(false);
    }

    public void GetIntoSlavda()
    {
        // Switches to the car theme as soon as the player gets in.
        MusicManager.instance.StartAlternativeMusic(slavdaTheme);
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("residence.get_into_the_miniature_car", "residence.escape_the_dining_room"));
    }

    public void EscapeDiningRoomDone()
    {
        // Completes the car objective, adds the dining room escape and immediately chains it on to
        // escaping the residence.
        ObjectiveSystem.instance.CompleteObjective("residence.get_into_the_miniature_car", false);
        ObjectiveSystem.instance.AddObjective("residence.escape_the_dining_room");
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("residence.escape_the_dining_room", "residence.escape_the_residence"));
    }

    public void EscapeResidence()
    {
        FaderCanvas.instance.FadeOut(1f);
        ObjectiveSystem.instance.CompleteObjective("residence.escape_the_residence", false);
        if (MissionReportTracker.instance)
        {
            MissionReportTracker.instance.SaveMissionReportData();
        }
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        // 1.5 seconds lets the 1-second fade time finish before ChangeScene.
        Invoke("ChangeScene", 1.5f);
    }

    public void ChangeScene()
    {
        LevelFinished();
        // Sets the labs warehouse as the next level and unlocks it, then loads the report scene.
        PlayerPrefs.SetString("NextLevel", "LabsWarehouseScene");
        LevelProgressSerialization.UnlockLevel("LabsWarehouseScene");
        SceneManager.LoadSceneAsync("MissionReportScene");
    }
}
