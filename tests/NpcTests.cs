// The NPC jobs, driven through the example's TrainScene with the NPCs and props each test places in it (NpcScene
// below): spawning by type with shrink and unshrink swaps, the daily routines (patrol, work, smoking, coffee, toilet)
// and the needs that drive them, and the save of every spawned NPC.
using System;
using System.IO;
using System.Linq;
using Example;
using static Example.LevelScene;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class NpcTests : InLevelTest
{
    [Fact]
    public void SpawnsEachKindInItsRoutineAndSwapsShrunkenCopies()
    {
        NpcSpawn agent = null, scientist = null, conductor = null, general = null, hacker = null;
        WorkingRoute work = null;
        NpcScene.Load(() =>
        {
            agent = NpcScene.Spawn(NpcType.Agent, new Vector3(0, 0, 5));
            work = NpcScene.WorkRoute(new Vector3(10, 0, 26), new Vector3(14, 0, 26));
            scientist = NpcScene.Spawn(NpcType.Scientist, new Vector3(12, 0, 24), start: StateName.Work, work: work);
            conductor = NpcScene.Spawn(NpcType.Conductor, new Vector3(-12, 0, 24),
                route: NpcScene.Route((new Vector3(-12, 0, 24), IdleAction.None, 1f), (new Vector3(-12, 0, 30), IdleAction.None, 1f)));
            general = NpcScene.Spawn(NpcType.TrainGeneral, new Vector3(-4, 0, 30), start: StateName.EatInTrain);
            hacker = NpcScene.Spawn(NpcType.Hacker, new Vector3(4, 0, 30), start: StateName.IdleSit);
        });
        NpcScene.WaitForPlayer();

        BaseNpcController Of(NpcSpawn spawn) => NpcScene.Npc(spawn);
        Assert.IsType<NpcAgent>(Of(agent));
        Assert.IsType<NpcScientist>(Of(scientist));
        Assert.IsType<NpcConductor>(Of(conductor));
        Assert.IsType<NpcTrain>(Of(general));
        Assert.IsType<NpcHacker>(Of(hacker));
        foreach (NpcSpawn spawn in new[] { agent, scientist, conductor, general, hacker })
        {
            BaseNpcController npc = Of(spawn);
            Assert.True(npc.IsActive && npc.gameObject.activeInHierarchy);
            Assert.Equal(spawn.npcType, npc.npcType);
        }
        Assert.IsType<PatrolState>(Of(agent).currentState);
        Assert.IsType<WorkState>(Of(scientist).currentState);
        Assert.IsType<EatInTrainState>(Of(general).currentState);
        Assert.True(Of(general).Animator.GetBool("eating"));
        Assert.IsType<IdleSitState>(Of(hacker).currentState);

        // The scientist walks to his first working point, turns the way it faces and thinks there.
        Engine.RunUntil(() => ((WorkState)Of(scientist).currentState).currentSubState == WorkState.WorkSubState.Wait, 10f);
        Assert.True(Vector3.Distance(work.workingPoints[0].transform.position, Of(scientist).transform.position) < 0.3f);

        // The player's shrink ray hits the guard ahead: he gives way to his shrunken copy where he stood.
        NpcAgent guard = (NpcAgent)Of(agent);
        Vector3 guardPosition = guard.transform.position;
        Scenes.Press("Fire");
        Engine.RunUntil(() => !guard.IsActive, 2f);
        Assert.False(guard.gameObject.activeInHierarchy);
        BaseNpcController small = guard.group.shrunkenNpc;
        Assert.IsType<ShrunkenNpcAgent>(small);
        Engine.RunUntil(() => small.IsActive, 2f);
        Assert.True(small.gameObject.activeInHierarchy && guard.group.isShrunken);
        Assert.True(Vector3.Distance(guardPosition, small.transform.position) < 0.1f);

        // Hit again, the small one grows back into the guard, who patrols on.
        NpcScene.ShootShrinkRay(small.transform.position + Vector3.up * 0.15f);
        Engine.RunUntil(() => guard.IsActive, 2f);
        Assert.False(small.gameObject.activeInHierarchy);
        Assert.True(guard.gameObject.activeInHierarchy);
        Assert.IsType<PatrolState>(guard.currentState);
        Assert.Empty(Debug.errors);
    }

    /// <summary>A guard far behind the player whose route starts at a smoking point beside a smoking area.</summary>
    static NpcSpawn SmokerScene(out SmokingArea area)
    {
        NpcSpawn spawn = null;
        SmokingArea built = null;
        NpcScene.Load(() =>
        {
            var route = NpcScene.Route((new Vector3(-10, 0, 28), IdleAction.GoSmoke, 0f), (new Vector3(-4, 0, 28), IdleAction.None, 0.5f));
            spawn = NpcScene.Spawn(NpcType.Agent, new Vector3(-10, 0, 28), route: route);
            built = NpcScene.SmokingArea(new Vector3(-10, 0, 34), 2);
        });
        area = built;
        return spawn;
    }

    [Fact]
    public void GuardTakesASmokeBreakOnHisRouteAndPatrolsOn()
    {
        BaseNpcController guard = NpcScene.Npc(SmokerScene(out SmokingArea area));
        NpcPosition spot = area.npcPositions[0];

        Engine.RunUntil(() => guard.currentState is SmokingState, 2f);
        Assert.True(spot.reserved);
        Assert.False(area.npcPositions[1].reserved);
        Engine.RunUntil(() => ((SmokingState)guard.currentState).currentSubState == SmokingState.SmokingSubState.Smoke, 10f);
        Assert.True(Vector3.Distance(spot.transform.position, guard.transform.position) <= 1f);

        Engine.RunUntil(() => guard.currentState is PatrolState, 5f);
        Assert.False(spot.reserved);
        // Smoked enough: past the smoking point he walks on to the next one, and back, without another break.
        Engine.RunUntil(() => guard.patrolIndex == 1, 10f);
        Engine.Run(20f);
        Assert.IsType<PatrolState>(guard.currentState);
        Assert.False(spot.reserved);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void NeedsDrainSoTheGuardSmokesAgainLater()
    {
        BaseNpcController guard = NpcScene.Npc(SmokerScene(out _));
        Engine.RunUntil(() => guard.currentState is SmokingState, 2f);
        Engine.RunUntil(() => guard.currentState is PatrolState, 15f);
        float smoked = Time.time;

        // A refreshed need lasts about 100 s.
        Engine.RunUntil(() => guard.currentState is SmokingState, 130f);
        Assert.InRange(Time.time - smoked, 95f, 125f);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void CoffeeWithLaxativeSendsTheGuardToTheToilet()
    {
        NpcSpawn spawn = null;
        CoffeeMaker coffee = null;
        Toilet toilet = null;
        NpcScene.Load(() =>
        {
            var route = NpcScene.Route((new Vector3(10, 0, 28), IdleAction.GoOrderCoffee, 0f), (new Vector3(4, 0, 28), IdleAction.None, 0.5f));
            spawn = NpcScene.Spawn(NpcType.Agent, new Vector3(10, 0, 28), route: route);
            coffee = NpcScene.CoffeeMaker(new Vector3(12, 0, 32));
            toilet = NpcScene.Toilet(new Vector3(16, 0, 30));
        });
        coffee.AddLaxative();
        BaseNpcController guard = NpcScene.Npc(spawn);

        Engine.RunUntil(() => guard.currentState is CoffeeState, 2f);
        Engine.RunUntil(() => ((CoffeeState)guard.currentState).currentSubState == CoffeeState.CoffeeSubState.PlayAnimation, 10f);
        Assert.True(Vector3.Distance(coffee.transform.position, guard.transform.position) <= 1f);

        Engine.RunUntil(() => toilet.Reserver == guard, 5f);
        Assert.IsType<ToiletState>(guard.currentState);
        Engine.RunUntil(() => guard.SittingOnToilet, 15f);
        Assert.True(Vector3.Distance(toilet.NpcPosition, guard.transform.position) < 0.25f);
        Assert.True(toilet.censorBox.activeSelf);

        // Fifteen seconds later he gets up, flushes and goes back to his route.
        Engine.RunUntil(() => guard.currentState is PatrolState, 20f);
        Assert.False(guard.SittingOnToilet);
        Assert.Null(toilet.Reserver);
        Assert.False(toilet.censorBox.activeSelf);
        Assert.True(toilet.toiletAnimator.GetCurrentAnimatorStateInfo(0).IsName("Flush"));
        Engine.Run(20f);
        Assert.IsType<PatrolState>(guard.currentState);
        Assert.Empty(Debug.errors);
    }

    /// <summary>A guard whose route leads to a toilet.</summary>
    static NpcSpawn ToiletGoerScene()
    {
        NpcSpawn spawn = null;
        NpcScene.Load(() =>
        {
            var route = NpcScene.Route((new Vector3(10, 0, 28), IdleAction.GoToilet, 0f), (new Vector3(4, 0, 28), IdleAction.None, 0.5f));
            spawn = NpcScene.Spawn(NpcType.Agent, new Vector3(10, 0, 28), route: route);
            NpcScene.Toilet(new Vector3(16, 0, 30));
        });
        return spawn;
    }

    [Fact]
    public void GuardGoesToTheToiletOnHisRouteOnlyWhenHeNeedsTo()
    {
        BaseNpcController guard = NpcScene.Npc(ToiletGoerScene());

        Engine.RunUntil(() => guard.currentState is ToiletState, 2f);
        Engine.RunUntil(() => guard.currentState is PatrolState, 30f);
        Engine.Run(20f);
        Assert.IsType<PatrolState>(guard.currentState);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void GuardShrunkOnTheToiletIsReplacedByOnePuppet()
    {
        BaseNpcController guard = NpcScene.Npc(ToiletGoerScene());
        Engine.RunUntil(() => guard.SittingOnToilet, 20f);
        Toilet toilet = guard.ReservedToilet;
        NpcScene.ShootShrinkRay(guard.transform.position + Vector3.up);
        Engine.Run(1f);
        Assert.False(guard.gameObject.activeInHierarchy);
        Assert.Equal(NpcType.Agent, Assert.Single(Object.FindObjectsOfType<Puppet>()).npcType);
        // The toilet is free again for the next guard whose round leads there.
        Assert.Same(toilet, AIDirector.instance.ItemFinder.GetClosestAvailableToilet(toilet.transform.position));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void EveryKindWithAShrunkenCopySwapsBothWaysAndStaysShrunkenOnLoad()
    {
        Action extras = () =>
        {
            NpcScene.Spawn(NpcType.Conductor, new Vector3(-8, 0, 20));
            NpcScene.Spawn(NpcType.OfficeManager, new Vector3(0, 0, 20));
            NpcScene.Spawn(NpcType.Hacker, new Vector3(8, 0, 20), start: StateName.IdleSit);
        };
        NpcScene.Load(extras);
        BaseNpcController[] npcs = AIDirector.instance.npcs.ToArray();
        foreach (BaseNpcController npc in npcs)
        {
            NpcScene.ShootShrinkRay(npc.transform.position + Vector3.up);
            Engine.Run(1f);
            Assert.False(npc.gameObject.activeInHierarchy, npc.npcType + " shrunk");
            BaseNpcController small = npc.group.shrunkenNpc;
            Assert.True(small.IsActive && small.gameObject.activeInHierarchy, npc.npcType + " shrunken copy");
        }
        foreach (BaseNpcController npc in npcs)
        {
            NpcScene.ShootShrinkRay(npc.group.shrunkenNpc.transform.position + Vector3.up * 0.15f);
            Engine.Run(1f);
            Assert.False(npc.group.shrunkenNpc.gameObject.activeInHierarchy, npc.npcType + " grown back");
            Assert.True(npc.IsActive && npc.gameObject.activeInHierarchy, npc.npcType + " back");
        }

        // A conductor shrunk at the checkpoint is still small when the checkpoint is loaded.
        BaseNpcController conductor = npcs.OfType<NpcConductor>().Single();
        NpcScene.ShootShrinkRay(conductor.transform.position + Vector3.up);
        Engine.Run(1f);
        GameManager.instance.SaveQuickSave();
        NpcScene.Load(extras);
        conductor = Object.FindObjectOfType<NpcConductor>(true);
        Assert.False(conductor.gameObject.activeInHierarchy);
        Assert.True(conductor.group.isShrunken && conductor.group.shrunkenNpc.IsActive);
        Assert.Equal(new Vector3(-8, 0, 20), conductor.group.shrunkenNpc.transform.position);
        Assert.All(AIDirector.instance.npcs.Where(n => n != conductor), n => Assert.False(n.group.isShrunken || n.group.shrunkenNpc.gameObject.activeSelf, n.npcType + " grown back"));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void OfficeManagerAndHackerShrunkAtTheCheckpointStaySmallOnLoad()
    {
        Action extras = () =>
        {
            NpcScene.Spawn(NpcType.OfficeManager, new Vector3(0, 0, 20));
            NpcScene.Spawn(NpcType.Hacker, new Vector3(8, 0, 20), start: StateName.IdleSit);
        };
        NpcScene.Load(extras);
        foreach (BaseNpcController npc in AIDirector.instance.npcs.ToArray())
        {
            NpcScene.ShootShrinkRay(npc.transform.position + Vector3.up);
            Engine.Run(1f);
        }
        GameManager.instance.SaveQuickSave();

        NpcScene.Load(extras);
        Assert.All(AIDirector.instance.npcs, n => Assert.False(n.gameObject.activeInHierarchy, n.npcType + " grown"));
        Assert.All(AIDirector.instance.npcs, n => Assert.True(n.group.shrunkenNpc.IsActive, n.npcType + " small"));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void TutorialAndLinkedGroupReachEverySpawnKind()
    {
        StartLevel();
        // The train's conductor comes in behind the player once she takes the shrink ray.
        NpcSpawn spawn = Object.FindObjectsOfType<NpcSpawn>(true).Single(s => s.npcType == NpcType.Conductor);
        Assert.DoesNotContain(AIDirector.instance.npcs, n => n.npcType == NpcType.Conductor);
        AimAt(GameObject.Find("ShrinkRayPickup").transform);
        Press("Use");
        BaseNpcController conductor = NpcScene.Npc(spawn);
        Assert.True(conductor.IsActive && conductor.isTutorial);
        // The player passes the checkpoint and walks back into the conductor's sight.
        Transform checkpoint = Object.FindObjectOfType<TrainCheckpoint>().transform;
        GameFromMenu.Enter(checkpoint);
        Player.instance.transform.position = spawn.transform.position + spawn.transform.forward * 6f;

        // Seen by the tutorial's conductor, the player is sent back to the checkpoint: no alarm.
        Engine.RunUntil(() => Player.instance.transform.position == checkpoint.position, 10f);
        Assert.IsType<PatrolState>(conductor.currentState);
        Engine.Run(5f);
        Assert.IsType<PatrolState>(conductor.currentState);
        Assert.False(AIDirector.instance.AlarmSystem.AlarmActive);

        // A scene event that activates the spawn's group hides the spawn.
        spawn.ActivateNpcSpawn();
        Assert.False(spawn.gameObject.activeSelf);
        Assert.True(conductor.IsActive);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void HackerIsSavedAndRespawnsFromTheCheckpoint()
    {
        Action extras = () =>
        {
            NpcScene.Spawn(NpcType.Agent, new Vector3(-6, 0, 24));
            NpcScene.Spawn(NpcType.Hacker, new Vector3(6, 0, 24), start: StateName.IdleSit);
        };
        NpcScene.Load(extras);
        Assert.True(Object.FindObjectOfType<NpcHacker>().IsActive);
        GameManager.instance.SaveQuickSave();

        NpcScene.Load(extras);
        NpcHacker hacker = Object.FindObjectOfType<NpcHacker>();
        Assert.NotNull(hacker);
        Assert.True(hacker.IsActive);
        Assert.IsType<IdleSitState>(hacker.currentState);
        Assert.Equal(new Vector3(6, 0, 24), hacker.transform.position);
        Assert.NotNull(Object.FindObjectOfType<NpcAgent>());
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void GuardSavedInAStateSinceRenamedStartsHisRoundOnLoad()
    {
        Action extras = () => NpcScene.Spawn(NpcType.Agent, new Vector3(-6, 0, 24));
        NpcScene.Load(extras);
        GameManager.instance.SaveQuickSave();
        // The checkpoint was saved by an older version of the game, whose patrol state had another name.
        string save = Application.persistentDataPath + "/TrainScene_save.json";
        File.WriteAllText(save, File.ReadAllText(save).Replace("\"PatrolState\"", "\"PatrollingState\""));

        NpcScene.Load(extras);
        NpcAgent guard = Object.FindObjectOfType<NpcAgent>();
        Assert.True(guard.IsActive);
        Assert.IsType<PatrolState>(guard.currentState);
        Assert.Empty(Debug.errors);
    }
}

/// <summary>
/// Spawns and props on top of the example's TrainScene, whose director holds a prefab for every NPC kind, built in
/// the scene's own batch as a scene file would hold them: spawns, patrol and working routes, smoking areas, coffee
/// makers and toilets. The level's own guard spawns are switched off so that each test places the NPCs it needs.
/// </summary>
internal static class NpcScene
{
    /// <summary>Loads the level without its guards, with the objects that extras builds, and
    /// waits for the level start (not for the player).</summary>
    public static void Load(Action extras) => GameTest.StartLevel(() =>
    {
        foreach (NpcSpawn levelGuard in Object.FindObjectsOfType<NpcSpawn>(true)) levelGuard.gameObject.SetActive(false);
        extras?.Invoke();
    }, waitForPlayer: false);

    /// <summary>The player takes input one second after the level start.</summary>
    public static void WaitForPlayer() => Engine.RunUntil(() => !Player.instance.isDisabled, 3f);

    /// <summary>The NPC that the director spawned at this spawn point.</summary>
    public static BaseNpcController Npc(NpcSpawn spawn)
        => AIDirector.instance.npcs.Single(n => n.spawnHash == spawn.IdForSave);

    /// <summary>A shot of the player's shrink ray that flies at the target from two metres before it.</summary>
    public static void ShootShrinkRay(Vector3 target)
    {
        GameObject projectile = Object.FindObjectOfType<ShrinkRay>(true).projectilePrefab;
        Vector3 from = target + Vector3.back * 2f;
        Object.Instantiate(projectile, from, Quaternion.LookRotation(target - from));
    }

    // ----- spawns, routes and props -----

    public static NpcSpawn Spawn(NpcType type, Vector3 position, float yaw = 0f, StateName start = StateName.Patrol,
        StateName fallback = StateName.Patrol, PatrolRoute route = null, WorkingRoute work = null, int prefab = 0)
    {
        var spawn = Add<NpcSpawn>("NpcSpawn" + type, null, position);
        spawn.transform.rotation = Quaternion.Euler(0, yaw, 0);
        spawn.npcType = type;
        spawn.forceNpcId = prefab;
        spawn.startingState = start;
        spawn.defaultState = fallback;
        spawn.patrolRoute = route;
        spawn.workingRoute = work;
        return spawn;
    }

    /// <summary>An ordinary guard on the carriage's route, in place of the train's tutorial guards that Load leaves
    /// out: he raises the alarm.</summary>
    public static void OrdinaryGuard() => Spawn(NpcType.Agent, new Vector3(0, 0, 12), route: Object.FindObjectOfType<PatrolRoute>());

    public static PatrolRoute Route(params (Vector3 position, IdleAction action, float wait)[] points)
    {
        var route = Add<PatrolRoute>("PatrolRoute");
        route.loop = true;
        foreach (var (position, action, wait) in points)
        {
            var point = Add<PatrolPoint>("PatrolPoint", route.transform, position);
            point.npcIdleAction = action;
            point.waitTime = wait;
            route.patrolPoints.Add(point);
        }
        return route;
    }

    public static WorkingRoute WorkRoute(params Vector3[] points)
    {
        var route = Add<WorkingRoute>("WorkingRoute");
        foreach (Vector3 position in points)
        {
            var point = Add<WorkingPoint>("WorkingPoint", route.transform, position);
            point.transform.rotation = Quaternion.Euler(0, 90, 0);
            route.workingPoints.Add(point);
        }
        return route;
    }

    public static SmokingArea SmokingArea(Vector3 position, int spots)
    {
        var area = Add<SmokingArea>("SmokingArea", null, position);
        area.npcPositions = Enumerable.Range(0, spots)
            .Select(i => Add<NpcPosition>("SmokingSpot", area.transform, new Vector3(i, 0, 0))).ToArray();
        return area;
    }

    public static CoffeeMaker CoffeeMaker(Vector3 position) => Add<CoffeeMaker>("CoffeeMaker", null, position);

    public static Toilet Toilet(Vector3 position)
    {
        var toilet = Add<Toilet>("Toilet", null, position);
        toilet.audioSource = toilet.gameObject.AddComponent<AudioSource>();
        toilet.toiletAnimator = toilet.gameObject.AddComponent<Animator>();
        toilet.npcPosition = Child("NpcPosition", toilet.transform, new Vector3(0, 0, 0.5f), Quaternion.Euler(0, 180, 0));
        toilet.censorBox = Child("CensorBox", toilet.transform, new Vector3(0, 1, 0.5f)).gameObject;
        toilet.censorBox.SetActive(false);
        toilet.puppetSpawnPoint = Child("PuppetSpawnPoint", toilet.transform, new Vector3(0, 0.5f, 0));
        return toilet;
    }
}
