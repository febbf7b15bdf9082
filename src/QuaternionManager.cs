/*
 * Runs a level's objective chain. Awake wires scene objects and picks the hacker spawn, and
 * Initialize finishes setup once GameManager reports ready. After that, the public Give and
 * Complete methods advance objectives when other components call them, and many hand the next step
 * on through Invoke delays. Flags such as intelCollected and playerCurrentArea, plus the two guard
 * lists switched on and off with AIDirector, carry state between steps. After a save loads,
 * CheckpointChecks replays the furthest completed objective with saving suppressed, and area
 * changes crossfade two music sources through one restartable coroutine.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class QuaternionManager : Manager
{
    /// <summary>
    /// Set in Awake after base.Awake; other components reach the manager through it.
    /// </summary>
    public static  QuaternionManager instance;
    public         bool              Initialized { get; private set; }
    public         bool              DrinkDelivered { get; private set; }
    public         Animator[]    DdrDoorwaysForSwitch => ddrDoorwaysForSwitch;

    [SerializeField] private Intel            intelPrefab;
    [SerializeField] private WallLever        switchForDoors;
    [SerializeField] private InteractableItem framedPortrait;
    [SerializeField] private Transform[]      hackerSpawns;
    [SerializeField] private AudioSource      stasiDialogueSource;

    [SerializeField] private GameObject neutralNpcsDdr;
    [SerializeField] private GameObject neutralNpcsFrg;

    [SerializeField] private GameObject eastSideTriggers;

    [SerializeField] private Transform searchForIntelMarker;
    [SerializeField] private Transform searchForIntelMarkerLastPos;
    
    /// <summary>
    /// Hidden from the Inspector and only read here, so guards must be in these lists before
    /// Initialize runs for the start-up deactivation to cover them.
    /// </summary>
    [NonSerialized]  public  readonly System.Collections.Generic.List<BaseNpcController> ddrGuards = new();
    [NonSerialized]  public  readonly System.Collections.Generic.List<BaseNpcController> normalGuards = new();

    [Header("Objective Triggers")]
    [SerializeField] private GameObject getToEastSideTrigger;
    [SerializeField] private GameObject getBackToWestSideTrigger;
    [SerializeField] private GameObject undergroundTriggerEntry;
    [SerializeField] private GameObject kitchenRoute0;
    [SerializeField] private GameObject kitchenRoute1;

    [Header("Objective delays")]
    [SerializeField] private float      talkToBartenderDelay;
    [SerializeField] private float      deliverPintToBartenderDelay;
    [SerializeField] private float      intelFoundDelay;
    [SerializeField] private float      stasiDialogueDelay;

    [Header("Ventilation stuff")]
    [SerializeField] private VentCover  ventCoverFRG;
    [SerializeField] private GameObject ventCoverDDR;
    [SerializeField] private GameObject ventCoverDDRNonpickable;
    
    [Header("Doors")]
    [SerializeField] private Animator kitchenDoorTunnel;
    [SerializeField] private Animator kitchenDoorBar;
    [SerializeField] private Animator tunnelsEntryDoor;
    [SerializeField] private ManualDoorAnim switchRoomDoor;
    [SerializeField] private Animator[] ddrDoorwaysForSwitch;
    [SerializeField] private ManualDoorAnim[] lockedDoors;

    [Header("Border Blocks")]
    [SerializeField] private GameObject borderBlockMesh;
    [SerializeField] private GameObject drinkSystemBlock;

    [Header("Music")] 
     [Range(0, 1)] [SerializeField] private float musicVolume = 1f;
     [Range(0, 1)] [SerializeField] private float musicVolumeStasi = 0.2f;
     [SerializeField] private float musicFadeDuration = 1f;
     [SerializeField] private AudioSource musicSourceFRG;
     [SerializeField] private AudioSource musicSourceDDR;
     /// <summary>
     /// Read by ChangeMusic to pick the fade target; the area triggers compare against it so
     /// re-entering the same area doesn't restart the fade.
     /// </summary>
     private QuaternionArea playerCurrentArea;
     /// <summary>
     /// Each starter stops this before starting a new fade, so at most one ChangeMusic runs;
     /// ChangeMusic clears it when done.
     /// </summary>
     private Coroutine musicCoroutine;

    /// <summary>
    /// Decides whether a bartender interaction is the first talk or the final intel hand-in.
    /// </summary>
    private bool intelCollected;

    private Bartender bartender;
    private GameObject drinkDeliveryToBartenderTriggerGameObject;
    private GameObject intelObj;

    public override void Awake()
    {
        // Both border blocks start hidden; CompleteSearchForIntel and the door checkpoint raise
        // them.
        borderBlockMesh.SetActive(false);
        drinkSystemBlock.SetActive(false);
        // Exactly one hacker spawn stays active, picked uniformly: with three spawns
        // Random.Range(0, 3) yields 0, 1 or 2. An empty array enables none.
        int hackerIndex = Random.Range(0, hackerSpawns.Length);
        for (int i = 0; i < hackerSpawns.Length; i++)
            hackerSpawns[i].gameObject.SetActive(i == hackerIndex);

        base.Awake();
        instance = this;

        bartender = FindObjectOfType<Bartender>();

        // Throws if the scene has no DrinkDeliveryToBartender; its object is hidden in Initialize
        // and shown again at the pick-up-pint step.
        drinkDeliveryToBartenderTriggerGameObject = FindObjectOfType<DrinkDeliveryToBartender>().gameObject;

        framedPortrait.interactable = false;

        foreach (var lockedDoor in lockedDoors)
            lockedDoor.locked = true;

        // Only the FRG source is audible at first; ChangeMusic crossfades from these levels.
        musicSourceFRG.volume = musicVolume;
        musicSourceDDR.volume = 0f;
    }

    /// <summary>
    /// Polls until GameManager reports ready, runs Initialize once, then disables this component so
    /// Update stops.
    /// </summary>
    private void Update()
    {
        if (!GameManager.instance.initialized)
            return;

        if (!Initialized)
            Initialize();

        enabled = false;
    }

    /// <summary>
    /// Puts objective objects into their opening state, spawns the intel, holds back the gadgets
    /// and normal guards, then schedules the save checks.
    /// </summary>
    private void Initialize()
    {
        Initialized = true;

        ventCoverDDR           .SetActive(true);
        ventCoverDDRNonpickable.SetActive(false);
        ventCoverFRG.pickable = false;
        drinkDeliveryToBartenderTriggerGameObject.SetActive(false);
        getToEastSideTrigger       .SetActive(false);
        getBackToWestSideTrigger   .SetActive(false);
        kitchenRoute0              .SetActive(false);
        kitchenRoute1              .SetActive(false);

        // Must run before CheckpointChecks, whose branches hide intelObj; with no IntelSpawnPos in
        // the scene intelObj stays null and those branches throw.
        SpawnIntel();

        // at start shrinkray primary fire is disabled
        PlayerWeaponSystem.instance.weapons[0].viewModel.GetComponent<ShrinkRay>().primaryFireDisabled = true;

        PlayerWeaponSystem.instance.ToggleGadgets(false);
        
        // Normal guards are parked and removed from AIDirector until an underground trigger or the
        // door checkpoint reactivates the Stasi among them.
        foreach (BaseNpcController guard in normalGuards)
        {
            guard.Deactivate();
            AIDirector.instance.RemoveNpcFromActiveList(guard.group);
        }

        // Runs 0.1 s later via Invoke, after the state above is in place.
        Invoke(nameof(CheckpointChecks), 0.1f);
    }

    /// <summary>
    /// Restores a loaded save by replaying the effects of the furthest completed objective; the
    /// onSaveLoad arguments keep the restore from writing a new quick save.
    /// </summary>
    private void CheckpointChecks()
    {
        Debug.Log("CheckpointChecks()");

        if (!ObjectiveSystem.instance)
            return;

        bool searchForIntelIsCompleted = false;
        bool findWayToOpenDoorIsCompleted = false;
            // if the save came from these places, we need to make some changes
        foreach (var c in ObjectiveSystem.instance.completedObjectives)
        {
            if (c.id.Equals("quaternion.search_for_intel"))
            {
                searchForIntelIsCompleted = true;
            }
            else if (c.id.Equals("quaternion.find_a_way_to_open_the_door"))
            {
                findWayToOpenDoorIsCompleted = true;
            }
        }

        // The door branch is tested first: a save with both objectives completed, e.g.
        // {search_for_intel, find_a_way_to_open_the_door}, takes only this branch, which reapplies
        // the intel step's effects itself.
        if (findWayToOpenDoorIsCompleted)
        {
            Debug.LogWarning("Find a way to open the door stuff");
            Player.instance.SaveLastPosition();

            borderBlockMesh.SetActive(true);
            drinkSystemBlock.SetActive(true);
            eastSideTriggers.SetActive(false);

            framedPortrait.interactable = true;

            ventCoverDDR.SetActive(false);
            ventCoverDDRNonpickable.SetActive(true);

            intelObj.SetActive(false);
            intelCollected = true;
            bartender.interactable = true;

            PlayerWeaponSystem.instance.ToggleGadgets(true);
            PlayerWeaponSystem.instance.weapons[0].viewModel.GetComponent<ShrinkRay>().primaryFireDisabled = false;

            neutralNpcsDdr.SetActive(false);
            // Swaps the DDR guards for the Stasi normal guards and plays the underground fade, as
            // entering the tunnels would.
            UndergroundTrigger();
            
            // Shows the first WallLever found as thrown and locks it.
            var lever = FindObjectOfType<WallLever>();
            lever.animator.SetBool(AnimationInfo.OPEN, true);
            lever.interactable = false;
            
            // true keeps CompleteFindWayToOpenTheDoor from quick-saving.
            FlipTheSwitch(true);
            
            neutralNpcsFrg.SetActive(false);
            undergroundTriggerEntry.SetActive(false);

            // Repeats UndergroundTrigger's activation filter; guards it already activated are
            // skipped by the IsActive check.
            foreach (var guard in normalGuards)
            {
                if (guard.isShrunkenVersion || guard.npcType != NpcType.Stasi || guard.IsActive || guard.IsDead)
                    continue;
                guard.Activate();
                AIDirector.instance.AddNpcToActiveList(guard.group);
            }
        }
        else if (searchForIntelIsCompleted)
        {
            Debug.LogWarning("Search for intel stuff");
            Player.instance.SaveLastPosition();
            intelObj.SetActive(false);
            // Sets the area to DDR and starts its fade before the intel step is replayed.
            EastSideTrigger();
            CompleteSearchForIntel(true);
        }
    }

    /// <summary>
    /// The position is saved on every call; the area change, fade and escape check run only when
    /// the player wasn't already in FRG.
    /// </summary>
    public void WestSideTrigger()
    {
        Player.instance.SaveLastPosition();
        if (playerCurrentArea == QuaternionArea.FRG)
            return;
        playerCurrentArea = QuaternionArea.FRG;

        if(musicCoroutine != null)
            StopCoroutine(musicCoroutine);
        musicCoroutine = StartCoroutine(nameof(ChangeMusic));

        // tally check
        foreach (var objective in ObjectiveSystem.instance.currentObjectives)
        {
            // Escape completes only while it is a current objective, so crossing west earlier in
            // the level just changes the music.
            if (objective.id.Equals("quaternion.escape_east_germany"))
            {
                CompleteEscapeEastGermany();
                break;
            }
        }
    }
    
    public void EastSideTrigger()
    {
        Player.instance.SaveLastPosition();
        if (playerCurrentArea == QuaternionArea.DDR)
            return;
        playerCurrentArea = QuaternionArea.DDR;

        if(musicCoroutine != null)
            StopCoroutine(musicCoroutine);
        musicCoroutine = StartCoroutine(nameof(ChangeMusic));
    }
    /// <summary>
    /// Guards swap on every call, but the area change, music fade and closing of the tunnel entry
    /// door happen only on first arrival underground.
    /// </summary>
    public void UndergroundTrigger()
    {
        Player.instance.SaveLastPosition();

        foreach (var guard in ddrGuards)
        {
            guard.Deactivate();
            AIDirector.instance.RemoveNpcFromActiveList(guard.group);
        }
        
        foreach (var guard in normalGuards)
        {
            // Only live, full-size Stasi guards not already active are activated.
            if (guard.isShrunkenVersion || guard.npcType != NpcType.Stasi || guard.IsActive || guard.IsDead)
                continue;
            guard.Activate();
            AIDirector.instance.AddNpcToActiveList(guard.group);
        }

        if (playerCurrentArea == QuaternionArea.Underground)
            return;
        playerCurrentArea = QuaternionArea.Underground;
        if(musicCoroutine != null)
            StopCoroutine(musicCoroutine);
        musicCoroutine = StartCoroutine(nameof(ChangeMusic));

        tunnelsEntryDoor.Play(AnimationInfo.CLOSE);
    }
    /// <summary>
    /// Like UndergroundTrigger but with no same-area return, so every call restarts the fade and
    /// replays the door's close animation.
    /// </summary>
    public void UndergroundTriggerEntry()
    {
        Player.instance.SaveLastPosition();

        foreach (var guard in ddrGuards)
        {
            guard.Deactivate();
            AIDirector.instance.RemoveNpcFromActiveList(guard.group);
        }
        
        foreach (var guard in normalGuards)
        {
            if (guard.isShrunkenVersion || guard.npcType != NpcType.Stasi || guard.IsActive || guard.IsDead)
                continue;
            guard.Activate();
            AIDirector.instance.AddNpcToActiveList(guard.group);
        }

        playerCurrentArea = QuaternionArea.Underground;
        if(musicCoroutine != null)
            StopCoroutine(musicCoroutine);
        musicCoroutine = StartCoroutine(nameof(ChangeMusic));

        tunnelsEntryDoor.Play(AnimationInfo.CLOSE);
    }

    public void DetectedOnBorder()
    {
        GameManager.instance.PlayerDied();
    }

    /// <summary>
    /// Places one intel at a uniformly random IntelSpawnPos; finding none only logs an error and
    /// leaves intelObj null.
    /// </summary>
    void SpawnIntel()
    {
        IntelSpawnPos[] spawnPos = FindObjectsOfType<IntelSpawnPos>();
        if (spawnPos.Length > 0)
        {
            int i = Random.Range(0, spawnPos.Length);
            var t = spawnPos[i].transform;
            intelObj = Instantiate(intelPrefab, t.position, t.rotation).gameObject;
        }
        else
            Debug.LogError("Couldn't find any IntelSpawnPos objects from scene!");
    }

    /// <summary>
    /// Locks the bartender at once; GiveStartingObjectives and CompleteSearchForIntel turn it back
    /// on.
    /// </summary>
    public void InteractWithBartender()
    {
        bartender.interactable = false;

        if (!intelCollected)
            CompleteTalkToBartender();
        else
            CompleteBringIntelToBartender();
    }

    public void GiveStartingObjectives()
    {
        bartender.interactable = true;
        ObjectiveSystem.instance.AddObjective("quaternion.talk_to_bartender");
    }

    /// <summary>
    /// Opens the route east: the FRG vent cover becomes pickable and the east-side trigger goes
    /// live, and the next objective arrives after talkToBartenderDelay seconds.
    /// </summary>
    public void CompleteTalkToBartender()
    {
        ventCoverFRG.pickable = true;
        getToEastSideTrigger.SetActive(true);

        bartender.StartTalkLoop();
        ObjectiveSystem.instance.CompleteObjective("quaternion.talk_to_bartender");
        Invoke(nameof(GiveGetToEastSide), talkToBartenderDelay);
    }

    void GiveGetToEastSide()
    {
        ObjectiveSystem.instance.AddObjective("quaternion.get_to_east_side");
    }

    public void CompleteGetToEastSide()
    {
        // The add right before the completion covers a player who reaches the east side before the
        // delayed GiveGetToEastSide has run.
        ObjectiveSystem.instance.AddObjective("quaternion.get_to_east_side");
        ObjectiveSystem.instance.CompleteObjective("quaternion.get_to_east_side");
        ObjectiveSystem.instance.AddObjective("quaternion.find_hacker");
    }

    /// <summary>
    /// Each step below passes CheckObjectiveInfo the id just finished and the id that follows it;
    /// this one also hands the player the ShrinkRay.
    /// </summary>
    public void CompleteFindHacker()
    {
        PlayerWeaponSystem.instance.ToggleGadget(WeaponType.ShrinkRay, true);
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("quaternion.find_hacker", "quaternion.shrink_hacker"));
    }

    public void CompleteShrinkHacker()
    {
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("quaternion.shrink_hacker", "quaternion.put_hacker_in_pint"));
    }

    public void CompletePutHackerInPint()
    {
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("quaternion.put_hacker_in_pint", "quaternion.take_pint_to_exchange"));
        // Gadgets stay off from here until GiveFindYourWayThroughTunnels.
        PlayerWeaponSystem.instance.ToggleGadgets(false);
    }

    public void CompleteTakePintToExchange()
    {
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("quaternion.take_pint_to_exchange", "quaternion.get_back_to_west_side"));
        getBackToWestSideTrigger.SetActive(true);
    }

    public void CompleteGetBackToWestSide()
    {
        DrinkDelivered = true;
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("quaternion.get_back_to_west_side", "quaternion.pick_up_pint"));
    }

    public void CompletePickUpThePint()
    {
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("quaternion.pick_up_pint", "quaternion.deliver_pint_to_bartender"));
        drinkDeliveryToBartenderTriggerGameObject.SetActive(true);
    }

    /// <summary>
    /// Ends the drink chain: hides the delivery trigger, opens the tunnel-side kitchen door and
    /// both kitchen route checkpoints, and gives search_for_intel after
    /// deliverPintToBartenderDelay.
    /// </summary>
    public void CompleteDeliverPintToBartender()
    {
        ObjectiveSystem.instance.CompleteObjective("quaternion.deliver_pint_to_bartender");
        bartender.StartTalkLoop2();

        drinkDeliveryToBartenderTriggerGameObject.SetActive(false);

        Invoke(nameof(GiveSearchForIntel), deliverPintToBartenderDelay);

        kitchenDoorTunnel.Play(AnimationInfo.OPEN);

        kitchenRoute0.SetActive(true);
        kitchenRoute1.SetActive(true);
    }

    public void GiveSearchForIntel()
    {
        ObjectiveSystem.instance.AddObjective("quaternion.search_for_intel");
    }

    /// <summary>
    /// Runs for both the live pickup and a save restore; onSaveLoad only skips the closing quick
    /// save.
    /// </summary>
    public void CompleteSearchForIntel(bool onSaveLoad = false)
    {
        Debug.Log("Intel found!");

        Player.instance.SaveLastPosition();

        borderBlockMesh.SetActive(true);
        drinkSystemBlock.SetActive(true);
        eastSideTriggers.SetActive(false);

        // Swaps the DDR vent cover for its non-pickable copy.
        ventCoverDDR.SetActive(false);
        ventCoverDDRNonpickable.SetActive(true);
        // With intelCollected set, the next InteractWithBartender ends the level.
        intelCollected = true;

        bartender.interactable = true;

        neutralNpcsFrg.SetActive(false);

        kitchenDoorTunnel.Play(AnimationInfo.CLOSE);

        tunnelsEntryDoor.Play(AnimationInfo.OPEN);

        ObjectiveSystem.instance.AddObjective("quaternion.search_for_intel");
        ObjectiveSystem.instance.CompleteObjective("quaternion.search_for_intel");

        // With intelFoundDelay 2 and stasiDialogueDelay 5, the Stasi audio starts at 2 s and the
        // tunnels objective arrives at 7 s.
        Invoke(nameof(PlayStasiAudio), intelFoundDelay);
        Invoke(nameof(GiveFindYourWayThroughTunnels), intelFoundDelay + stasiDialogueDelay);

        neutralNpcsDdr.SetActive(false);
        foreach (var guard in ddrGuards)
        {
            if (guard.isShrunkenVersion || guard.npcType != NpcType.Stasi || guard.IsActive || guard.IsDead)
                continue;
            guard.Activate();
            AIDirector.instance.AddNpcToActiveList(guard.group);
        }

        if (!onSaveLoad)
            GameManager.instance.SaveQuickSave();
    }

    /// <summary>
    /// Forces the Underground fade with no same-area check, so the music drops to musicVolumeStasi
    /// as the dialogue plays.
    /// </summary>
    public void PlayStasiAudio()
    {
        Debug.LogWarning("PlayStasiAudio");
        playerCurrentArea = QuaternionArea.Underground;
        if(musicCoroutine != null)
            StopCoroutine(musicCoroutine);
        musicCoroutine = StartCoroutine(nameof(ChangeMusic));

        stasiDialogueSource.Play();
    }

    /// <summary>
    /// Undoes the gadget and primary-fire lock set in Initialize and opens the bar-side kitchen
    /// door.
    /// </summary>
    public void GiveFindYourWayThroughTunnels()
    {
        kitchenDoorBar.Play(AnimationInfo.OPEN);

        PlayerWeaponSystem.instance.ToggleGadgets(true);
        PlayerWeaponSystem.instance.weapons[0].viewModel.GetComponent<ShrinkRay>().primaryFireDisabled = false;
        ObjectiveSystem.instance.AddObjective("quaternion.find_your_way_through_ddr_tunnels");
    }

    public void CompleteFindYourWayThroughTunnels()
    {
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("quaternion.find_your_way_through_ddr_tunnels", "quaternion.find_a_way_to_open_the_door"));

        // If the lever was already thrown, the door step completes as soon as the tunnels step
        // does.
        if (switchForDoors.isOn)
            FlipTheSwitch();
    }

    /// <summary>
    /// Locks the lever, unlocks and opens the switch room door, opens every linked doorway, then
    /// completes the door objective, passing onSaveLoad through.
    /// </summary>
    public void FlipTheSwitch(bool onSaveLoad = false)
    {
        switchForDoors.interactable = false;

        switchRoomDoor.UnlockAndOpen();

        foreach (var door in ddrDoorwaysForSwitch)
            door.Play(AnimationInfo.OPEN);

        CompleteFindWayToOpenTheDoor(onSaveLoad);
    }

    public void CompleteFindWayToOpenTheDoor(bool onSaveLoad = false)
    {
        framedPortrait.interactable = true;
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("quaternion.find_a_way_to_open_the_door", "quaternion.escape_east_germany"));
        if(!onSaveLoad)
            GameManager.instance.SaveQuickSave();
    }

    /// <summary>
    /// Reached from WestSideTrigger; brings back the FRG neutral NPCs and puts the gadgets away.
    /// </summary>
    public void CompleteEscapeEastGermany()
    {
        neutralNpcsFrg.SetActive(true);

        PlayerWeaponSystem.instance.ToggleGadgets(false);

        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("quaternion.escape_east_germany", "quaternion.bring_intel_to_bartender"));
    }

    public void CompleteBringIntelToBartender()
    {
        ObjectiveSystem.instance.CompleteObjective("quaternion.bring_intel_to_bartender");
        ExitLevel();
    }

    /// <summary>
    /// true moves the intel marker to the second kitchen route; false moves it to its final
    /// position.
    /// </summary>
    public void KitchenRoute(bool firstCheckpoint)
    {
        Player.instance.SaveLastPosition();
        if (firstCheckpoint)
            searchForIntelMarker.position = kitchenRoute1.transform.position;
        else
            searchForIntelMarker.position = searchForIntelMarkerLastPos.position;
    }

    public void ExitLevel()
    {
        LevelProgressSerialization.UnlockLevel("CutsceneQuaternionOutro");

        FaderCanvas.instance.FadeOut(1f);

        if (MissionReportTracker.instance)
            MissionReportTracker.instance.SaveMissionReportData();

        // Low priority gives async loads less time per frame, keeping the fade smooth while the
        // next scene loads.
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        // 1.5 s leaves the 1 s fade time to finish before the scene change.
        Invoke(nameof(ChangeScene), 1.5f);
    }

    public void ChangeScene()
    {
        LevelFinished();

        SceneManager.LoadSceneAsync("MissionReportScene");
    }
    
    /// <summary>
    /// Each frame lerps from the current value toward the target by t, with t rising from 0 to 1
    /// over musicFadeDuration, so changes ease out rather than run linearly; the first pass (t = 0)
    /// changes nothing. A musicFadeDuration of 0 sends t to infinity after that pass, so the
    /// volumes stay put.
    /// </summary>
    IEnumerator ChangeMusic()
    {
        switch (playerCurrentArea)
        {
            case QuaternionArea.FRG:
            {
                float t = 0;
                while (t < 1f)
                {
                    musicSourceFRG.volume = Mathf.Lerp(musicSourceFRG.volume, musicVolume, t);
                    musicSourceDDR.volume = Mathf.Lerp(musicSourceDDR.volume, 0f, t);
                    yield return null;
                    t += Time.deltaTime / musicFadeDuration;
                }
                break;
            }
            case QuaternionArea.DDR:
            {
                float t = 0;
                while (t < 1f)
                {
                    musicSourceFRG.volume = Mathf.Lerp(musicSourceFRG.volume, 0f, t);
                    musicSourceDDR.volume = Mathf.Lerp(musicSourceDDR.volume, musicVolume, t);
                    // Blend 0.85 makes the DDR source mostly 3D; the Underground case returns it
                    // to 2D.
                    musicSourceDDR.spatialBlend = Mathf.Lerp(musicSourceDDR.spatialBlend, .85f, t);
                    yield return null;
                    t += Time.deltaTime / musicFadeDuration;
                }
                break;
            }
            case QuaternionArea.Underground:
            {
                float t = 0;
                while (t < 1f)
                {
                    musicSourceFRG.volume = Mathf.Lerp(musicSourceFRG.volume, 0, t);
                    musicSourceDDR.volume = Mathf.Lerp(musicSourceDDR.volume, musicVolumeStasi, t);
                    musicSourceDDR.spatialBlend = Mathf.Lerp(musicSourceDDR.spatialBlend, 0f, t);
                    yield return null;
                    t += Time.deltaTime / musicFadeDuration;
                }
                break;
            }
            default:
                // Any area without a case throws here.
                throw new ArgumentOutOfRangeException();
        }
        // Clearing the handle lets the next starter skip StopCoroutine.
        musicCoroutine = null;
    }
}
