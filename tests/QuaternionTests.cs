// Quaternion: QuaternionManager's border mission, from the bartender through the hacker in the pint, the
// intel and the tunnels' door switch, back to the bartender and the mission report; its checkpoint at the switch
// and its area music.
using System.Linq;
using UnityEngine;
using Xunit;

public class QuaternionTests : LevelMissionTest
{
    const string Scene = "QuaternionScene";

    QuaternionManager quaternion;
    Bartender bartender;
    BeerGlassHacker glass;
    WallLever lever;
    /// <summary>
    /// BuildQuaternion fills these fields, and the tests use them to enter triggers and to use or
    /// carry the objects.
    /// </summary>
    PlayerTriggerEvent start, eastSide, westSide, toEastSide, backToWestSide, tunnelsExit;

    /// <summary>
    /// The ids are passed in mission order, each prefixed with "quaternion.".
    /// </summary>
    public QuaternionTests() => Objectives(Scene, new[]
    {
        "talk_to_bartender", "get_to_east_side", "find_hacker", "shrink_hacker", "put_hacker_in_pint", "take_pint_to_exchange",
        "get_back_to_west_side", "pick_up_pint", "deliver_pint_to_bartender", "search_for_intel", "find_your_way_through_ddr_tunnels",
        "find_a_way_to_open_the_door", "escape_east_germany", "bring_intel_to_bartender",
    }.Select(id => "quaternion." + id).ToArray());

    /// <summary>
    /// An empty object at the origin.
    /// </summary>
    static GameObject Node(string name) => Add<Transform>(name, Vector3.zero).gameObject;

    /// <summary>
    /// Builds every object QuaternionManager references and sets its fields by name. The test hands
    /// this builder to StartScene.
    /// </summary>
    void BuildQuaternion()
    {
        quaternion = Add<QuaternionManager>("QuaternionManager", Vector3.zero);
        quaternion.levelId = 10; // the last of DifficultySerialization's 11 levels, the one its achievements leave out
        quaternion.difficultyVariables = new DifficultyVariables[0];
        // These fields each get an empty object at the origin.
        foreach (string node in new[] { "neutralNpcsDdr", "neutralNpcsFrg", "kitchenRoute0", "kitchenRoute1",
                     "ventCoverDDR", "ventCoverDDRNonpickable", "borderBlockMesh", "drinkSystemBlock" })
            SetField(quaternion, node, Node(node));
        foreach (string door in new[] { "kitchenDoorTunnel", "kitchenDoorBar", "tunnelsEntryDoor" })
            SetField(quaternion, door, Add<Animator>(door, Vector3.zero));
        SetField(quaternion, "ddrDoorwaysForSwitch", new[] { Add<Animator>("DdrDoorway", Vector3.zero) });
        // The locked switch-room door hangs under an Animator frame at (12, Eyes, 5). The test
        // later reads that frame's OPEN flag. The door is both the manager's switch-room door and
        // its only locked door.
        var switchRoomDoor = Item<ManualDoorAnim>("SwitchRoomDoor", "Interactable", Vector3.zero);
        switchRoomDoor.transform.SetParent(Add<Animator>("SwitchRoomDoorFrame", new Vector3(12, Eyes, 5)).transform, false);
        switchRoomDoor.locked = true;
        SetField(quaternion, "switchRoomDoor", switchRoomDoor);
        SetField(quaternion, "lockedDoors", new[] { switchRoomDoor });
        // The hacker's spawn in the east, seated on a ledge where his shrunken copy is at the player's eye height.
        NpcSpawn hacker = NpcScene.Spawn(NpcType.Hacker, new Vector3(-3, Eyes - 0.18f, 5), start: StateName.IdleSit);
        SetField(quaternion, "hackerSpawns", new[] { hacker.transform });
        SetField(quaternion, "searchForIntelMarker", Add<Transform>("SearchForIntelMarker", Vector3.zero));
        SetField(quaternion, "searchForIntelMarkerLastPos", Add<Transform>("SearchForIntelMarkerLastPos", Vector3.zero));
        SetField(quaternion, "framedPortrait", Usable<InteractableItem>("FramedPortrait", new Vector3(-6, Eyes, 5)));
        // All three sources sit on the manager. The music test reads `musicSourceFRG`'s volume.
        foreach (string source in new[] { "stasiDialogueSource", "musicSourceFRG", "musicSourceDDR" })
            SetField(quaternion, source, quaternion.gameObject.AddComponent<AudioSource>());
        // Each delay is 0.5 s, and the test's waits follow from this. For example, it waits 0.6 s
        // after the delivery before checking `search_for_intel`, and 0.6 s after using the intel
        // for the Stasi call.
        foreach (string delay in new[] { "talkToBartenderDelay", "deliverPintToBartenderDelay", "intelFoundDelay", "stasiDialogueDelay" })
            SetField(quaternion, delay, 0.5f);

        var ventCover = Item<VentCover>("VentCoverFRG", "Pickable", new Vector3(-8, Eyes, 5));
        SetField(ventCover, "ventEndPos", Add<Transform>("VentEnd", Vector3.zero));
        SetField(ventCover, "objectiveMarker", Add<Transform>("VentMarker", Vector3.zero));
        SetField(quaternion, "ventCoverFRG", ventCover);

        bartender = Usable<Bartender>("Bartender", new Vector3(0, Eyes, 5), quaternion.InteractWithBartender);
        // The bartender starts out not interactable, and each of his three talks lasts 0.5 s.
        bartender.interactable = false;
        bartender.skinnedMeshRenderer = bartender.gameObject.AddComponent<SkinnedMeshRenderer>();
        bartender.talkDuration1 = bartender.talkDuration2 = bartender.talkDuration3 = 0.5f;
        // The delivery trigger stands 1 m in front of the bartender at z 4.
        var delivery = Add<BoxCollider>("DrinkDeliveryToBartender", new Vector3(0, 1, 4));
        delivery.isTrigger = true;
        delivery.gameObject.AddComponent<DrinkDeliveryToBartender>();

        var intel = Item<Intel>("Intel", "Interactable", Vector3.zero);
        // The intel is turned into a prefab. The manager spawns it at the IntelSpawnPos, (6, Eyes,
        // 5), where the test expects it.
        SetField(quaternion, "intelPrefab", Engine.MakePrefab(intel));
        Add<IntelSpawnPos>("IntelSpawnPos", new Vector3(6, Eyes, 5));
        lever = Usable<WallLever>("WallLever", new Vector3(9, Eyes, 5));
        lever.gameObject.AddComponent<Animator>();
        SetField(quaternion, "switchForDoors", lever);

        // The glass the hacker is put in, with its trigger and the collider the player grabs.
        var glassTrigger = Add<SphereCollider>("BeerGlass", new Vector3(3, Eyes, 5));
        glassTrigger.isTrigger = true;
        glassTrigger.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
        glassTrigger.gameObject.AddComponent<Rigidbody>();
        Shelf("BeerGlass", glassTrigger.transform.position);
        glassTrigger.tag = "Pickable";
        glass = glassTrigger.gameObject.AddComponent<BeerGlassHacker>();
        glass.hackerInGlass = Add<Transform>("HackerInGlass", Vector3.zero, glass.transform);
        // Carrying the glass into this trigger at (-5, 1, 10) moves it back over 0.5 s to (3,
        // Eyes, 5), the spot where it started.
        var exchangeTrigger = Add<BoxCollider>("DrinkExchange", new Vector3(-5, 1, 10));
        exchangeTrigger.isTrigger = true;
        var exchange = exchangeTrigger.gameObject.AddComponent<DrinkExchangeGlassMover>();
        exchange.beerGlassTargetPos = Add<Transform>("ExchangeWestEnd", new Vector3(3, Eyes, 5));
        exchange.beerGlassTransferDuration = 0.5f;

        start = Trigger("QuaternionStart", quaternion.GiveStartingObjectives);
        var eastSideTriggers = Node("EastSideTriggers");
        SetField(quaternion, "eastSideTriggers", eastSideTriggers);
        eastSide = Trigger("EastSide", quaternion.EastSideTrigger);
        // EastSide sits under the node given to the manager as `eastSideTriggers`.
        eastSide.transform.SetParent(eastSideTriggers.transform, false);
        westSide = Trigger("WestSide", quaternion.WestSideTrigger);
        toEastSide = Trigger("GetToEastSide", quaternion.CompleteGetToEastSide);
        backToWestSide = Trigger("GetBackToWestSide", quaternion.CompleteGetBackToWestSide);
        tunnelsExit = Trigger("TunnelsExit", quaternion.CompleteFindYourWayThroughTunnels);
        // The manager also receives these triggers' objects, not only their callbacks.
        SetField(quaternion, "getToEastSideTrigger", toEastSide.gameObject);
        SetField(quaternion, "getBackToWestSideTrigger", backToWestSide.gameObject);
        SetField(quaternion, "undergroundTriggerEntry", Trigger("UndergroundEntry", quaternion.UndergroundTriggerEntry).gameObject);
    }

    [Fact]
    public void IntelIsBroughtOverTheBorderAndTheSwitchCheckpointResumesTheEscape()
    {
        StartScene(Scene, BuildQuaternion);
        Intel intel = Object.FindObjectOfType<Intel>();
        // Starting the level has spawned the intel at its spawn position.
        Assert.Equal(new Vector3(6, Eyes, 5), intel.transform.position);
        // At the start every weapon but GuardDangle is disabled.
        Assert.All(PlayerWeaponSystem.instance.weapons.Where(w => w.weaponType != WeaponType.GuardDangle), w => Assert.False(w.isEnabled));
        Enter(start);
        Use(bartender);
        Assert.True(Completed("quaternion.talk_to_bartender"));
        Engine.Run(0.5f);
        Enter(eastSide);
        Enter(toEastSide);

        // The player walks up to the hacker, who gives him the shrink ray; shrunk with it, the hacker is small.
        BaseNpcController hacker = Object.FindObjectOfType<NpcHacker>();
        // Puts the player 1.8 m in front of the hacker's spawn at z 5.
        Player.instance.transform.position = new Vector3(-3, 0, 3.2f);
        Engine.Run(1.2f); // the shrink ray is taken out
        Assert.True(Current("quaternion.shrink_hacker"));
        Assert.True(PlayerWeaponSystem.instance.weapons[0].isEnabled);
        Press("Fire");
        // Fire shrinks the hacker, and the objective moves on within 2 s.
        Engine.RunUntil(() => hacker.group.shrunkenNpc.IsActive, 2f);
        Assert.True(Current("quaternion.put_hacker_in_pint"));
        // He picks up the small one in front of him and, a metre before the pint, throws him in.
        CarryAndThrowInto(glass);
        Assert.True(Current("quaternion.take_pint_to_exchange"));

        Use(glass);
        Assert.True(PlayerTargetingSystem.instance.carrying);
        // Carrying the glass into the exchange takes it from the player.
        Carry(glass, Object.FindObjectOfType<DrinkExchangeGlassMover>());
        Assert.False(PlayerTargetingSystem.instance.carrying);
        Enter(backToWestSide);
        // Two seconds leave time for the 0.5 s transfer before the glass is picked up again on the
        // west side.
        Engine.Run(2f);
        Use(glass);
        Assert.True(Current("quaternion.deliver_pint_to_bartender"));
        Carry(glass, Object.FindObjectOfType<DrinkDeliveryToBartender>());
        Engine.Run(0.6f);
        Assert.True(Current("quaternion.search_for_intel"));

        Use(intel);
        // Using the intel hides it. 1.1 s later the tunnels objective is current and weapon 0 is
        // enabled again.
        Assert.False(intel.gameObject.activeSelf);
        Engine.Run(1.1f);
        Assert.True(Current("quaternion.find_your_way_through_ddr_tunnels"));
        Assert.True(PlayerWeaponSystem.instance.weapons[0].isEnabled);
        Enter(tunnelsExit);
        // The lever completes the door objective and opens the switch-room frame's Animator.
        Use(lever);
        Engine.Run(1.1f);
        Assert.True(Current("quaternion.escape_east_germany"));
        Assert.True(GameObject.Find("SwitchRoomDoorFrame").GetComponent<Animator>().GetBool(AnimationInfo.OPEN));

        // The switch's checkpoint: the level comes back as the player left it, the intel in the player's pocket.
        UnityEngine.SceneManagement.SceneManager.LoadScene(Scene);
        WaitForLevelStart();
        Engine.Run(0.2f);
        Assert.True(Current("quaternion.escape_east_germany"));
        Assert.False(Object.FindObjectOfType<Intel>(), "the intel lies there to be found again");
        Assert.True(GameObject.Find("SwitchRoomDoorFrame").GetComponent<Animator>().GetBool(AnimationInfo.OPEN));
        // After the reload, no Intel object exists, the door is still open and the lever cannot be
        // used again.
        Assert.False(lever.interactable);

        Enter(westSide);
        Assert.True(Current("quaternion.bring_intel_to_bartender"));
        Use(bartender);
        // Using the bartender leads to the report scene within 3 s. It also saves the mission
        // report and records the outro cutscene in the level progress.
        Engine.RunUntil(() => ActiveScene == Example.Scenes.Report, 3f);
        Assert.True(MissionReportDataSerialization.CheckIfMissionReportDataExists(Scene));
        Assert.Contains(LevelProgressSerialization.GetLevelProgressData().levelProgressData, l => l.levelName == "CutsceneQuaternionOutro");
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void AreaMusicFollowsThePlayerWhoLeavesAsTheStasiCallStarts()
    {
        StartScene(Scene, BuildQuaternion);
        Use(Object.FindObjectOfType<Intel>());
        // The Stasi call starts 0.5 s after the intel is used.
        Engine.Run(0.6f); // the Stasi call starts: the music fades for the tunnels
        Enter(westSide);
        Engine.Run(0.5f);
        // The private field is read by name. Half a second after the player enters the west side,
        // its music must be back above 0.9.
        var music = GetField<AudioSource>(quaternion, "musicSourceFRG");
        Assert.True(music.volume > 0.9f, "west music at " + music.volume);
        Assert.Empty(Debug.errors);
    }
}
