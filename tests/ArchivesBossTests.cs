// The archives' boss: ArchivesBossManager's lockdown, the magnets that sabotage the two computers (with
// the checkpoint after each), the Communibot unplugged and the elevator out; and MechBoss, whose sight, gatling
// gun and grab arm chase the player it sees until it has lost the player for five seconds.
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

/// <summary>
/// The fields hold the room that BuildBossRoom builds; after SceneManager.LoadScene(Scene) the
/// tests keep reading them, expecting them to name the reloaded room's objects.
/// </summary>
public class ArchivesBossTests : LevelMissionTest
{
    const string Scene = "ArchivesBossScene";

    ArchivesBossManager bossLevel;
    MechBoss boss;
    MechBossActivationComputer activationComputer;
    MechBossSabotageComputer computer1, computer2;
    PickableItem magnet1, magnet2;
    InteractableItem unplug;
    PlayerTriggerEvent bossTrigger, elevator;

    /// <summary>
    /// The six objective ids of Scene; Current(...) in the tests names one of them, and the second
    /// test shows the two sabotage objectives can be met in either order.
    /// </summary>
    public ArchivesBossTests() => Objectives(Scene, "archivesboss.release_elevator_lockdown",
        "archivesboss.find_something_to_sabotage_first_computer", "archivesboss.sabotage_computer_one",
        "archivesboss.sabotage_computer_two", "archivesboss.unplug_the_communibot", "archivesboss.get_to_the_elevator");

    /// <summary>A computer the magnet is thrown at: its trigger, screens and sparks, and the magnet it ends up holding.</summary>
    static MechBossSabotageComputer Computer(string name, float x)
    {
        // The trigger sits at z 12 with x of -6 or 6 from BuildBossRoom, 12 m apart, so a magnet
        // carried into one computer's trigger never reaches the other's.
        var trigger = Add<BoxCollider>(name, new Vector3(x, 1, 12));
        trigger.isTrigger = true;
        var computer = trigger.gameObject.AddComponent<MechBossSabotageComputer>();
        computer.audioSource = computer.gameObject.AddComponent<AudioSource>();
        computer.sabotageSoundEffect = Example.LevelScene.Clip("Sabotage", 1);
        computer.shutdownSoundEffect = Example.LevelScene.Clip("Shutdown", 1);
        computer.computerReflectionProbe = computer.gameObject.AddComponent<ReflectionProbe>();
        computer.rend = Add<MeshRenderer>("Case", Vector3.zero, computer.transform);
        // The names Online and Offline matter: the tests read rend.sharedMaterial.name and expect
        // Offline once the computer is sabotaged.
        computer.rend.material = Mat("Online");
        computer.offlineMat = Mat("Offline");
        computer.magnet = Add<Transform>("StuckMagnet", new Vector3(0, 1, 0), computer.transform);
        // The stuck magnet starts hidden; after a sabotage the tests expect it on magnetTargetPos
        // (within 0.01) and, after the checkpoint, active.
        computer.magnet.gameObject.SetActive(false);
        computer.magnetTargetPos = Add<Transform>("MagnetTarget", new Vector3(0, 0.5f, 0.3f), computer.transform);
        computer.screens = new[] { Add<Transform>("Screen", Vector3.zero, computer.transform).gameObject };
        computer.sparks = new[] { Add<Transform>("Spark0", Vector3.zero, computer.transform).gameObject, Add<Transform>("Spark1", Vector3.zero, computer.transform).gameObject };
        // Sparks start off, and the tests expect them still off for a computer that is found
        // already sabotaged after the checkpoint.
        foreach (GameObject spark in computer.sparks) spark.SetActive(false);
        return computer;
    }

    /// <summary>
    /// Not static, unlike Computer: the pickup event is wired to bossLevel.PickupMagnet, so
    /// BuildBossRoom must create bossLevel before calling this.
    /// </summary>
    PickableItem Magnet(string name, float x)
    {
        var magnet = OnShelf<PickableItem>(name, "Pickable", new Vector3(x, Eyes, 5));
        magnet.pickupEvent.AddPersistentListener(bossLevel.PickupMagnet);
        return magnet;
    }

    /// <summary>MechBoss in the middle of the room, looking at the door: its sight, colour light, gun and head.</summary>
    static MechBoss BuildMechBoss()
    {
        var boss = Add<MechBoss>("MechBoss", new Vector3(0, 0, 20));
        // Turned 180 degrees, the boss faces -z, toward the player who stands at z 10 in the chase
        // test.
        boss.transform.rotation = Quaternion.Euler(0, 180, 0);
        GameObject go = boss.gameObject;
        go.AddComponent<PlayableDirector>();
        var voice = go.AddComponent<EnemyDialogueManager>();
        voice.dialogueAudioSource = go.AddComponent<AudioSource>();
        var colors = go.AddComponent<MechBossColorManager>();
        var lamp = Add<MeshRenderer>("CameraLight", Vector3.zero, boss.transform);
        lamp.material = Mat("CameraLight");
        SetField(colors, "unlitCameraLight", lamp);
        SetField(colors, "detectLight", Add<Light>("DetectLight", Vector3.zero, boss.transform));
        SetField(boss, "searchColor", Color.yellow);
        SetField(boss, "chaseColor", Color.red);
        SetField(boss, "rotationSpeed", 30f);
        SetField(boss, "rotatingParts", new[] { Add<Transform>("Turret", new Vector3(0, 2, 0), boss.transform) });
        SetField(boss, "techHeadStuff", Add<Transform>("TechHead", Vector3.zero, boss.transform).gameObject);
        boss.aimAssistTransform = Add<MechBossAimAssist>("AimAssist", new Vector3(0, 1, -3), boss.transform).transform;
        Add<RootMotion.FinalIK.CCDIK>("Arm", Vector3.zero, boss.transform);
        // Shoulder, elbow and wrist form one chain; the chase test watches the wrist's local
        // rotation leave identity once the boss chases.
        var grab = Add<MechBossGrab>("GrabArm", new Vector3(-1, 1.5f, 0), boss.transform);
        grab.horizontalPivot = Add<Transform>("Shoulder", Vector3.zero, grab.transform);
        grab.verticalPivot = Add<Transform>("Elbow", Vector3.zero, grab.horizontalPivot);
        grab.randomXRotationArm = Add<Transform>("Wrist", Vector3.zero, grab.verticalPivot);
        var sight = Add<MechBossSight>("Eye", new Vector3(0, 1.6f, 0), boss.transform);
        SetField(sight, "fieldOfView", 90f);
        // Bit 0 is Unity's Default layer, so the sight's rays can hit Default geometry as well as
        // the player's layer.
        SetField(sight, "raycastLayers", (LayerMask)((1 << 0) | (1 << Example.LevelScene.PlayerLayer)));

        // The gun points at the ceiling: its shots fly off and hurt nobody.
        var gun = go.AddComponent<MechBossGatlingGun>();
        gun.windUpDuration = 0.5f;
        gun.maxRotationSpeed = 720f;
        gun.fireFreq = 0.25f;
        gun.rotatingPart = Add<Transform>("Barrels", new Vector3(1, 1.5f, 0), boss.transform);
        gun.shootingPoint = Add<Transform>("Muzzle", Vector3.zero, gun.rotatingPart);
        gun.shootingPoint.rotation = Quaternion.Euler(-90, 0, 0);
        gun.projectile = Example.LevelScene.Prefab<Projectile>("Bullet");
        gun.projectile.movementSpeed = 40f;
        gun.muzzleFlashPrefab = Example.LevelScene.Prefab<ParticleSystem>("MuzzleFlash").gameObject;
        return boss;
    }

    void BuildBossRoom()
    {
        bossLevel = Add<ArchivesBossManager>("ArchivesBossManager", Vector3.zero);
        bossLevel.levelId = (int)SceneNameAsEnum.ArchivesBoss;
        // An empty array, not null: the manager gets no difficulty variables.
        bossLevel.difficultyVariables = new DifficultyVariables[0];
        computer1 = Computer("Computer1", -6);
        computer2 = Computer("Computer2", 6);
        SetField(bossLevel, "sabotageComputer1", computer1);
        SetField(bossLevel, "sabotageComputer2", computer2);
        // Using the Communibot calls bossLevel.UnplugCommunibot; it starts non-interactable and
        // the tests expect it to turn interactable only once both computers hold a magnet.
        unplug = Usable<InteractableItem>("Communibot", new Vector3(0, Eyes, 8), bossLevel.UnplugCommunibot);
        unplug.interactable = false;
        SetField(bossLevel, "unplugComputer", unplug);
        magnet1 = Magnet("Magnet1", -2);
        magnet2 = Magnet("Magnet2", 2);

        var lockdown = Add<BoxCollider>("LockdownObjective", new Vector3(0, 1, 0));
        lockdown.isTrigger = true;
        lockdown.gameObject.AddComponent<ObjectiveTrigger>().objectiveId = "archivesboss.release_elevator_lockdown";
        boss = BuildMechBoss();
        // Entering it calls boss.BossTriggerEntered, which the first test expects to start the
        // boss's PlayableDirector.
        bossTrigger = Trigger("BossTrigger", boss.BossTriggerEntered);
        // Using it calls bossLevel.ReleaseElevatorLockdown and also DisableTeleporter, added as a
        // second listener; the first test then expects the find-something objective current and
        // weapons[3] disabled.
        activationComputer = Usable<MechBossActivationComputer>("ActivationComputer", new Vector3(-4, Eyes, 5), bossLevel.ReleaseElevatorLockdown);
        activationComputer.interactEvent.AddPersistentListener(activationComputer.DisableTeleporter);
        // Entering the elevator calls ExitBossroom, after which the first test waits up to 2 s for
        // the Report scene.
        elevator = Trigger("Elevator", bossLevel.ExitBossroom);
    }

    /// <summary>The player carries the magnet into the computer's trigger.</summary>
    static void Throw(PickableItem magnet, MechBossSabotageComputer computer)
    {
        // Use picks the magnet up and Carry brings it into the computer's trigger; the 1.5 s run
        // gives the computer time to take it and switch to Offline before the asserts.
        Use(magnet);
        Carry(magnet, computer);
        Engine.Run(1.5f);
    }

    [Fact]
    public void TwoSabotagedComputersLetThePlayerUnplugTheCommunibotAndTheCheckpointKeepsTheFirst()
    {
        StartScene(Scene, BuildBossRoom);
        Use(activationComputer);
        Assert.True(Current("archivesboss.find_something_to_sabotage_first_computer"));
        Assert.False(Player.instance.playerWeaponSystem.weapons[3].isEnabled);
        Enter(bossTrigger);
        Assert.Equal(PlayState.Playing, boss.GetComponent<PlayableDirector>().state);

        Throw(magnet1, computer1);
        // The carried magnet is hidden and the computer's own stuck magnet stands in for it at
        // magnetTargetPos.
        Assert.False(magnet1.gameObject.activeSelf);
        Assert.True(Vector3.Distance(computer1.magnetTargetPos.position, computer1.magnet.position) < 0.01f);
        Assert.Equal("Offline", computer1.rend.sharedMaterial.name);
        Assert.True(Current("archivesboss.sabotage_computer_two"));

        // Back from the checkpoint: the first computer stays sabotaged and a magnet thrown at it again does nothing.
        UnityEngine.SceneManagement.SceneManager.LoadScene(Scene);
        WaitForLevelStart();
        Assert.True(Current("archivesboss.sabotage_computer_two"));
        Assert.True(computer1.magnet.gameObject.activeSelf);
        Assert.Equal("Offline", computer1.rend.sharedMaterial.name);
        Assert.False(computer1.sparks[0].activeSelf, "the sparks of the sabotage fly again");
        Assert.False(computer1.screens[0].activeSelf, "the shut-down computer's screen is on");
        // A second magnet thrown at the already sabotaged computer is not taken: the player still
        // carries it and the Communibot stays locked.
        Throw(magnet2, computer1);
        Assert.True(PlayerTargetingSystem.instance.carrying);
        Assert.False(unplug.interactable);
        // Only now, with magnet2 in computer two, do both computers hold a magnet.
        Carry(magnet2, computer2);
        Engine.Run(1.5f);
        Assert.True(unplug.interactable);
        Assert.True(Current("archivesboss.unplug_the_communibot"));

        Use(unplug);
        Enter(elevator);
        // ExitBossroom is given up to 2 s to reach the report scene; finishing the boss is
        // expected to leave LabsReduxScene unlocked in the saved level progress.
        Engine.RunUntil(() => ActiveScene == Example.Scenes.Report, 2f);
        Assert.Contains(LevelProgressSerialization.GetLevelProgressData().levelProgressData, l => l.levelName == "LabsReduxScene" && l.unlocked);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ComputerTwoSabotagedFirstStaysSabotagedAfterTheCheckpoint()
    {
        StartScene(Scene, BuildBossRoom);
        Use(activationComputer);
        Throw(magnet2, computer2);
        // Sabotaging computer two first makes computer one's objective current.
        Assert.True(Current("archivesboss.sabotage_computer_one"));

        UnityEngine.SceneManagement.SceneManager.LoadScene(Scene);
        WaitForLevelStart();
        // The checkpoint keeps computer two sabotaged, so one more magnet into computer one is
        // enough to free the Communibot.
        Assert.True(computer2.magnet.gameObject.activeSelf);
        Assert.Equal("Offline", computer2.rend.sharedMaterial.name);
        Throw(magnet1, computer1);
        Assert.True(unplug.interactable);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void MechBossChasesThePlayerItSeesUntilFiveSecondsAfterTheLastSighting()
    {
        StartScene(Scene, BuildBossRoom);
        Transform wrist = Object.FindObjectOfType<MechBossGrab>().randomXRotationArm;
        // The wrist starts at identity; the boss is expected to turn it only once it chases.
        Assert.Equal(Quaternion.identity, wrist.localRotation);
        boss.Activate(); // the end of the cutscene that the boss trigger plays
        void Stand(Vector3 position, float seconds)
        {
            Player.instance.transform.position = position;
            Engine.Run(seconds);
        }
        // inView is straight ahead of the boss, 10 m away; behind is 15 m to its side and 1 m
        // ahead, about 86 degrees off its forward (atan of 15/1), which the test expects to be out
        // of sight.
        Vector3 inView = new Vector3(0, 0, 10), behind = new Vector3(15, 0, 19);
        Stand(inView, 0.5f);
        Assert.Equal(MechBossState.ChasePlayer, boss.CurrentState);
        // Being seen also marks the mission report as detected.
        Assert.True(MissionReportTracker.instance.detected);
        Assert.NotEqual(Quaternion.identity, wrist.localRotation);

        Stand(behind, 3f);
        // Out of sight but still chasing, the boss has fired: projectiles exist after the three
        // seconds.
        Assert.NotEmpty(Object.FindObjectsOfType<Projectile>());
        // Seen again, the five seconds restart: 3 s behind leaves the chase on although 3 + 0.5 +
        // 3 = 6.5 s have passed since the first sighting, and 2.5 s more makes 5.5 s since the
        // last sighting, which ends it.
        Stand(inView, 0.5f);
        Stand(behind, 3f);
        Assert.Equal(MechBossState.ChasePlayer, boss.CurrentState);
        Stand(behind, 2.5f);
        Assert.Equal(MechBossState.StopChase, boss.CurrentState);
        Assert.Empty(Debug.errors);
    }
}
