// The missions of the train, the office, the operation, the labs, the labs redux and the archives:
// each level's scene as its Unity scene holds it (LevelScene.BuildLevel plus the mission script and the level
// objects its inspector fields and events reference), played from the level start to the mission report.
using System;
using System.IO;
using System.Linq;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each test plays one level's mission from its start to the mission report. It builds the level's
/// objects in code and wires their events with persistent listeners, the way the level's inspector
/// does. It registers that build under the scene's name, starts the game from the menu and loads
/// the level. The test then drives the player with Use, Press and GameFromMenu.Enter. After each
/// step it checks objectives, the checkpoint file, achievements, collectibles, animator states and
/// PlayerPrefs. Load reloads a level from its checkpoint, so checks made after it show what the
/// save restored. Finished closes every mission test by checking the report scene, the unlocked
/// next level, the difficulty record, the deleted checkpoint and the error log.
/// </summary>
public class LevelMissionTests : InLevelTest
{
    /// <summary>Registers the level's scene and its objectives, starts the game at its title screen (Steam) and
    /// loads the level.</summary>
    static void StartMission(string scene, Action build, params string[] objectives)
    {
        // ObjectiveData is a shared Resources asset. Adding an entry for this scene makes its
        // objective ids known to the objective system, with only the id of each Objective set.
        // When no objectives are passed, as in the swipe machine draw test and the train test, the
        // asset is left as it is.
        var data = Resources.Load<ObjectiveDataSO>("ObjectiveData");
        // Append builds a new sequence, and ToArray replaces the asset's array with it. Any entry
        // already in the asset stays in front of the new one.
        if (objectives.Length > 0) data.objectiveData = data.objectiveData.Append(new ObjectiveData
        {
            sceneName = scene, objectives = objectives.Select(id => new Objective { id = id }).ToArray(),
        }).ToArray();
        // The builder runs when the scene is loaded. The Level scene (the train) gets
        // LevelScene.Build, and every other name gets the shared BuildLevel. After either one, the
        // mission's own build adds the level's objects, so those objects are built again on every
        // Load.
        SceneManager.RegisterScene(scene, () => { if (scene == Scenes.Level) LevelScene.Build(); else LevelScene.BuildLevel(); build(); });
        // The game is started from the menu before the first load. The level is then entered the
        // way a player enters it, rather than being opened on its own.
        GameFromMenu.StartGame();
        Load(scene);
    }

    /// <summary>Loads the level again: from its checkpoint when one was saved.</summary>
    static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        // Waiting for the level start lets a caller assert right after Load without running the
        // engine first.
        WaitForLevelStart();
    }

    /// <summary>
    /// Current looks only at the objectives that are active now. Completed asks the objective
    /// system, and Failed reads its failed list, so one id can pass Completed or Failed only after
    /// it has left the current list.
    /// </summary>
    static bool Current(string id) => ObjectiveSystem.instance.currentObjectives.Any(o => o.id == id);
    static bool Completed(string id) => ObjectiveSystem.instance.ObjectiveExistsInCompletedObjectives(id);
    static bool Failed(string id) => ObjectiveSystem.instance.failedObjectives.Any(o => o.id == id);
    /// <summary>
    /// The collectible is read from the serialized collectible data. A true result means the pickup
    /// was recorded there, not merely shown on screen.
    /// </summary>
    static bool Found(StoryCollectible collectible) => CollectibleSerialization.GetCollectibleData().storyCollectibleData.Contains(collectible);
    /// <summary>
    /// Only layer 0 and its current state are checked. A state that was entered and has already
    /// been left reads false.
    /// </summary>
    static bool Playing(Animator animator, string state) => animator.GetCurrentAnimatorStateInfo(0).IsName(state);
    /// <summary>
    /// Single throws when the weapon list has no entry or several entries of that type. A gadget
    /// missing from the player therefore fails the test at this call, not at the assertion that
    /// uses it.
    /// </summary>
    static Weapons Gadget(WeaponType type) => Player.instance.playerWeaponSystem.weapons.Single(w => w.weaponType == type);
    /// <summary>
    /// The checkpoint path comes from the active scene's name: in OfficeScene it is
    /// persistentDataPath/OfficeScene_save.json. Tests read it as text to see which objective id
    /// the checkpoint stored.
    /// </summary>
    static string SaveFile => Path.Combine(Application.persistentDataPath, SceneManager.GetActiveScene().name + "_save.json");

    /// <summary>The player walks up to the item, looks at it and uses it.</summary>
    static void Use(Component item)
    {
        AimAt(item);
        // The use goes to what the player is aiming at, so AimAt has to come first.
        Press("Use");
    }

    /// <summary>Something the player uses (tag "Interactable") whose use calls the method, as wired in the inspector.</summary>
    static T Interactable<T>(string name, float x, Func<T, UnityAction> onUse = null) where T : InteractableItem
    {
        // Items stand in a row along x, at eye height and 4 units ahead. For example,
        // Interactable("Server", -4) stands at (-4, Eyes, 4), and its "Interactable" tag lets the
        // player use it.
        var item = Item<T>(name, "Interactable", new Vector3(x, Eyes, 4));
        // onUse is given the built item, so it can name a method of that item (s =>
        // s.InsertFloppy) or of another object (_ => labs.ExitLabs). When onUse is null, the event
        // gets no listener.
        if (onUse != null) item.interactEvent.AddPersistentListener(onUse(item));
        return item;
    }

    /// <summary>A trigger box of the level that calls the method when the player walks in.</summary>
    static PlayerTriggerEvent Trigger(string name, UnityAction onEnter) => LevelScene.PlayerTrigger(name, TriggerSpot(), onEnter);

    /// <summary>The video tutorials that the level's pickups show.</summary>
    static void Tutorials(params string[] tutorials)
    {
        // The canvas is searched with inactive objects included. Each name is paired with a new
        // empty child of the canvas named name + "Video", so "stopwatch" gets "stopwatchVideo".
        // The new array replaces any tutorials the canvas already held.
        Object.FindObjectOfType<VideoTutorialCanvas>(true).tutorials = tutorials.Select(name => new GameObjectToTutorialName
        {
            tutorialName = name, tutorialGameObject = Add<Transform>(name + "Video", Vector3.zero, Object.FindObjectOfType<VideoTutorialCanvas>(true).transform).gameObject,
        }).ToArray();
    }

    /// <summary>The level has ended: the report scene shows its run, the next level is unlocked and the
    /// level is recorded as finished on the difficulty played.</summary>
    static MissionReportData Finished(string scene, SceneNameAsEnum level, string nextLevel, bool continues = true)
    {
        // Engine time runs for up to 5 seconds until the report scene is active. After it, another
        // 0.2 seconds run before the report's saved data is read.
        Engine.RunUntil(() => GameFromMenu.ActiveScene == Scenes.Report, 5f);
        Engine.Run(0.2f);
        // The report holds the run of the level that was just finished; its sceneName must be the
        // level's scene.
        MissionReportData data = MissionReportDataSerialization.GetMissionReportDataOfLatestCompletedMission();
        Assert.Equal(scene, data.sceneName);
        Assert.Contains(LevelProgressSerialization.GetLevelProgressData().levelProgressData, p => p.levelName == nextLevel && p.unlocked);
        // The archives pass continues: false, and their NextLevel preference is not checked. Every
        // other mission expects the preference to name the level after it.
        if (continues) Assert.Equal(nextLevel, PlayerPrefs.GetString("NextLevel"));
        // Difficulty data is indexed by the level enum. No test sets a difficulty, so the recorded
        // value must be Normal.
        Assert.Equal((int)Difficulty.Normal, DifficultySerialization.GetData()[(int)level]);
        // The path is built from the scene parameter because SaveFile uses the active scene, which
        // is now the report. The level's checkpoint must be gone once the level is finished.
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, scene + "_save.json")));
        // Debug.errors collects errors logged during the whole run, so an error raised in any step
        // of the mission fails here.
        Assert.Empty(Debug.errors);
        return data;
    }

    // ----- Office -----

    OfficeManager office;
    /// <summary>
    /// Fields filled by Office() and read by the office tests. Because the build runs on every
    /// load, a test reads them again after each Load.
    /// </summary>
    Hackable server;
    EquippableItem stopwatch;
    SwipeMachine swipeMachine;
    VaultDoor vault;
    /// <summary>
    /// The swipe machine's renderer with three material slots; the vault test checks slots 1 and 2
    /// once access is granted.
    /// </summary>
    MeshRenderer lamps;

    /// <summary>The office: the server to hack, the stopwatch, five cubicles where the swipe machine hides the
    /// keycards (the valid one opens the vault) and the vault door to the operation.</summary>
    void Office()
    {
        // Each manager gets its level's enum value as levelId, the same way Operation, Labs,
        // LabsRedux and Archives set theirs.
        office = Add<OfficeManager>("OfficeManager", Vector3.zero);
        office.levelId = (int)SceneNameAsEnum.Office;
        Tutorials("stopwatch");

        // Using the server inserts the floppy. With noHackingGame set, the test expects the hack
        // to be complete right after Use(server).
        server = Interactable<Hackable>("Server", -4, s => s.InsertFloppy);
        SetField(server, "noHackingGame", true);
        // The checkpoint keeps the hack under this id.
        server.hackableObjectIdForSave = "office.hack_server";
        var screen = Add<TextMeshProUGUI>("Screen", Vector3.zero, server.transform);
        // The text ends in "cubicle " because the test expects the valid keycard's cubicle id
        // appended to it, as in "Valid keycard in cubicle " + cubicleID.
        screen.text = "Valid keycard in cubicle ";
        SetField(server, "screenTextField", screen);
        SetField(server, "screenTextAlarm", Add<Transform>("AlarmText", Vector3.zero, server.transform).gameObject);
        // Completing the hack calls the manager, and after that the stopwatch objective is
        // current.
        server.hackingCompletedEvent.AddPersistentListener(office.HackingCompleted);

        // The "Equippable" tag makes it a pickup. gadgetName ties it to the stopwatch weapon,
        // which the test expects to be enabled and equipped after the pickup.
        stopwatch = Item<EquippableItem>("Stopwatch", "Equippable", new Vector3(-2, Eyes, 4));
        stopwatch.gadgetName = "Stopwatch";
        stopwatch.equipEvent.AddPersistentListener(office.PickupUpStopwatch);

        // The swipe machine's own Interact runs on use; it swipes the keycard the player holds.
        swipeMachine = Interactable<SwipeMachine>("SwipeMachine", 0, s => s.Interact);
        // Linking the server lets the server's screen name the cubicle of the valid keycard.
        swipeMachine.hackableServer = server;
        swipeMachine.doors = Add<Animator>("VaultDoors", new Vector3(0, 0, 8));
        swipeMachine.screenText = Add<TextMeshProUGUI>("SwipeScreen", Vector3.zero, swipeMachine.transform);
        swipeMachine.accessGrantedTxt = "ACCESS GRANTED";
        swipeMachine.audioSource = swipeMachine.gameObject.AddComponent<AudioSource>();
        swipeMachine.invalidKeyCardSound = LevelScene.Clip("InvalidKeycard", 1);
        lamps = Add<MeshRenderer>("Lamps", Vector3.zero, swipeMachine.transform);
        // One material fills all three slots. GreenOn and RedOff are named copies, so the test can
        // tell by name which slot was swapped.
        var unlit = new Material(new Shader("Unlit/Color", "_Color"));
        lamps.materials = new[] { unlit, unlit, unlit };
        SetField(swipeMachine, "mesh", lamps);
        SetField(swipeMachine, "greenOn", new Material(unlit) { name = "GreenOn" });
        SetField(swipeMachine, "redOff", new Material(unlit) { name = "RedOff" });
        SetField(swipeMachine, "accessCardAnim", Add<Transform>("SwipePrompt", Vector3.zero, swipeMachine.transform).gameObject);
        // Five cubicles stand at x = 10, 12, 14, 16, 18; for example i = 2 gives x = 14. Each has
        // one desk spawn point at eye height, 4 units into the cubicle. Because the cubicles
        // differ in x, a keycard's x shows which cubicle holds it.
        for (int i = 0; i < 5; i++)
        {
            var cubicle = Add<Cubicle>("Cubicle", new Vector3(10 + 2 * i, 0, 0));
            cubicle.cubicleNumberText = Add<TextMeshProUGUI>("Number", Vector3.zero, cubicle.transform);
            cubicle.spawnPositions.Add(Add<Transform>("Desk", new Vector3(0, Eyes, 4), cubicle.transform));
            swipeMachine.cubicles.Add(cubicle);
        }
        // The keycard prefab carries a hidden objective marker. The test expects the marker to be
        // active only on the valid card that the machine spawns.
        var keycard = Item<Keycard>("Keycard", "InventoryItem", Vector3.zero);
        keycard.objectiveMarker = Add<ObjectiveMarker>("KeycardMarker", Vector3.up, keycard.transform);
        keycard.objectiveMarker.gameObject.SetActive(false);
        // The swipe machine spawns the keycards from this prefab.
        swipeMachine.accessCardPrefab = Engine.MakePrefab(keycard).gameObject;

        // Using the vault door calls its OpenDoor. sceneToLoad names the operation as the next
        // scene, and the door's animator sits on the door itself.
        vault = Interactable<VaultDoor>("VaultDoor", 2, v => v.OpenDoor);
        SetField(vault, "sceneToLoad", "OperationScene");
        SetField(vault, "animator", vault.gameObject.AddComponent<Animator>());
    }

    [Fact]
    public void OfficeServerHackStopwatchKeycardAndVaultLeadToTheOperation()
    {
        // The office's five objectives are registered in the order the mission gives them.
        StartMission("OfficeScene", Office, "office.hack_server", "office.pick_up_stopwatch", "office.find_correct_keycard",
            "office.unlock_access_to_vault", "office.enter_vault");
        Engine.Run(1f);
        // Neither the stopwatch nor the Spytacles is enabled when the office starts.
        Assert.False(Gadget(WeaponType.Stopwatch).isEnabled || Gadget(WeaponType.Spytacles).isEnabled);
        // The server room's objective, given earlier in the level.
        ObjectiveSystem.instance.AddObjective("office.hack_server");

        Use(server);
        Assert.True(Current("office.pick_up_stopwatch"));
        Assert.True(GameFromMenu.AchievementUnlocked("SERVERCLEAR_COMPLETE"));
        // The checkpoint saved by the hack already holds the next objective.
        Assert.Contains("office.pick_up_stopwatch", File.ReadAllText(SaveFile));
        // After one second the cubicle id and the code are read. They are checked against the
        // server's screen and the swipe machine's screen.
        Engine.Run(1f);
        string cubicle = swipeMachine.cubicleID;
        Assert.Equal("Valid keycard in cubicle " + cubicle, server.GetComponentInChildren<TextMeshProUGUI>().text);
        int code = swipeMachine.correctCode;
        Assert.Equal(code.ToString(), swipeMachine.screenText.text);

        // Back at the checkpoint: the keycards lie where they lay, the valid one still opens the vault.
        Load("OfficeScene");
        // The tuple compares the code and the cubicle in one assertion, so the reload must restore
        // both.
        Assert.Equal((code, cubicle), (swipeMachine.correctCode, swipeMachine.cubicleID));
        Assert.Equal("Valid keycard in cubicle " + cubicle, server.GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.True(Current("office.pick_up_stopwatch"));
        Use(stopwatch);
        Assert.True(Gadget(WeaponType.Stopwatch).isEnabled);
        // Picking up the stopwatch also equips it.
        Assert.Equal(WeaponType.Stopwatch, Player.instance.playerWeaponSystem.CurrentWeapon.weaponType);
        Assert.True(Found(StoryCollectible.Stopwatch));
        Assert.True(GameFromMenu.AchievementUnlocked("STOPWATCH_COMPLETE"));
        Assert.True(VideoTutorialCanvas.instance.TutorialOpen);
        // The tutorial opened by the pickup is dismissed before the next objective is checked.
        Press("Skip Dialogue");
        Assert.True(Current("office.find_correct_keycard"));

        Keycard[] keycards = Object.FindObjectsOfType<Keycard>();
        // Single also proves that exactly one of the spawned keycards is valid.
        Keycard valid = keycards.Single(k => k.isValid);
        Assert.True(valid.objectiveMarker.gameObject.activeSelf);
        // Only the oldest keycard held is swiped, and it is used up.
        Use(keycards.First(k => !k.isValid));
        // The invalid card is picked up first and the valid card second, so the first swipe uses
        // the invalid card.
        Use(valid);
        Use(swipeMachine);
        // Player.keycards holds the codes of the cards held. After the invalid card's swipe only
        // the valid code is left, and the doors stay shut.
        Assert.Equal(new[] { code }, Player.instance.keycards);
        Assert.True(Current("office.unlock_access_to_vault"));
        // The second swipe uses the valid card. The list is then empty and the vault doors open.
        Use(swipeMachine);
        Assert.Empty(Player.instance.keycards);
        Assert.True(Playing(swipeMachine.doors, "Open"));
        Assert.Equal("ACCESS GRANTED", swipeMachine.screenText.text);
        // Skip(1) leaves slots 1 and 2, which the granted access has swapped to RedOff and
        // GreenOn.
        Assert.Equal(new[] { "RedOff", "GreenOn" }, lamps.sharedMaterials.Skip(1).Select(m => m.name));
        Assert.True(Current("office.enter_vault"));

        Use(vault);
        Assert.True(Completed("office.enter_vault"));
        // The office unlocks the operation.
        Finished("OfficeScene", SceneNameAsEnum.Office, "OperationScene");
    }

    [Fact]
    public void SwipeMachineHidesEachKeycardInItsOwnCubicleWhateverTheDraw()
    {
        // No objectives are registered here; only the draw of the keycards is checked.
        StartMission("OfficeScene", Office);
        // Each seed is set before its own Load, so the build draws from a known state. Ten seeds,
        // 0 to 9, give ten draws.
        for (int seed = 0; seed < 10; seed++)
        {
            UnityEngine.Random.InitState(seed);
            Load("OfficeScene");
            Keycard[] keycards = Object.FindObjectsOfType<Keycard>();
            // Of the five cubicles, three to five get a keycard.
            Assert.InRange(keycards.Length, 3, 5);
            // Distinct x positions mean no two cards share a cubicle, because the cubicles stand 2
            // units apart along x.
            Assert.Equal(keycards.Length, keycards.Select(k => k.transform.position.x).Distinct().Count());
            // Whatever the draw, exactly one of the cards is valid.
            Assert.Single(keycards, k => k.isValid);
        }
        Assert.Empty(Debug.errors);
    }

    // ----- Operation -----

    OperationManager operation;
    /// <summary>
    /// The four grids, in the order of the manager fields they fill: first set, first corridor,
    /// second corridor, descend tube.
    /// </summary>
    LaserGrid[] lasers;
    /// <summary>
    /// One trigger per manager method, in the order the test enters them.
    /// </summary>
    PlayerTriggerEvent[] operationTriggers;
    InteractableItem blastDoorButton;
    ElectroSwitch electroSwitch;
    FreightElevator elevator;

    /// <summary>A switch of the power grid: it sparks and clicks a second after it is used.</summary>
    static ElectroSwitch Switch(string name, float x, int id)
    {
        // The switch gets no listener; its Animator and AudioSource sit on the switch's own
        // object. id tells the switches apart, and the Labs Redux build derives each marker's
        // objective id from it.
        var electro = Interactable<ElectroSwitch>(name, x);
        electro.gameObject.AddComponent<Animator>();
        electro.gameObject.AddComponent<AudioSource>();
        SetField(electro, "id", id);
        SetField(electro, "sparksParent", Add<Transform>("Sparks", Vector3.zero, electro.transform).gameObject);
        return electro;
    }

    /// <summary>The operation: the blast doors and the player's block before them, the side room with the power
    /// switch, the freight elevator, the four laser grids and the triggers along the way down.</summary>
    void Operation()
    {
        operation = Add<OperationManager>("OperationManager", Vector3.zero);
        operation.levelId = (int)SceneNameAsEnum.Operation;
        // The manager opens and closes these animators. The block is a box collider just before
        // the blast doors, active while they are shut.
        operation.blastDoorsAnim = Add<Animator>("BlastDoors", new Vector3(0, 0, 10));
        operation.blastDoorsPlayerBlock = Add<BoxCollider>("BlastDoorsBlock", new Vector3(0, 1, 9)).gameObject;
        operation.sideroomDoorsAnim = Add<Animator>("SideroomDoors", new Vector3(-5, 0, 10));
        operation.elevatorDoorsAnim = Add<Animator>("ElevatorDoors", new Vector3(5, 0, 10));
        // Each grid gets a child light; the tests expect the light to follow the grid's lasers.
        lasers = new[] { "FirstSet", "FirstCorridor", "SecondCorridor", "DescendTube" }.Select(name =>
        {
            var grid = Add<LaserGrid>(name + "Lasers", Vector3.zero);
            grid.pointLight = Add<Light>("Light", Vector3.zero, grid.transform).gameObject;
            return grid;
        }).ToArray();
        // Each manager field holds a one-grid array. Index i of lasers is the i-th field here, so
        // the tests' four-value arrays follow this order.
        SetField(operation, "firstSetOfLasers", new[] { lasers[0] });
        SetField(operation, "firstLaserCorridorLasers", new[] { lasers[1] });
        SetField(operation, "secondLaserCorridorLasers", new[] { lasers[2] });
        SetField(operation, "descendTubeLasers", new[] { lasers[3] });

        // A plain InteractableItem whose use calls the manager; the name is not used.
        blastDoorButton = Interactable<InteractableItem>("BlastDoorsButton", -2, _ => operation.OpenBlastDoors);
        electroSwitch = Switch("PowerSwitch", 0, 0);
        // isObjectiveElevator is set, and after the elevator is used the test expects the
        // survive_laser_corridor objective.
        elevator = Interactable<FreightElevator>("FreightElevator", 2);
        elevator.isObjectiveElevator = true;
        elevator.elevatorAnimator = Add<Animator>("Elevator", new Vector3(2, 0, 6));
        elevator.switchAnimator = elevator.gameObject.AddComponent<Animator>();
        // Each trigger is named after its method, for example "GiveStartingObjectives". Index 0
        // gives the starting objectives, and index 6 leaves the operation.
        operationTriggers = new UnityAction[]
        {
            operation.GiveStartingObjectives, operation.MakeYourWayToBlastDoors, operation.QuickSaveBeforeFirstLaserCorridor,
            operation.SurviveLaserCorridor, operation.SurviveSecondLaserCorridor, operation.DescendToBottom, operation.ExitOperation,
        }.Select(call => Trigger(call.Method.Name, call)).ToArray();
    }

    [Fact]
    public void OperationBlastDoorsSwitchElevatorAndLaserCorridorsLeadToTheLabs()
    {
        // The operation's eight objectives are registered; the starting trigger makes
        // open_blast_doors current.
        StartMission("OperationScene", Operation, "operation.open_blast_doors", "operation.flip_the_switch",
            "operation.make_your_way_to_blast_doors", "operation.activate_elevator", "operation.survive_laser_corridor",
            "operation.survive_second_laser_corridor", "operation.descend_to_bottom", "operation.get_to_elevator");
        Assert.False(Gadget(WeaponType.Spytacles).isEnabled);
        Assert.True(operation.blastDoorsPlayerBlock.activeSelf);
        // At the start no grid has its lasers or its light on.
        Assert.DoesNotContain(lasers, l => l.LasersActive || l.pointLight.activeSelf);
        GameFromMenu.Enter(operationTriggers[0]);
        Assert.True(Current("operation.open_blast_doors"));

        Use(blastDoorButton);
        // Opening the blast doors removes the block in front of them and plays OpenDoors.
        Assert.False(operation.blastDoorsPlayerBlock.activeSelf);
        Assert.True(Playing(operation.blastDoorsAnim, "OpenDoors"));
        Assert.True(Current("operation.flip_the_switch"));
        Use(electroSwitch);
        // The 1.1 seconds cover the switch's one-second delay before the side room's doors open.
        Engine.Run(1.1f);
        Assert.True(Playing(operation.sideroomDoorsAnim, "OpenDoors"));
        Assert.True(Current("operation.make_your_way_to_blast_doors"));

        // Back through the blast doors, which close behind the player: a checkpoint.
        GameFromMenu.Enter(operationTriggers[1]);
        // The trigger behind the blast doors puts the block back, turns on the first set of lasers
        // and sets the elevator objective.
        Assert.True(operation.blastDoorsPlayerBlock.activeSelf);
        Assert.True(lasers[0].LasersActive && lasers[0].pointLight.activeSelf);
        Assert.True(Current("operation.activate_elevator"));
        // One engine step runs before CloseDoors is checked.
        Engine.Step();
        Assert.True(Playing(operation.blastDoorsAnim, "CloseDoors"));
        Assert.Contains("operation.activate_elevator", File.ReadAllText(SaveFile));

        Use(elevator);
        // The elevator goes up and its doors open. The first set of lasers goes off and both
        // corridors come on.
        Assert.True(elevator.elevatorAnimator.GetBool("GoUp"));
        Assert.True(Playing(operation.elevatorDoorsAnim, "OpenDoors"));
        Assert.Equal(new[] { false, true, true, false }, lasers.Select(l => l.LasersActive));
        Assert.True(Current("operation.survive_laser_corridor"));
        // The save is deleted first, so the file that exists after the next trigger was written by
        // that trigger.
        File.Delete(SaveFile);
        GameFromMenu.Enter(operationTriggers[2]);
        Assert.True(File.Exists(SaveFile));
        GameFromMenu.Enter(operationTriggers[3]);
        Assert.True(Current("operation.survive_second_laser_corridor"));
        GameFromMenu.Enter(operationTriggers[4]);
        // Surviving the second corridor leaves only the descend tube's lasers on, and the
        // checkpoint holds the descend objective.
        Assert.Equal(new[] { false, false, false, true }, lasers.Select(l => l.LasersActive));
        Assert.Contains("operation.descend_to_bottom", File.ReadAllText(SaveFile));
        GameFromMenu.Enter(operationTriggers[5]);
        Assert.True(Current("operation.get_to_elevator"));

        GameFromMenu.Enter(operationTriggers[6]);
        // The exit trigger completes the last objective, unlocks the achievement and ends the
        // level.
        Assert.True(Completed("operation.get_to_elevator"));
        Assert.True(GameFromMenu.AchievementUnlocked("OPERATION_COMPLETE"));
        // The operation unlocks the labs.
        Finished("OperationScene", SceneNameAsEnum.Operation, "LabsScene");
    }

    // ----- Labs -----

    static readonly string[] LabsObjectives =
    {
        "labs.pick_up_spytacles", "labs.unlock_mainlabs_doors", "labs.sneak_into_mainlabs", "labs.sabotage_assemblyline",
        "labs.capture_headscientist", "labs.throw_headscientist_into_bag_and_pick_it_up", "labs.exit_labs", "labs.eierkopf_hamster",
    };

    /// <summary>
    /// The fields below are filled by Labs() and read by both labs tests.
    /// </summary>
    LabsManager labs;
    Animator scientistInfoPanel;
    EquippableItem spytacles;
    InteractableItem mainLabsDoorsButton, labsExit;
    OpenablePurse purse;
    HamsterCage hamsterCage;
    PlayerTriggerEvent[] labsTriggers;

    /// <summary>The labs: the head scientist's info panel, the Spytacles, the main labs' doors, the bag and the
    /// hamster cage the head scientist can end up in, and the exit that opens once he is caught.</summary>
    void Labs()
    {
        // The Spytacles pickup shows the "spytacles" tutorial.
        Tutorials("spytacles");
        labs = Add<LabsManager>("LabsManager", Vector3.zero);
        labs.levelId = (int)SceneNameAsEnum.Labs;
        // The exit's use calls ExitLabs. The manager holds the same item, and the test expects it
        // to stay unusable until the capture.
        labsExit = Interactable<InteractableItem>("LabsExit", 4, _ => labs.ExitLabs);
        SetField(labs, "doorsLabsExit", labsExit);
        scientistInfoPanel = Add<Animator>("ScientistInfoPanel", Vector3.zero);
        // The info panel starts hidden. The test expects it open at the level start and closing
        // once its 5-second duration has passed.
        scientistInfoPanel.gameObject.SetActive(false);
        SetField(labs, "scientistInfoPanelAnimator", scientistInfoPanel);
        SetField(labs, "scientistInfoPanelDuration", 5f);

        spytacles = Item<EquippableItem>("Spytacles", "Equippable", new Vector3(-2, Eyes, 4));
        spytacles.gadgetName = "Spytacles";
        spytacles.equipEvent.AddPersistentListener(labs.PickupUpSpytacles);
        mainLabsDoorsButton = Interactable<InteractableItem>("MainLabsDoorsButton", -4, _ => labs.UnlockDoors);

        // The bag starts unusable. Its trigger sphere catches the thrown head scientist, and 2.5
        // seconds later the test expects it usable.
        purse = Interactable<OpenablePurse>("Purse", 2, _ => labs.BagHeadScientist);
        purse.interactable = false;
        purse.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        SetField(purse, "eierkopfConcussed", Add<Transform>("EierkopfConcussed", Vector3.zero, purse.transform));
        SetField(purse, "eierkopfTargetPos", Add<Transform>("InPurse", Vector3.zero, purse.transform));
        var bag = Add<SkinnedMeshRenderer>("Bag", Vector3.zero, purse.transform);
        // The bag's renderer gets a Standard material, and the outline shader is given to the bag
        // as interactableShader.
        bag.sharedMaterial = new Material(new Shader("Standard", "_Color"));
        SetField(purse, "rend", bag);
        SetField(purse, "interactableShader", new Shader("Outline", "_Color"));

        hamsterCage = Add<HamsterCage>("HamsterCage", new Vector3(-8, Eyes, 8)); // on a bench, at the height he is thrown from
        // The cage's box trigger catches the head scientist when he is thrown into it, which is
        // the other way the capture can end.
        var cageTrigger = hamsterCage.gameObject.AddComponent<BoxCollider>();
        cageTrigger.isTrigger = true;
        SetField(hamsterCage, "trigger", cageTrigger);
        SetField(labs, "hamsterCage", hamsterCage);
        SetField(hamsterCage, "eierkopfHamster", Add<Transform>("EierkopfHamster", Vector3.zero, hamsterCage.transform));
        SetField(hamsterCage, "hamsterWheelRotator", Add<Rotator>("HamsterWheel", Vector3.zero, hamsterCage.transform));
        SetField(hamsterCage, "animator", hamsterCage.gameObject.AddComponent<Animator>());
        SetField(hamsterCage, "vfx", Add<Transform>("Sparkles", Vector3.zero, hamsterCage.transform).gameObject);
        // GameObject.Find finds only active objects, so each of the three is looked up and hidden
        // after all of them exist. The cage test expects two of them active again after a reload.
        foreach (string hidden in new[] { "EierkopfConcussed", "EierkopfHamster", "Sparkles" }) GameObject.Find(hidden).SetActive(false);
        // The head scientist on a ledge, where his shrunken copy is at the player's eye height.
        NpcScene.Spawn(NpcType.HeadScientist, new Vector3(-6, Eyes - 0.18f, 12));

        // Index 0 starts the level, 1 enters the main labs and 2 starts the capture.
        labsTriggers = new UnityAction[] { labs.GiveStartingObjectives, labs.EnterMainLabs, labs.CaptureHeadScientist }
            .Select(call => Trigger(call.Method.Name, call)).ToArray();
    }

    /// <summary>The player walks up behind the director's head scientist, shrinks him with the ray, picks up his
    /// small copy and, a metre before the trigger, throws him in: the trigger takes him, and no kill is counted.</summary>
    static void ShrinkAndThrowHeadScientistInto(Component trigger)
    {
        BaseNpcController headScientist = Object.FindObjectOfType<NpcHeadScientist>();
        // The NPC stands at y = Eyes − 0.18 on its ledge. The offset puts the player at y = 0, 1.8
        // m behind him; in the labs that is z = 12 − 1.8 = 10.2.
        Player.instance.transform.position = headScientist.transform.position + new Vector3(0, 0.18f - Eyes, -1.8f);
        Press("Fire");
        // Engine time runs for up to 2 seconds until the shrunken copy is active.
        Engine.RunUntil(() => headScientist.group.shrunkenNpc.IsActive, 2f);
        Puppet puppet = CarryAndThrowInto(trigger);
        // The puppet that was thrown is deactivated once the trigger has taken it.
        Assert.False(puppet.gameObject.activeSelf);
        Assert.Equal(0, MissionReportTracker.instance.kills);
    }

    [Fact]
    public void LabsSpytaclesAndTheHeadScientistCarriedOffInTheBagLeadToTheArchives()
    {
        // Both labs tests register the same objective list.
        StartMission("LabsScene", Labs, LabsObjectives);
        // The bag objective is marked to show on the report. The report check at the end expects
        // it to be the only objective listed.
        Resources.Load<ObjectiveDataSO>("ObjectiveData").GetObjectiveById("labs.throw_headscientist_into_bag_and_pick_it_up").showOnMissionReport = true;
        Assert.True(scientistInfoPanel.gameObject.activeSelf && Playing(scientistInfoPanel, "Open"));
        Engine.Run(5f);
        Assert.True(Playing(scientistInfoPanel, "Close"));
        // Both the Spytacles and the exit are off until their steps are done.
        Assert.False(Gadget(WeaponType.Spytacles).isEnabled || labsExit.interactable);

        GameFromMenu.Enter(labsTriggers[0]);
        Use(spytacles);
        Assert.True(Gadget(WeaponType.Spytacles).isEnabled);
        Assert.True(Found(StoryCollectible.Spytacles));
        Assert.True(GameFromMenu.AchievementUnlocked("SPYTACLES_COMPLETE"));
        Assert.True(VideoTutorialCanvas.instance.TutorialOpen);
        Press("Skip Dialogue");
        Use(mainLabsDoorsButton);
        Assert.True(Current("labs.sneak_into_mainlabs") && Current("labs.sabotage_assemblyline"));
        GameFromMenu.Enter(labsTriggers[1]);
        GameFromMenu.Enter(labsTriggers[2]);
        // Entering the capture trigger completes the capture objective and makes the exit usable.
        // The checkpoint then holds the bag objective.
        Assert.True(Completed("labs.capture_headscientist") && labsExit.interactable);
        Assert.Contains("labs.throw_headscientist_into_bag_and_pick_it_up", File.ReadAllText(SaveFile));

        ShrinkAndThrowHeadScientistInto(purse);
        Assert.True(GameFromMenu.AchievementUnlocked("KIDNAP_COMPLETE"));
        // The bag becomes usable 2.5 seconds after the head scientist lands in it.
        Engine.Run(2.5f);
        Assert.True(purse.interactable);
        Use(purse);
        Assert.True(Completed("labs.throw_headscientist_into_bag_and_pick_it_up"));
        Assert.True(Found(StoryCollectible.EierkopfPurse));
        Assert.Contains("labs.exit_labs", File.ReadAllText(SaveFile));

        Use(labsExit);
        // Leaving with the assembly line not sabotaged marks that objective failed.
        Assert.True(Failed("labs.sabotage_assemblyline") && Completed("labs.exit_labs"));
        MissionReportData report = Finished("LabsScene", SceneNameAsEnum.Labs, "ArchivesScene");
        // What the archives read to know the head scientist was carried off.
        Assert.Equal(new[] { "labs.throw_headscientist_into_bag_and_pick_it_up" }, report.objectives.Select(o => o.id));
    }

    [Fact]
    public void HeadScientistInTheHamsterCageStaysThereAfterTheCheckpointLoad()
    {
        StartMission("LabsScene", Labs, LabsObjectives);
        // The capture objective is added directly, so the test starts at the capture.
        ObjectiveSystem.instance.AddObjective("labs.capture_headscientist");
        GameFromMenu.Enter(labsTriggers[2]);
        ShrinkAndThrowHeadScientistInto(hamsterCage);
        // The cage ends the capture without the bag, so the bag objective fails and the exit
        // objective becomes current.
        Assert.True(Failed("labs.throw_headscientist_into_bag_and_pick_it_up") && Current("labs.exit_labs"));
        Assert.True(GameFromMenu.AchievementUnlocked("KIDNAP_COMPLETE"));
        // The flag is set to 1 as soon as he lands in the cage.
        Assert.Equal(1, PlayerPrefs.GetInt("EierkopfInHamsterWheel"));

        Load("LabsScene");
        // After the reload the cage shows its occupant and sparkles again; these two started
        // hidden in the build.
        Assert.True(GameObject.Find("EierkopfHamster") && GameObject.Find("Sparkles"));
        Assert.True(labsExit.interactable && Current("labs.exit_labs"));
        // What the ending reads to know where the head scientist is.
        Assert.Equal(1, PlayerPrefs.GetInt("EierkopfInHamsterWheel"));
        Assert.Empty(Debug.errors);
    }

    // ----- Labs Redux -----

    Labs2Manager labs2;
    /// <summary>
    /// The fields below are filled by LabsRedux() and read by its test.
    /// </summary>
    InteractableItem computer;
    ElectroSwitch[] powerSwitches;
    GameObject realtimeLights;
    PlayerTriggerEvent[] labs2Triggers;

    /// <summary>The labs revisited: three power switches (each with its objective marker), the computer that opens
    /// the blast door, the super soldier Testo behind it, the realtime lights and the triggers to the elevator.</summary>
    void LabsRedux()
    {
        labs2 = Add<Labs2Manager>("Labs2Manager", Vector3.zero);
        labs2.levelId = (int)SceneNameAsEnum.LabsRedux;
        computer = Interactable<InteractableItem>("Computer", 4, _ => labs2.OpenBlastDoor);
        // The computer starts unusable. Once all three switches are on, its screen gets the online
        // material and its UI objects are activated.
        SetField(labs2, "computerInteractable", computer);
        SetField(labs2, "computerRenderer", Add<MeshRenderer>("ComputerScreen", Vector3.zero, computer.transform));
        SetField(labs2, "computerOnlineMaterial", new Material(new Shader("Unlit/Color", "_Color")) { name = "ComputerOnline" });
        SetField(labs2, "serverRenderer", Add<MeshRenderer>("Server", new Vector3(6, 0, 6)));
        SetField(labs2, "serverOnlineMaterial", new Material(new Shader("Unlit/Color", "_Color")) { name = "ServerOnline" });
        SetField(labs2, "computerReflectionProbe", Add<ReflectionProbe>("ComputerProbe", Vector3.zero, computer.transform));
        var computerUi = Add<Canvas>("ComputerUI", Vector3.zero, computer.transform).gameObject;
        computerUi.SetActive(false);
        SetField(labs2, "computerObjsToActivate", new[] { computerUi });
        SetField(labs2, "blastDoorAnimator", Add<Animator>("BlastDoor", new Vector3(0, 0, 20)));
        realtimeLights = Add<Light>("RealtimeLights", Vector3.zero).gameObject;
        // The realtime lights are one object; the test expects it hidden after the escape.
        SetField(labs2, "realtimeLights", realtimeLights);
        // Three switches at x = −4, −2, 0, with ids 0, 1, 2.
        powerSwitches = Enumerable.Range(0, 3).Select(i => Switch("PowerSwitch" + i, -4 + 2 * i, i)).ToArray();
        // Each marker's objectiveId is "LabsRedux.switch" plus its switch's id read back, for
        // example "LabsRedux.switch2". The test expects the markers shown once the power objective
        // starts, and each one hidden once its switch is used.
        foreach (ElectroSwitch electro in powerSwitches)
            Add<ObjectiveMarker>("Marker", Vector3.up, electro.transform).objectiveId = "LabsRedux.switch" + GetField<int>(electro, "id");

        // The test reaches the super soldier through the parent of the spawned NPC, and expects
        // that object hidden after the escape.
        NpcScene.Spawn(NpcType.Testo, new Vector3(0, 0, 40));

        labs2Triggers = new UnityAction[] { labs2.GiveStartingObjectives, labs2.EscapeSuperSoldier, labs2.InvestigateCommotion, labs2.ExitLabs2 }
            .Select(call => Trigger(call.Method.Name, call)).ToArray();
    }

    [Fact]
    public void LabsReduxPowerBlastDoorAndTheEscapeFromTestoLeadToTheResidence()
    {
        // The six Labs Redux objectives are registered; the starting trigger makes look_around
        // current.
        StartMission("LabsReduxScene", LabsRedux, "labsredux.look_around", "labsredux.turn_on_the_power_for_manual_override",
            "labsredux.open_the_blast_door", "labsredux.escape_the_super_soldier", "labsredux.investigate_the_commotion",
            "labsredux.get_to_the_elevator");
        GameObject testo = Object.FindObjectOfType<NpcTesto>().transform.parent.gameObject;
        Assert.False(computer.interactable);
        GameFromMenu.Enter(labs2Triggers[0]);
        Assert.True(Current("labsredux.look_around"));
        // Looking around takes its time: then the power is to be turned on, at the marked switches.
        Engine.Run(26f);
        Assert.True(Current("labsredux.turn_on_the_power_for_manual_override"));
        Assert.All(powerSwitches, s => Assert.True(s.GetComponentInChildren<ObjectiveMarker>(true).gameObject.activeSelf));

        // The computer stays unusable until the last of the three switches is on. Each switch
        // needs 1.1 seconds and is unusable afterwards.
        foreach (ElectroSwitch electro in powerSwitches)
        {
            Assert.False(computer.interactable);
            Use(electro);
            Engine.Run(1.1f);
            Assert.False(electro.interactable);
            Assert.False(electro.GetComponentInChildren<ObjectiveMarker>(true).gameObject.activeSelf);
        }
        Assert.True(computer.interactable);
        Assert.Equal("ComputerOnline", computer.GetComponentInChildren<MeshRenderer>().sharedMaterial.name);
        Assert.True(computer.GetComponentInChildren<Canvas>(true).gameObject.activeSelf);
        Assert.True(Current("labsredux.open_the_blast_door"));
        Use(computer);
        // The blast door's animator is not kept in a field, so it is found by name.
        Animator blastDoor = GameObject.Find("BlastDoor").GetComponent<Animator>();
        Assert.True(Playing(blastDoor, "OpenDoor"));
        Assert.True(Current("labsredux.escape_the_super_soldier"));

        GameFromMenu.Enter(labs2Triggers[1]);
        Assert.True(GameFromMenu.AchievementUnlocked("TESTO"));
        // The escape trigger saves a checkpoint that already holds the next objective.
        Assert.Contains("labsredux.investigate_the_commotion", File.ReadAllText(SaveFile));
        // 0.6 seconds after the escape the blast door plays CloseDoor.
        Engine.Run(0.6f);
        Assert.True(Playing(blastDoor, "CloseDoor"));
        Assert.False(testo.activeSelf || realtimeLights.activeSelf);
        // Back from the checkpoint at the escape: the power is on, its switches unmarked.
        Load("LabsReduxScene");
        // The reload restores the power, so the markers stay hidden.
        Assert.All(powerSwitches, s => Assert.False(s.GetComponentInChildren<ObjectiveMarker>(true).gameObject.activeSelf));
        GameFromMenu.Enter(labs2Triggers[2]);
        Assert.True(Completed("labsredux.investigate_the_commotion"));
        // After the commotion is investigated, it takes up to 15 seconds before the elevator
        // objective is current.
        Engine.Run(15f);
        Assert.True(Current("labsredux.get_to_the_elevator"));

        GameFromMenu.Enter(labs2Triggers[3]);
        Assert.True(Completed("labsredux.get_to_the_elevator"));
        // Labs Redux unlocks the residence.
        Finished("LabsReduxScene", SceneNameAsEnum.LabsRedux, "GeneralFatResidenceScene");
    }

    // ----- Archives -----

    ArchivesManager archives;
    /// <summary>
    /// The fields below are filled by Archives() and read by its test.
    /// </summary>
    InteractableItem books, key, targetingChip, evidenceBag;
    MissileSilo londonSilo;

    /// <summary>A missile line's terminal: hacking it calls the method, as wired in the inspector.</summary>
    static Hackable MissileLineComputer(string line, float x)
    {
        // Using a terminal inserts the floppy. With noHackingGame set, one use completes the hack.
        // The caller wires what completing it does.
        var terminal = Interactable<Hackable>(line + "Computer", x, h => h.InsertFloppy);
        SetField(terminal, "noHackingGame", true);
        SetField(terminal, "screenTextField", Add<TextMeshProUGUI>("Screen", Vector3.zero, terminal.transform));
        SetField(terminal, "screenTextAlarm", Add<Transform>("AlarmText", Vector3.zero, terminal.transform).gameObject);
        return terminal;
    }

    /// <summary>A mail missile: its hatch (left), the parcel behind it (right), the collider that lets it be sent
    /// once the parcel is out, and the scientist and evidence parcels it can carry.</summary>
    static GameObject MailMissilePrefab()
    {
        var missile = Item<MailMissile>("MailMissile", "Interactable", Vector3.zero);
        // The missile starts unusable; it is sent by using it after the parcel has been taken out.
        missile.interactable = false;
        SetField(missile, "trigger", missile.GetComponent<BoxCollider>());
        missile.hatch = Item<MailMissileHatch>("Hatch", "Interactable", Vector3.zero);
        missile.hatch.transform.SetParent(missile.transform, false);
        // The hatch sits half a unit in front of the missile's centre, and the parcel half a unit
        // behind it.
        missile.hatch.transform.localPosition = new Vector3(0, 0, -0.5f);
        SetField(missile.hatch, "hatchOpenRotZ", 90f);
        var parcel = Item<InteractableItem>("Parcel", "Interactable", Vector3.zero);
        parcel.transform.SetParent(missile.transform, false);
        parcel.transform.localPosition = new Vector3(0, 0, 0.5f);
        // Using the parcel tells the missile its package was removed.
        parcel.interactEvent.AddPersistentListener(missile.PackageRemoved);
        SetField(missile.hatch, "parcelPickupCollider", parcel.GetComponent<BoxCollider>());
        // The field names are built from the cargo: "eierkopfParcelPrefab", "eierkopfTargetPos",
        // "evidenceParcelPrefab" and "evidenceTargetPos". The test finds the evidence parcel's
        // clone under the missile after sending it.
        foreach (string cargo in new[] { "eierkopf", "evidence" })
        {
            SetField(missile, cargo + "ParcelPrefab", LevelScene.Prefab<Transform>(cargo + "Parcel").gameObject);
            SetField(missile, cargo + "TargetPos", Add<Transform>(cargo + "Seat", Vector3.zero, missile.transform));
        }
        // The test expects the evidence marker to move to this point once the parcel is out.
        missile.markerPosition = Add<Transform>("MarkerPosition", Vector3.up, missile.transform);
        return Engine.MakePrefab(missile).gameObject;
    }

    /// <summary>The archives: the books to burn, the key, the locked room's targeting chip, the evidence bag, the
    /// three missile lines' terminals and London's missile silo, and the boss room's door.</summary>
    void Archives()
    {
        archives = Add<ArchivesManager>("ArchivesManager", Vector3.zero);
        archives.levelId = (int)SceneNameAsEnum.Archives;
        // Both markers start at the origin.
        archives.markerHeadScientist = Add<Transform>("HeadScientistMarker", Vector3.zero);
        archives.markerEvidence = Add<Transform>("EvidenceMarker", Vector3.zero);
        archives.bossroomDoor = Interactable<InteractableItem>("BossroomDoor", 6, _ => archives.EnterBossroom);
        // The locked door has no listener; the test expects it usable once the key is taken.
        archives.lockedDoorForKey = Interactable<InteractableItem>("LockedDoor", 7);

        books = Interactable<BurnBookPile>("Books", -6, _ => archives.BurnBooks);
        ((BurnBookPile)books).bookRenderer = Add<MeshRenderer>("BookPile", Vector3.zero, books.transform);
        ((BurnBookPile)books).bookRenderer.sharedMaterial = new Material(new Shader("Standard", "_Color"));
        // Using the key calls the manager's GetKey.
        key = Interactable<InteractableItem>("Key", -5, _ => archives.GetKey);
        // The key's guard is one of the hard difficulty's, not there on Normal: the key falls loose onto its shelf.
        key.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        // The shelf stands under the key's position, so the key lands on it once it is no longer
        // kinematic.
        Shelf("Key", key.transform.position);
        var hardGuards = Add<Transform>("HardGuards", Vector3.zero).gameObject;
        // Only Hard lists a guards parent. The key's guard spawn is a child of it, so on Normal
        // the test expects the key to fall loose.
        archives.difficultyVariables = new[] { new DifficultyVariables { difficulty = Difficulty.Hard, guardsParent = hardGuards } };
        key.gameObject.AddComponent<ArchivesKey>().npcSpawns = new[] { Add<NpcSpawn>("KeyGuardSpawn", Vector3.zero, hardGuards.transform) };
        targetingChip = Interactable<InteractableItem>("TargetingChip", -4, _ => archives.GetTargetingChip);
        evidenceBag = Interactable<EvidenceBag>("EvidenceBag", -3, _ => archives.GetEvidence);

        Hackable london = MissileLineComputer("London", 0);
        // Index 0 is Cuba, 1 London and 2 Washington; the test hacks index 1.
        archives.missileLineHackingComputers = new[] { MissileLineComputer("Cuba", -1), london, MissileLineComputer("Washington", 1) };
        // Cuba and Washington pass their name as a persistent string argument to StopMissileline.
        // London's completion is wired to its silo instead.
        archives.missileLineHackingComputers[0].hackingCompletedEvent.AddPersistentListener<string>(archives.StopMissileline, "Cuba");
        archives.missileLineHackingComputers[2].hackingCompletedEvent.AddPersistentListener<string>(archives.StopMissileline, "Washington");
        // London's silo: its missiles come in from 3 m before the stop, at eye height.
        londonSilo = Add<MissileSilo>("LondonSilo", new Vector3(10, Eyes - 0.64f, 4));
        london.hackingCompletedEvent.AddPersistentListener(londonSilo.StopLine);
        SetField(londonSilo, "missileSiloTarget", "London");
        SetField(londonSilo, "objectiveMarker", Add<Transform>("SiloMarker", Vector3.zero, londonSilo.transform));
        // Missiles move at 5 units per second, and the silo's doors take 0.5 seconds.
        SetField(londonSilo, "missileMoveSpeed", 5f);
        SetField(londonSilo, "doorOpenDuration", 0.5f);
        SetField(londonSilo, "mailMissilePrefab", MailMissilePrefab());
        // The spawn point is 3 units before the silo and 0.64 up, turned 90° about y.
        var spawnPoint = Add<Transform>("MissileSpawn", new Vector3(0, 0.64f, -3), londonSilo.transform);
        spawnPoint.localRotation = Quaternion.Euler(0, 90, 0);
        SetField(londonSilo, "missileSpawnPoint", spawnPoint);
        // Each door field gets a left and a right renderer, for example "doorsEnterL" and
        // "doorsEnterR".
        foreach (string doors in new[] { "doorsEnter", "doorsExit" })
            SetField(londonSilo, doors, new[] { Add<SkinnedMeshRenderer>(doors + "L", Vector3.zero, londonSilo.transform), Add<SkinnedMeshRenderer>(doors + "R", Vector3.zero, londonSilo.transform) });
        // The starting trigger is the only PlayerTriggerEvent in the archives, and the test finds
        // it by type.
        Trigger("Start", archives.GiveStartingObjectives);
    }

    [Fact]
    public void ArchivesEvidenceSentByMailMissileOpensTheBossRoom()
    {
        StartMission("ArchivesScene", Archives, "archives.get_evidence", "archives.burn_books", "archives.get_key",
            "archives.get_targetingchip", "archives.stop_missileline_cuba", "archives.stop_missileline_london",
            "archives.stop_missileline_washington", "archives.remove_parcel", "archives.send_evidence", "archives.enter_bossroom");
        // At the start the head scientist flag, the boss room door and the locked door are all
        // off.
        Assert.False(archives.Eierkopf || archives.bossroomDoor.interactable || archives.lockedDoorForKey.interactable);
        GameFromMenu.Enter(Object.FindObjectOfType<PlayerTriggerEvent>());
        Assert.True(Current("archives.get_evidence") && Current("archives.burn_books") && Current("archives.get_key"));

        Use(books);
        Assert.True(Completed("archives.burn_books") && GameFromMenu.AchievementUnlocked("BOOKBURN"));
        // Burning the books sets the key loose.
        Assert.False(key.GetComponent<Rigidbody>().isKinematic, "the key hangs on a guard who is not there");
        Use(key);
        Assert.True(archives.lockedDoorForKey.interactable && Current("archives.get_targetingchip"));
        // The chip alone leads nowhere: without the head scientist the evidence must go too.
        Use(targetingChip);
        // Taking the chip completes its objective, but the London line's objective is not given
        // yet.
        Assert.True(Completed("archives.get_targetingchip"));
        Assert.False(Current("archives.stop_missileline_london"));
        Use(evidenceBag);
        // The evidence bag completes the evidence objective and hides itself. It then gives the
        // Cuba and London objectives, and the checkpoint holds Washington's.
        Assert.True(archives.Evidence && !evidenceBag.gameObject.activeSelf && Completed("archives.get_evidence"));
        Assert.True(Current("archives.stop_missileline_cuba") && Current("archives.stop_missileline_london"));
        Assert.Contains("archives.stop_missileline_washington", File.ReadAllText(SaveFile));

        // Hacking London stops its silo and gives remove_parcel. The other two lines fail, and no
        // terminal stays usable.
        Use(archives.missileLineHackingComputers[1]);
        Assert.True(londonSilo.stopped && Current("archives.remove_parcel"));
        Assert.True(Failed("archives.stop_missileline_cuba") && Failed("archives.stop_missileline_washington"));
        Assert.DoesNotContain(archives.missileLineHackingComputers, c => c.interactable);

        // The next missile stops at the line's end; the player opens its hatch, takes the parcel out and sends
        // the evidence instead.
        MailMissile missile = null;
        // The assignment inside the condition keeps the found missile in the local. The wait ends
        // once a missile exists with a usable hatch, after at most 15 seconds.
        Engine.RunUntil(() => (missile = Object.FindObjectOfType<MailMissile>()) && missile.hatch.interactable, 15f);
        Use(missile.hatch);
        // One second lets the hatch finish opening.
        Engine.Run(1f);
        Assert.True(missile.hatch.isOpen);
        // The parcel is found by name and used through its transform.
        Use(GameObject.Find("Parcel").transform);
        Assert.True(Current("archives.send_evidence"));
        // Once the parcel is out, the evidence marker sits at the missile's marker position.
        Assert.Equal(missile.markerPosition.position, archives.markerEvidence.position);
        Use(missile);
        // Sending the missile sets MissileSent and shows the evidence parcel under it.
        Assert.True(archives.MissileSent && missile.transform.Find("evidenceParcel(Clone)").gameObject.activeSelf);
        // 1.1 seconds after sending, the silo is no longer stopped, both send objectives are
        // complete and the boss room door is usable.
        Engine.Run(1.1f);
        Assert.False(londonSilo.stopped);
        Assert.True(Completed("archives.send_evidence") && Completed("archives.send_something"));
        Assert.True(archives.bossroomDoor.interactable && Current("archives.enter_bossroom"));

        Use(archives.bossroomDoor);
        Assert.True(Completed("archives.enter_bossroom"));
        // The archives unlock the boss scene; continues is false, so the NextLevel preference is
        // not checked.
        Finished("ArchivesScene", SceneNameAsEnum.Archives, "ArchivesBossScene", continues: false);
    }

    // ----- Train -----

    [Fact]
    public void TrainFromTheStartTriggerThroughTheGadgetsGuardsAndEavesdropToTheReport()
    {
        // The train is the Level scene, which LevelScene.Build fills. The mission's own build adds
        // nothing, and the train's objectives come from the asset as it is.
        StartMission(Scenes.Level, () => { });
        // Each tuple holds the pickup's name prefix, its weapon and its collectible, in the order
        // the train gives them.
        var gadgets = new[] { ("Banana", WeaponType.Banana, StoryCollectible.Banana), ("Mine", WeaponType.AirbagMine, StoryCollectible.AirbagMine),
            ("Teleporter", WeaponType.Teleporter, StoryCollectible.Teleporter), ("ShrinkRay", WeaponType.ShrinkRay, StoryCollectible.ShrinkRay) };
        // TrainObjectives alternate: index 2i is current before pickup i, and 2i + 1 is given by
        // it and reached by entering the object of that name. For the mine (i = 1) these are
        // indexes 2 and 3.
        for (int i = 0; i < gadgets.Length; i++)
        {
            Assert.True(Current(Example.Assets.TrainObjectives[2 * i]));
            Use(GameObject.Find(gadgets[i].Item1 + "Pickup").transform);
            Assert.True(Completed(Example.Assets.TrainObjectives[2 * i]) && Current(Example.Assets.TrainObjectives[2 * i + 1]));
            Assert.True(Gadget(gadgets[i].Item2).isEnabled);
            Assert.Equal(gadgets[i].Item2, Player.instance.playerWeaponSystem.CurrentWeapon.weaponType);
            Assert.True(Found(gadgets[i].Item3));
            Assert.True(VideoTutorialCanvas.instance.TutorialOpen);
            Press("Skip Dialogue");
            GameFromMenu.Enter(GameObject.Find(Example.Assets.TrainObjectives[2 * i + 1]).transform);
        }
        // The conductor is present once the loop has ended with the shrink ray.
        Assert.True(GameObject.Find("Conductor"), "the conductor comes with the shrink ray");
        Assert.True(Completed("train.escape_the_cabin") && Current("train.go_to_eavesdrop_position"));

        GameFromMenu.Enter(GameObject.Find("EavesdropPosition").transform);
        Assert.True(Completed("train.go_to_eavesdrop_position") && Current("train.eavesdrop"));
        // Eavesdropping takes 60.5 seconds of engine time before the hide objective is current.
        Engine.Run(60.5f);
        Assert.True(Completed("train.eavesdrop") && Current("train.hide"));
        // Entering the hiding place ends the train level.
        GameFromMenu.Enter(GameObject.Find("HidingPlace").transform);
        // The train unlocks the office.
        Finished(Scenes.Level, SceneNameAsEnum.Train, "OfficeScene");
    }
}
