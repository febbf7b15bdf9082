// Base of the later levels' mission tests: each test registers its level's scene as the example's
// level builder makes every level (LevelScene.BuildLevel) plus the level's mission script with the objects it
// references, and plays the mission through them.
using System;
using System.Linq;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Gives each later level's test class a way to build its scene, add its objectives, and wire
/// triggers and usable items the way the inspector would, then checks the mission through
/// ObjectiveSystem.
/// </summary>
public abstract class LevelMissionTest : InLevelTest
{
    /// <summary>Registers the level's scene (built again at each reload) and starts it.</summary>
    protected static void StartScene(string scene, Action build)
    {
        // The builder is stored and runs again on every load of the scene, so a reload rebuilds
        // the level and its mission objects.
        SceneManager.RegisterScene(scene, () => { LevelScene.BuildLevel(); build(); });
        SceneManager.LoadScene(scene);
        WaitForLevelStart();
    }

    /// <summary>The level's objectives in the ObjectiveData asset; the report shows the last one.</summary>
    protected static void Objectives(string scene, params string[] ids)
    {
        // Appends an entry for the scene to the ObjectiveData asset. For ids a, b, c, only c has
        // showOnMissionReport set; a repeat of the last id elsewhere in the list is marked too.
        var data = Resources.Load<ObjectiveDataSO>("ObjectiveData");
        data.objectiveData = data.objectiveData.Append(new ObjectiveData
        {
            sceneName = scene,
            objectives = ids.Select(id => new Objective { id = id, showOnMissionReport = id == ids.Last() }).ToArray(),
        }).ToArray();
    }

    /// <summary>Something the player uses, wired in the inspector to the method.</summary>
    protected static T Usable<T>(string name, Vector3 position, UnityAction onUse = null) where T : InteractableItem
    {
        var item = Item<T>(name, "Interactable", position);
        // With no method given, the item is interactable but does nothing when used.
        if (onUse != null) item.interactEvent.AddPersistentListener(onUse);
        return item;
    }

    protected static InteractableItem Usable(string name, Vector3 position, UnityAction<int> onUse, int id)
    {
        var item = Item<InteractableItem>(name, "Interactable", position);
        // The id is stored as the listener's argument, so one method can serve several items, told
        // apart by their ids.
        item.interactEvent.AddPersistentListener(onUse, id);
        return item;
    }

    /// <summary>A trigger box that calls the method when the player enters it, as wired in the inspector.</summary>
    protected static PlayerTriggerEvent Trigger(string name, UnityAction onEnter = null)
    {
        var box = Add<BoxCollider>(name, TriggerSpot());
        box.isTrigger = true;
        // The trigger events are added to the box's own object, next to its collider.
        var trigger = box.gameObject.AddComponent<PlayerTriggerEvent>();
        if (onEnter != null) trigger.onTriggerEnterEvent.AddPersistentListener(onEnter);
        return trigger;
    }

    protected static PlayerTriggerEvent Trigger(string name, UnityAction<int> onEnter, int id)
    {
        // Builds the plain trigger first and then adds the argument-taking listener.
        PlayerTriggerEvent trigger = Trigger(name);
        trigger.onTriggerEnterEvent.AddPersistentListener(onEnter, id);
        return trigger;
    }

    /// <summary>
    /// Moves the player into the trigger through the GameFromMenu helper.
    /// </summary>
    protected static void Enter(Component trigger) => GameFromMenu.Enter(trigger);

    /// <summary>The player walks up to the item, looks at it and presses Use.</summary>
    protected static void Use(Component item)
    {
        AimAt(item);
        Press("Use");
    }

    /// <summary>
    /// The shader carries a color and an emission property; the material's name is checked later.
    /// </summary>
    protected static Material Mat(string name) => new Material(new Shader(name, "_Color", "_EmissionColor"));

    protected static bool Current(string id) => ObjectiveSystem.instance.currentObjectives.Any(o => o.id == id);
    protected static bool Completed(string id) => ObjectiveSystem.instance.completedObjectives.Any(o => o.id == id);
    /// <summary>
    /// The name of the scene that is loaded now, used to wait for the report scene.
    /// </summary>
    protected static string ActiveScene => SceneManager.GetActiveScene().name;
}

/// <summary>The warehouse: WarehouseManager's welcoming party, the two routes to the rocket and the run for
/// the exit against its countdown.</summary>
public class WarehouseTests : LevelMissionTest
{
    const string Scene = "LabsWarehouseScene";

    /// <summary>
    /// The fields are filled by BuildWarehouse on each scene load, so after a reload they point at
    /// the new objects.
    /// </summary>
    WarehouseManager warehouse;
    PlayerTriggerEvent start, slipPast, route1, route1End, exit;

    void BuildWarehouse()
    {
        warehouse = Add<WarehouseManager>("WarehouseManager", Vector3.zero);
        warehouse.levelId = (int)SceneNameAsEnum.LabsWarehouse;
        // An empty array means no difficulty variables apply in these tests.
        warehouse.difficultyVariables = new DifficultyVariables[0];
        // A 6 s countdown, so a test can run it to zero in a few seconds.
        warehouse.timeToCatchTheRocket = 6f;
        warehouse.gameOverDialogueTime = 0.2f;
        warehouse.countdownText = Add<TextMeshProUGUI>("Countdown", Vector3.zero, Add<Canvas>("CountdownCanvas", Vector3.zero).transform);
        warehouse.selectRouteMarkers = new[] { Add<Transform>("Route0Marker", Vector3.zero), Add<Transform>("Route1Marker", Vector3.zero) };
        // Two routes with two checkpoints each, at x = route number and z = 0 and 10.
        // Route1Checkpoint1, for example, is at (1, 0, 10).
        warehouse.routeCheckpoints = Enumerable.Range(0, 2).Select(r => new RouteCheckpoints
        {
            checkpoints = Enumerable.Range(0, 2).Select(i => Add<Transform>("Route" + r + "Checkpoint" + i, new Vector3(r, 0, 10 * i))).ToArray(),
        }).ToArray();
        warehouse.rocket = Add<Transform>("Rocket", new Vector3(0, 0, 30));
        // The rocket's flames start off. They must still be off when the player leaves in the last
        // second.
        warehouse.rocketFlames = Add<Transform>("RocketFlames", Vector3.zero, warehouse.rocket).gameObject;
        warehouse.rocketFlames.SetActive(false);
        warehouse.missileSiloAnimator = Add<Animator>("MissileSilo", Vector3.zero);
        start = Trigger("WarehouseStart", warehouse.GiveStartingObjectives);
        slipPast = Trigger("PastTheWelcomingParty", warehouse.SlipPastWelcomingParty);
        // Only route 1 gets triggers, and it passes its index as the argument.
        route1 = Trigger("Route1", warehouse.SelectRoute, 1);
        route1End = Trigger("Route1End", warehouse.RouteCheckpoint, 1);
        exit = Trigger("Exit", warehouse.ExitWarehouse);
        // The manager is given the exit trigger's object.
        warehouse.exitWarehouse = exit.gameObject;
    }

    [Fact]
    public void ARouteLeadsToTheRocketAndTheExitInTheLastSecondEndsTheMission()
    {
        // Four objectives; only the rocket catch, the last one, shows on the report.
        Objectives(Scene, "warehouse.slip_past_welcoming_party", "warehouse.select_route_0", "warehouse.select_route_1", "warehouse.rocketcatch");
        StartScene(Scene, BuildWarehouse);
        // Right after the level starts the countdown shows somewhere from 0:01 to 0:05.
        Assert.Matches("^0:0[1-5]$", warehouse.countdownText.text);
        Enter(start);
        Enter(slipPast);
        Assert.True(Current("warehouse.select_route_0") && Current("warehouse.select_route_1"));
        Enter(route1);
        // Choosing route 1 fails the other route's objective.
        Assert.Contains(ObjectiveSystem.instance.failedObjectives, o => o.id == "warehouse.select_route_0");
        // The route marker moves to route 1's last checkpoint.
        Assert.Equal(warehouse.routeCheckpoints[1].checkpoints[1].position, warehouse.selectRouteMarkers[1].position);
        Enter(route1End);
        Assert.True(Completed("warehouse.select_route_1") && Current("warehouse.rocketcatch"));
        // Reaching the end of the route deactivates that checkpoint and gives the rocket
        // objective.
        Assert.False(warehouse.routeCheckpoints[1].checkpoints[1].gameObject.activeSelf);

        // Waits for the countdown to reach zero before the player exits.
        Engine.RunUntil(() => warehouse.countdownText.text == "0:00", 6f);
        Enter(exit);
        Engine.Run(1.4f);
        // UnityEngine.Object's bool conversion is false when no game-over menu exists.
        Assert.False(GameOverMenu.Instance, "the rocket flew off with the player out of the warehouse");
        Assert.False(warehouse.rocketFlames.activeSelf);
        // The mission ends in the report scene within a second.
        Engine.RunUntil(() => ActiveScene == Example.Scenes.Report, 1f);
        Assert.Contains(MissionReportDataSerialization.GetMissionReportData(Scene).objectives, o => o.id == "warehouse.rocketcatch");
        Assert.Equal("RocketScene", PlayerPrefs.GetString("NextLevel"));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void CountdownStopsAtZero()
    {
        StartScene(Scene, BuildWarehouse);
        // Every frame the text must stay in 0:0x form until the manager disables itself, and it
        // then reads 0:00.
        Engine.RunUntil(() => { Assert.Matches("^0:0[0-9]$", warehouse.countdownText.text); return !warehouse.enabled; }, 6f);
        Assert.Equal("0:00", warehouse.countdownText.text);
        Assert.Empty(Debug.errors);
    }
}

/// <summary>General Fat's residence: ResidenceManager's lockdown, corn and table scene with the broadcast
/// built from the archives' outcome, and the escape in Slavda, the miniature car, with its checkpoints.</summary>
public class ResidenceTests : LevelMissionTest
{
    const string Scene = "GeneralFatResidenceScene";

    /// <summary>
    /// Like the warehouse fields, these are filled again by BuildResidence whenever the scene
    /// loads.
    /// </summary>
    ResidenceManager residence;
    Slavda slavda;
    GeneralFatTelevision tv;
    Animator doorLounge, doorInvestigateFurther;
    PlayerTriggerEvent start, corn, investigate0, investigate1, diningRoom, table, checkpoint1, diningRoomDone, escape;
    PlayerTriggerEvent[] cornPatches;

    void BuildResidence()
    {
        residence = Add<ResidenceManager>("ResidenceManager", Vector3.zero);
        residence.levelId = (int)SceneNameAsEnum.GeneralFatResidence;
        residence.difficultyVariables = new DifficultyVariables[0];
        // A 1 s lockdown, so the lounge door is already enabled once the level has started.
        SetField(residence, "firstRoomLockdownTime", 1f);
        SetField(residence, "investigateMarkerPos2", new Vector3(0, 0, 20));
        SetField(residence, "slavdaTheme", LevelScene.Clip("SlavdaTheme", 60));
        // The broadcast's clips last 17.5 + 7 + 4.5 = 29 s, which is when the table check ends.
        SetField(residence, "startingLines", new[] { LevelScene.Clip("StartingLines", 17.5f) });
        SetField(residence, "eierkopfCuba", LevelScene.Clip("EierkopfCuba", 7));
        SetField(residence, "torchedCorn", LevelScene.Clip("TorchedCorn", 4.5f));
        foreach (string node in new[] { "resetCarCanvas", "bridgeBlocker", "diningRoomDoorBlocker", "hallwayDoorBlocker" })
            SetField(residence, node, Add<Transform>(node, Vector3.zero).gameObject);
        residence.greenhouseCornPlants = Add<Transform>("GreenhouseCorn", Vector3.zero).gameObject;
        foreach (string marker in new[] { "investigateMarker", "escapeDiningRoomMarker" })
            SetField(residence, marker, Add<Transform>(marker, Vector3.zero));
        doorLounge = Add<Animator>("DoorLounge", Vector3.zero);
        doorInvestigateFurther = Add<Animator>("DoorInvestigateFurther", Vector3.zero);
        // Both doors start disabled, so enabling them shows when the manager opens them.
        doorLounge.enabled = doorInvestigateFurther.enabled = false;
        SetField(residence, "doorLoungeAnimator", doorLounge);
        SetField(residence, "doorInvestigateFurtherAnimator", doorInvestigateFurther);
        SetField(residence, "doorDiningRoomAnimator", Add<Animator>("DoorDiningRoom", Vector3.zero));

        tv = Add<GeneralFatTelevision>("Television", Vector3.zero);
        tv.rend = tv.gameObject.AddComponent<SkinnedMeshRenderer>();
        tv.rend.sharedMaterials = new[] { Mat("Screen"), Mat("Frame") };
        tv.frames = new[] { Mat("Frame1"), Mat("Frame2") };
        tv.black = Mat("Black");
        SetField(residence, "tv", tv);

        // Slavda, with its door that opens for the player and its route's checkpoints.
        slavda = Item<Slavda>("Slavda", "Interactable", new Vector3(0, Eyes, 5));
        slavda.gameObject.AddComponent<Animator>();
        var door = slavda.gameObject.AddComponent<InteractableItem>();
        // Slavda's door starts off, so Use does nothing until the manager allows it.
        door.interactable = false;
        // Using the door runs Slavda's Interact first and then the manager's GetIntoSlavda, in
        // that order.
        door.interactEvent.AddPersistentListener(slavda.Interact);
        door.interactEvent.AddPersistentListener(residence.GetIntoSlavda);
        // The chassis collider is put on the vehicle layer.
        Add<BoxCollider>("Chassis", Vector3.zero, slavda.transform).gameObject.layer = LevelScene.VehicleLayer;
        var body = Add<MeshRenderer>("Body", Vector3.zero, slavda.transform);
        body.material = Mat("SlavdaBody");
        SetField(slavda, "slavdaBaseRenderers", new Renderer[] { body });
        SetField(slavda, "interactableShader", new Shader("Outline"));
        SetField(slavda, "playerCameraTargetPos", Add<Transform>("Seat", new Vector3(0, 0.3f, 0), slavda.transform));
        slavda.rb = slavda.gameObject.AddComponent<Rigidbody>();
        slavda.turnForcePos = slavda.steeringWheel = Add<Transform>("SteeringWheel", Vector3.zero, slavda.transform);
        slavda.enableOnInteract = new[] { Add<Transform>("Dashboard", Vector3.zero, slavda.transform).gameObject };
        // Reset needs a 0.5 s hold; the drive holds the button for 0.6 s.
        slavda.resetHoldDuration = 0.5f;
        SetField(residence, "slavda", slavda.transform);
        slavda.speed = 20f;
        // The car's checkpoints, where it stands on the floor, and the dining room's wall before the first one.
        residence.slavdaCheckpoints = Enumerable.Range(0, 3).Select(i => new SlavdaCheckpoints { checkpoint = Add<Transform>("SlavdaCheckpoint" + i, new Vector3(0, 0.48f, 10 * i)) }).ToArray();
        // This wall at z = 9 stops the car before checkpoint 1 at z = 10, which is why the car
        // rests between 7.5 and 8.5 m.
        Add<BoxCollider>("DiningRoomWall", new Vector3(0, 1, 9));

        start = Trigger("ResidenceStart", residence.GiveStartingObjectives);
        corn = Trigger("Greenhouse", residence.GiveTorchTheSuperCorn);
        // Three corn patches, each sending its index to TorchCornPatch.
        cornPatches = Enumerable.Range(0, 3).Select(i => Trigger("CornPatch" + i, residence.TorchCornPatch, i)).ToArray();
        investigate0 = Trigger("InvestigateFurther0", residence.InvestigateFurtherTrigger, 0);
        investigate1 = Trigger("InvestigateFurther1", residence.InvestigateFurtherTrigger, 1);
        diningRoom = Trigger("DiningRoom", residence.InvestigateFurther);
        table = Trigger("Table", residence.CheckTheTable);
        checkpoint1 = Trigger("SlavdaCheckpointTrigger1", residence.SlavdaCheckpointTriggered, 1);
        // The trigger sits at z = 7, before the wall, so the car can drive through it even though
        // checkpoint 1 itself lies beyond the wall.
        checkpoint1.transform.position = new Vector3(0, 1, 7);
        diningRoomDone = Trigger("OutOfTheDiningRoom", residence.EscapeDiningRoomDone);
        escape = Trigger("ResidenceExit", residence.EscapeResidence);
    }

    [Fact]
    public void TheTableSceneHandsOverSlavdaThatCarriesThePlayerOut()
    {
        Objectives(Scene, new[] { "investigate_the_residence", "torch_the_super_corn", "investigate_further", "check_the_table",
            "get_into_the_miniature_car", "escape_the_dining_room", "escape_the_residence" }.Select(id => "residence." + id).ToArray());
        // The archives report with eierkopf_cuba is saved before the level, so the broadcast reads
        // it.
        MissionReportDataSerialization.SaveMissionReportData(new MissionReportData
        {
            sceneName = "ArchivesScene",
            objectives = new System.Collections.Generic.List<Objective> { new Objective { id = "archives.eierkopf_cuba" } },
        });
        StartScene(Scene, BuildResidence);
        Assert.True(doorLounge.enabled, "the lounge opens when the lockdown ends");
        Enter(start);
        Enter(corn);
        foreach (PlayerTriggerEvent patch in cornPatches) Enter(patch);
        Assert.True(Completed("residence.torch_the_super_corn"));
        // Entering trigger 1 alone leaves the door shut; it opens only after trigger 0 and then
        // trigger 1.
        Enter(investigate1);
        Assert.False(doorInvestigateFurther.enabled);
        Enter(investigate0);
        Enter(investigate1);
        Assert.True(doorInvestigateFurther.enabled && Current("residence.investigate_further"));
        Enter(diningRoom);

        // General Fat's broadcast: his lines, Eierkopf in Cuba and the torched corn, 29 s in all.
        Enter(table);
        // At 28.8 s of the 29 s broadcast the dialogue is still playing and the table is
        // unchecked; 0.4 s later it is done.
        Engine.Run(28.8f);
        Assert.True(DialogueManager.instance.playing);
        Assert.False(Completed("residence.check_the_table"));
        Engine.Run(0.4f);
        Assert.True(Completed("residence.check_the_table"));
        // The end of the broadcast switches the television's second material to black.
        Assert.Equal("Black", tv.rend.sharedMaterials[1].name);
        Assert.True(Current("residence.get_into_the_miniature_car"));

        Use(slavda);
        // Getting in takes up to 1.2 s: the player object turns off, the camera moves under
        // Slavda, and the car's physics start.
        Engine.Run(1.2f);
        Assert.False(Player.instance.gameObject.activeSelf);
        Assert.Same(slavda.transform, Player.instance.normalCamera.transform.parent);
        Assert.False(slavda.rb.isKinematic);
        Assert.True(MusicManager.instance.alternativeAudioSource.enabled);
        Assert.True(Current("residence.escape_the_dining_room"));
        // The player drives through the first checkpoint up to the dining room's wall.
        Rewired.ReInput.SetAxis("Move Vertical", 1f);
        // Drives forward until checkpoint 1 triggers, then another second so the car runs into the
        // wall.
        Engine.RunUntil(() => residence.slavdaCheckpoints[1].triggered, 5f);
        Engine.Run(1f);
        Rewired.ReInput.SetAxis("Move Vertical", 0f);
        Assert.InRange(slavda.transform.position.z, 7.5f, 8.5f);
        Rewired.ReInput.HoldButton("Reset Car");
        Engine.Run(0.6f);
        Rewired.ReInput.ReleaseButton("Reset Car");
        // Holding Reset Car past its 0.5 s puts the car exactly on the last triggered checkpoint,
        // (0, 0.48, 10).
        Assert.Equal(residence.slavdaCheckpoints[1].checkpoint.position, slavda.transform.position);

        // On through the dining room and out.
        void Drive(Component trigger)
        {
            // Moves the car straight into the trigger and gives it 0.1 s to fire.
            slavda.transform.position = trigger.transform.position;
            Engine.Run(0.1f);
        }
        Drive(diningRoomDone);
        Assert.True(Current("residence.escape_the_residence"));
        Drive(escape);
        Engine.RunUntil(() => ActiveScene == Example.Scenes.Report, 2f);
        // The residence leads on to the warehouse level.
        Assert.Equal("LabsWarehouseScene", PlayerPrefs.GetString("NextLevel"));
        Assert.Empty(Debug.errors);
    }
}

/// <summary>Home and the endings: HomeManager greets the player home with the gadgets put away; the good
/// ending's scene (GoodEndingDecider) plays the cutscene of Eierkopf's fate from the archives' report, after which
/// Quaternion opens (UnlockQuaternion); the menu's intro button loads the intro cutscene.</summary>
public class HomeAndEndingsTests : LevelMissionTest
{
    static void BuildHome()
    {
        Add<HomeManager>("HomeManager", Vector3.zero);
        // Adds the Audrey line on EnterHome to the dialogue data of the existing DialogueManager,
        // for the greeting check.
        DialogueSO dialogue = GameObject.Find("DialogueManager").GetComponent<DialogueManager>().dialogueData;
        CharacterOneLiners audrey = dialogue.characterOneLiners.Single(c => c.characterName == "Audrey");
        audrey.oneLiners = audrey.oneLiners.Append(new OneLiner { eventName = "EnterHome", dialogueLines = new[] { LevelScene.Clip("Audrey_HomeSweetHome", 2) } }).ToArray();
    }

    [Fact]
    public void HomeGreetsThePlayerAndTheGoodEndingFollowsEierkopfsFate()
    {
        StartScene("HomeScene", BuildHome);
        // At home every weapon but the guard dangle is disabled, and the player canvas is hidden.
        Assert.All(PlayerWeaponSystem.instance.weapons.Where(w => w.weaponType != WeaponType.GuardDangle), w => Assert.False(w.isEnabled));
        Assert.False(PlayerCanvas.instance.gameObject.activeSelf);
        Engine.RunUntil(() => DialogueManager.instance.AudioSource.isPlaying, 2f);
        Assert.Equal("Audrey_HomeSweetHome", DialogueManager.instance.AudioSource.clip.name);

        // Each Eierkopf ending's scene holds UnlockQuaternion. The names are kept as they stand,
        // including EierkopAlive.
        foreach (string ending in new[] { "EierkopAlive", "EierkopfCuba", "EierkopfHamsterwheel", "EierkopfDead" })
            SceneManager.RegisterScene("CutsceneEndingGood" + ending, () => Add<UnlockQuaternion>("UnlockQuaternion", Vector3.zero));
        SceneManager.RegisterScene("CutsceneEndingGood", () => Add<GoodEndingDecider>("GoodEndingDecider", Vector3.zero));
        SceneManager.RegisterScene("CutsceneIntro", () => { });
        // The archives report that the decider reads holds eierkopf_london. The test expects this
        // to lead to the EierkopAlive ending.
        MissionReportDataSerialization.SaveMissionReportData(new MissionReportData
        {
            sceneName = "ArchivesScene",
            objectives = new System.Collections.Generic.List<Objective> { new Objective { id = "archives.eierkopf_london" } },
        });
        // The ending must be unlocked before it is loaded.
        LevelProgressSerialization.UnlockLevel("CutsceneEndingGood");
        SceneManager.LoadScene("CutsceneEndingGood");
        Engine.Run(0.1f);
        Assert.Equal("CutsceneEndingGoodEierkopAlive", ActiveScene);
        // Loading the ending's scene unlocks CutsceneQuaternionIntro.
        Assert.Contains(LevelProgressSerialization.GetLevelProgressData().levelProgressData, l => l.levelName == "CutsceneQuaternionIntro" && l.unlocked);

        // The button is created and its function called within one batch, and the next step loads
        // the intro.
        Engine.Batch(() => Add<OpenIntroCutsceneScene>("IntroButton", Vector3.zero).OpenIntroCutsceneSceneFunction());
        Engine.Step();
        Assert.Equal("CutsceneIntro", ActiveScene);
        Assert.Empty(Debug.errors);
    }
}

/// <summary>Props of the later levels, each on its own: Quaternion's drink exchange, the disco's people and the
/// cutscenes' full-screen images.</summary>
public class LevelPropTests : GameTest
{
    [Fact]
    public void DrinkExchangeTakesAGlassFromTheBarToItselfAndThenAcross()
    {
        BeerGlassHacker glass = null;
        DrinkExchangeGlassMover exchange = null;
        Engine.Batch(() =>
        {
            var bar = Add<Transform>("Bar", new Vector3(0, 0, -3));
            glass = Add<BoxCollider>("BeerGlass", new Vector3(0, 1, 0), bar).gameObject.AddComponent<BeerGlassHacker>();
            glass.gameObject.AddComponent<Rigidbody>();
            glass.hackerInGlass = Add<Transform>("HackerInGlass", Vector3.zero, glass.transform);
            var trigger = Add<BoxCollider>("DrinkExchange", new Vector3(5, 1, 5));
            trigger.isTrigger = true;
            exchange = trigger.gameObject.AddComponent<DrinkExchangeGlassMover>();
            exchange.beerGlassTargetPos = Add<Transform>("WestEnd", new Vector3(10, 1, 5));
            exchange.beerGlassTransferDuration = 10f;
            Add<BoxCollider>("Counter", new Vector3(5, 0.25f, 1)).size = new Vector3(20, 0.5f, 20);
        });
        // The glass is placed 0.8 m short of the exchange's centre, inside its trigger.
        glass.transform.position = new Vector3(4.2f, 1, 5); // pushed along the counter into the exchange
        Engine.Run(1.1f);
        // After 1.1 s the glass must be within 0.1 m of the exchange's centre.
        Assert.True(Vector3.Distance(exchange.transform.position, glass.transform.position) < 0.1f, "glass at " + glass.transform.position);
        Engine.Run(10f);
        // After the 10 s transfer the glass sits exactly on the target and can be picked up.
        Assert.Equal(exchange.beerGlassTargetPos.position, glass.transform.position);
        Assert.True(glass.pickable);
    }

    [Fact]
    public void DiscoGoerWithOneAccessoryWearsIt()
    {
        GameObject accessory = null;
        Engine.Batch(() =>
        {
            var people = Add<DiscoPeople>("DiscoGoer", Vector3.zero);
            accessory = Add<Transform>("Sunglasses", Vector3.zero, people.transform).gameObject;
            accessory.SetActive(false);
            people.accessories = new[] { accessory };
            // With a chance of 1 the single accessory is always worn.
            people.accessoriesChance = 1f;
        });
        Assert.True(accessory.activeSelf);
    }

    [Fact]
    public void FullScreenImageKeepsSixteenByNineOnANarrowerScreen()
    {
        // A 4:3 screen, narrower than 16:9.
        Screen.SetResolution(1024, 768, true);
        RectTransform image = null;
        Engine.Batch(() => (image = Add<RectTransform>("CutsceneImage", Vector3.zero)).gameObject.AddComponent<FitToScreen>());
        Assert.Equal(new Vector2(0.5f, 0), image.anchorMin);
        Assert.Equal(new Vector2(0.5f, 1), image.anchorMax);
        // The image is anchored at the horizontal centre and stretched to full height, with a
        // width of 1920.
        Assert.Equal(new Vector2(1920, 0), image.sizeDelta);
    }
}
