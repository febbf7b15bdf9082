// The pursuit, combat and takedown jobs, driven through the example's TrainScene with the NPCs of NpcScene: chase,
// combat and search during an alarm, a shrunken guard alerting another, Testo's chase and punch, banana peels,
// airbag mines, takedowns, and the states an NPC is put in by name (holstering, getting up, shrinking).
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each test sets up its NPCs and prefab or setting changes in the callback passed to
/// NpcScene.Load, then advances the game with Engine.Run, Step or RunUntil, whose second argument
/// is a limit on the wait. Every test ends by asserting that Debug.errors is empty, so any error
/// logged along the way fails it.
/// </summary>
public class CombatTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for every test method, so the default settings are saved again
    /// before each test and no test inherits settings changed by another.
    /// </summary>
    public CombatTests() => SettingsSerialization.SaveSettingsData(SettingsSerialization.GetDefaultSettings());

    /// <summary>
    /// Read through AIDirector.instance on every access, so after each NpcScene.Load it refers to
    /// the alarm system of the scene just loaded.
    /// </summary>
    static AlarmSystem Alarm => AIDirector.instance.AlarmSystem;

    /// <summary>
    /// Read on every access from the health system's save data, so a comparison always sees the
    /// value as of the current frame.
    /// </summary>
    static float Health => Player.instance.playerHealthSystem.dataForSave.currentHealth;

    /// <summary>
    /// Only the second point can carry an idle action, which is None unless given. Both points pass
    /// 0.5 as the third value.
    /// </summary>
    static PatrolRoute TwoPoints(Vector3 a, Vector3 b, IdleAction atB = IdleAction.None)
        => NpcScene.Route((a, IdleAction.None, 0.5f), (b, atB, 0.5f));

    [Fact]
    public void AlarmedGuardChasesShootsThenSearchesUntilTheAlarmEnds()
    {
        NpcSpawn spawn = null;
        NpcScene.Load(() =>
        {
            // The round runs along x from 0 to 6 at z 24, far up the carriage from the player.
            spawn = NpcScene.Spawn(NpcType.Agent, new Vector3(0, 0, 24), route: TwoPoints(new Vector3(0, 0, 24), new Vector3(6, 0, 24)));
            // A wall 60 wide and 3 high at z -3, which the player is moved behind at z -10 later
            // in the test.
            Example.LevelScene.Add<BoxCollider>("Partition", null, new Vector3(0, 1.5f, -3)).size = new Vector3(60, 3, 0.5f);
            // Ten seconds keeps the alarm short enough to run out inside the last RunUntil, whose
            // limit is 12.
            Object.FindObjectOfType<AlarmSystem>(true).alarmDuration = 10f;
        });
        // The player must exist before VerifyPlayerPosition records her position.
        NpcScene.WaitForPlayer();
        BaseNpcController guard = NpcScene.Npc(spawn);

        // A camera elsewhere catches the player at the start of the carriage.
        Alarm.VerifyPlayerPosition();
        Alarm.Alert();
        // The chase starts first and the weapon is drawn after it, so these waits must stay in
        // this order.
        Engine.RunUntil(() => guard.currentState is ChaseState, 1f);
        Engine.RunUntil(() => guard.WeaponManager.WeaponEquipped, 2f);
        Engine.RunUntil(() => guard.IsInCombat, 10f);
        // He closes in while fighting, to within 15 of the last known position.
        Assert.True(guard.DistanceToLatestPlayerPosition < 15f);
        // Some damage has landed when health drops below 100.
        Engine.RunUntil(() => Health < 100f, 6f);

        // The player hides behind the partition: the guard loses her, chases to where she was and searches.
        Player.instance.transform.position = new Vector3(0, 0, -10);
        // The time of hiding, so the next wait can be measured from it.
        float hidden = Time.time;
        Engine.RunUntil(() => !Alarm.PlayerLocationKnown, 8f);
        // The player is lost about five seconds after hiding: between 5 and 5.2.
        Assert.InRange(Time.time - hidden, 5f, 5.2f);
        Assert.True(Alarm.latestPlayerPositionEffect.gameObject.activeSelf, "the marker of where she was last seen");
        Engine.RunUntil(() => guard.currentState is SearchState, 10f);
        // He searches within 2.5 of the spot where she was last seen.
        Assert.True(guard.DistanceToLatestPlayerPosition < 2.5f);

        // The alarm runs out: back to his round, weapon holstered.
        Engine.RunUntil(() => !Alarm.AlarmActive, 12f);
        // Patrol resumes within a second of the alarm ending, and the weapon is holstered after
        // that.
        Engine.RunUntil(() => guard.currentState is PatrolState, 1f);
        Engine.RunUntil(() => !guard.WeaponManager.WeaponEquipped, 3f);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ShrunkenGuardRunsToAlertTheNearestGuard()
    {
        NpcSpawn first = null, second = null;
        NpcScene.Load(() =>
        {
            first = NpcScene.Spawn(NpcType.Agent, new Vector3(0, 0, 20));
            second = NpcScene.Spawn(NpcType.Agent, new Vector3(10, 0, 24));
        });
        // The first guard is the one hit by the shrink ray. The second, about 10.8 away at (10, 0,
        // 24), should be the one he runs to.
        BaseNpcController shrunk = NpcScene.Npc(first), alerted = NpcScene.Npc(second);
        // Aimed one unit above the guard's feet so the ray hits his body.
        NpcScene.ShootShrinkRay(shrunk.transform.position + Vector3.up);
        // The shrunken figure is a separate controller, reached through the group of the guard
        // that was hit.
        BaseNpcController small = shrunk.group.shrunkenNpc;

        // Down at first, the small one gets up, sees who is near and runs there.
        Engine.RunUntil(() => small.currentState is RagdollState, 2f);
        Engine.RunUntil(() => small.currentState is ShrinkPanicState panic
            && panic.currentSubState == ShrinkPanicState.ShrinkPanicSubState.RunToClosestAgent, 5f);
        // The shrunken guard must pick the other guard as the closest agent.
        Assert.Same(alerted, small.closestAgent);
        Engine.RunUntil(() => small.currentState is AlertGuardState, 10f);
        Assert.True(Vector3.Distance(small.transform.position, alerted.transform.position) < 3f);
        // One frame after the shrunken guard reaches him, the alerted guard has already switched
        // state.
        Engine.Step();
        Assert.IsType<InitiateAlarmState>(alerted.currentState);
        Engine.RunUntil(() => Alarm.AlarmActive, 10f);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void BananaPeelKnocksTheGuardOutUntilHeGetsUpConfused()
    {
        NpcSpawn spawn = null;
        BananaTrap peel = null;
        NpcScene.Load(() =>
        {
            // The round runs straight along z from 20 to 30, so he has to walk over the peel at z
            // 25.
            spawn = NpcScene.Spawn(NpcType.Agent, new Vector3(0, 0, 20), route: TwoPoints(new Vector3(0, 0, 20), new Vector3(0, 0, 30)));
            // A peel that a thrown banana left on his route.
            GameObject peelPrefab = Object.FindObjectOfType<Banana>(true).projectilePrefab.GetComponent<BananaThrowable>().bananaPeel;
            peel = Object.Instantiate(peelPrefab, new Vector3(0, 0, 25), Quaternion.identity).GetComponent<BananaTrap>();
            // The ragdoll time is set to 3, which the 4.9 to 5.3 range below is based on.
            peel.ragdollDuration = 3f;
        });
        BaseNpcController guard = NpcScene.Npc(spawn);

        Engine.RunUntil(() => guard.IsKnockedOut, 6f);
        // He goes down at most one unit before the peel's position.
        Assert.InRange(guard.transform.position.z, 24f, 25f);
        // A used peel disables its trigger and is squashed flat, so it can only trip one person.
        Assert.False(peel.trigger.enabled);
        Assert.Equal(0.025f, peel.transform.localScale.y);
        Engine.RunUntil(() => guard.currentState is RagdollState, 2f);
        // While in ragdoll he does not count as available.
        Assert.False(guard.IsAvailable);
        Engine.Step();
        // One step later PuppetMaster is Active with a pin weight of 0, so physics alone moves the
        // body.
        Assert.Equal(RootMotion.Dynamics.PuppetMaster.Mode.Active, guard.PuppetMaster.mode);
        Assert.Equal(0f, guard.PuppetMaster.pinWeight);
        // The start time for the timing check below.
        float down = Time.time;

        // Three seconds down, two getting up, then a moment of confusion and on with the round.
        Engine.RunUntil(() => guard.currentState is ConfusedState, 8f);
        // Three seconds down plus two getting up comes to five, allowed between 4.9 and 5.3.
        Assert.InRange(Time.time - down, 4.9f, 5.3f);
        // After getting up, PuppetMaster is Kinematic again and the character controller detects
        // collisions again.
        Assert.Equal(RootMotion.Dynamics.PuppetMaster.Mode.Kinematic, guard.PuppetMaster.mode);
        Assert.True(guard.CharacterController.detectCollisions);
        Engine.RunUntil(() => guard.currentState is PatrolState, 2f);
        // He goes on along the route past the peel, toward its end at z 30.
        Engine.RunUntil(() => guard.transform.position.z > 29f, 5f);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void AirbagMineThrowsTheGuardsAroundIt()
    {
        NpcSpawn walker = null, near = null, far = null;
        NpcScene.Load(() =>
        {
            // The walker goes along x -1 from z 20 to 26, so he passes the mine at (-1, 0, 22).
            walker = NpcScene.Spawn(NpcType.Agent, new Vector3(-1, 0, 20), route: TwoPoints(new Vector3(-1, 0, 20), new Vector3(-1, 0, 26)));
            // About 2.06 from the mine, while the far guard at (6, 0, 22) is 7 away. Only the near
            // one is expected to be thrown.
            near = NpcScene.Spawn(NpcType.Agent, new Vector3(1, 0, 22.5f));
            far = NpcScene.Spawn(NpcType.Agent, new Vector3(6, 0, 22));
        });
        GameObject minePrefab = Object.FindObjectOfType<AirbagMine>(true).projectilePrefab;
        Mine mine = Object.Instantiate(minePrefab, new Vector3(-1, 0, 22), Quaternion.identity).GetComponent<Mine>();
        // The mine is armed after the scene is loaded, so the walker is already on his way when it
        // arms.
        mine.Arm();
        BaseNpcController guard = NpcScene.Npc(walker), neighbour = NpcScene.Npc(near), other = NpcScene.Npc(far);

        Engine.RunUntil(() => guard.IsRagdoll, 5f);
        Assert.True(neighbour.IsRagdoll);
        Assert.IsType<PatrolState>(other.currentState);
        // Once set off, the mine is non-kinematic, has no parent and shows its disabled material.
        Assert.False(mine.rb.isKinematic);
        Assert.Null(mine.transform.parent);
        Assert.Same(mine.disabledMaterial, mine.redOrbMesh.sharedMaterial);

        // Ten seconds later both are up again.
        Engine.RunUntil(() => guard.currentState is PatrolState && neighbour.currentState is PatrolState, 15f);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void TakenDownGuardGoesLimp()
    {
        NpcSpawn spawn = null;
        NpcScene.Load(() => spawn = NpcScene.Spawn(NpcType.Agent, new Vector3(0, 0, 20)));
        BaseNpcController guard = NpcScene.Npc(spawn);
        // A guard standing untouched can be taken down at the start.
        Assert.True(guard.IsTakedownable);

        // The player steps up behind him, short of his proximity, and presses the takedown key.
        Player.instance.transform.position = guard.transform.position - guard.transform.forward * 1.75f;
        // With the same rotation as the guard, the player faces his back.
        Player.instance.transform.rotation = guard.transform.rotation;
        Engine.Run(1.2f);
        float start = Time.time;
        // The takedown is started with the F key, and the timing below is measured from this
        // press.
        Input.PressKey(KeyCode.F);
        Engine.Step();
        // One step after the press he can no longer be taken down, so a second press cannot start
        // another takedown.
        Assert.False(guard.IsTakedownable);
        Engine.RunUntil(() => guard.currentState is RagdollState, 2f);
        // He goes limp about one second after the press: between 0.9 and 1.1.
        Assert.InRange(Time.time - start, 0.9f, 1.1f);

        // Ten seconds out, two getting up, then a moment of confusion and back to what he was doing.
        Engine.RunUntil(() => guard.currentState is ConfusedState, 15f);
        // One second for the takedown, ten out and two getting up make thirteen, allowed between
        // 12.9 and 13.4 from the key press.
        Assert.InRange(Time.time - start, 12.9f, 13.4f);
        Engine.RunUntil(() => guard.currentState is PatrolState, 2f);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void TakedownCutShortLeavesNoRealizationPending()
    {
        NpcSpawn spawn = null;
        NpcScene.Load(() =>
        {
            // These guards' realization clip waits for the end of the clip before it: its trigger stays set until then.
            Object.FindObjectOfType<AIDirector>(true).npcAgentPrefabs[0].GetComponent<Animator>().runtimeAnimatorController
                .MapTrigger("shrinkRealization", null);
            spawn = NpcScene.Spawn(NpcType.Agent, new Vector3(0, 0, 20));
        });
        BaseNpcController guard = NpcScene.Npc(spawn);
        // Called directly instead of by key, so no player positioning is needed.
        guard.TakeDown();
        // A fifth of a second is spent inside the takedown before the mine goes off.
        Engine.Run(0.2f);

        // A mine goes off at his feet before the clip starts.
        Mine mine = Object.Instantiate(Object.FindObjectOfType<AirbagMine>(true).projectilePrefab, guard.transform.position, Quaternion.identity)
            .GetComponent<Mine>();
        mine.Arm();
        Engine.RunUntil(() => guard.currentState is RagdollState, 1f);
        // The trigger must be cleared once the ragdoll takes over. Otherwise it would still be set
        // when he gets up.
        Assert.False(guard.Animator.GetBool("shrinkRealization"));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void TestoChasesAndPunchesThePlayerOnce()
    {
        NpcSpawn spawn = null;
        NpcScene.Load(() =>
        {
            // Yaw 180 turns him to face the player, who is six units away toward the origin.
            spawn = NpcScene.Spawn(NpcType.Testo, new Vector3(0, 0, 6), yaw: 180);
            // Raising the maximum health means one punch cannot end the game, so the exact health
            // after it can be checked.
            Object.FindObjectOfType<PlayerHealth>(true).maxHealth = 400f;
        });
        BaseNpcController testo = NpcScene.Npc(spawn);
        // (Off the origin, which an NPC that has not moved yet takes for its current target.)
        Player.instance.transform.position = new Vector3(0.5f, 0, 0);

        Engine.RunUntil(() => testo.currentState is TestoChaseState, 5f);
        // His chase makes the player's location known without raising the alarm.
        Assert.True(Alarm.PlayerLocationKnown);
        Assert.False(Alarm.AlarmActive);
        Engine.RunUntil(() => testo.currentState is TestoAttackState, 5f);
        // The attack starts within 1.6 of the player and counts as combat.
        Assert.True(testo.DistanceToPlayer < 1.6f);
        Assert.True(testo.IsInCombat);
        // After one attack he returns to the chase. Health of exactly 250 then means exactly one
        // punch landed.
        Engine.RunUntil(() => testo.currentState is TestoChaseState, 3f);
        Assert.Equal(250f, Health);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void TestoThrownByAMineAndHitByTheShrinkRayChasesWithHisCollisionsOn()
    {
        NpcSpawn spawn = null;
        NpcScene.Load(() => spawn = NpcScene.Spawn(NpcType.Testo, new Vector3(0, 0, 20)));
        BaseNpcController testo = NpcScene.Npc(spawn);
        Object.Instantiate(Object.FindObjectOfType<AirbagMine>(true).projectilePrefab, testo.transform.position, Quaternion.identity)
            .GetComponent<Mine>().Arm();
        Engine.RunUntil(() => testo.currentState is RagdollState, 2f);
        // Half a second more, so he is well into the ragdoll when the ray hits.
        Engine.Run(0.5f);

        // Still down, he is hit by the shrink ray and gets straight up to chase the player.
        NpcScene.ShootShrinkRay(testo.transform.position + Vector3.up);
        Engine.RunUntil(() => testo.currentState is TestoChaseState, 1f);
        // After the shrink ray hit he is chasing again, with collisions turned back on.
        Assert.True(testo.CharacterController.detectCollisions);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void TestoChasingAtTheCheckpointChasesOnAfterLoad()
    {
        // The same spawn is used for both loads, so the scene loaded the second time has the same
        // Testo that was saved.
        Action extras = () => NpcScene.Spawn(NpcType.Testo, new Vector3(0, 0, 10), yaw: 180,
            route: TwoPoints(new Vector3(0, 0, 10), new Vector3(2, 0, 10)));
        NpcScene.Load(extras);
        Engine.RunUntil(() => Object.FindObjectOfType<NpcTesto>().currentState is TestoChaseState, 6f);
        // The quick save is taken while he is in TestoChaseState.
        GameManager.instance.SaveQuickSave();

        NpcScene.Load(extras);
        // This is checked straight after loading with no step, so the chase must already be
        // restored when loading finishes.
        Assert.IsType<TestoChaseState>(Object.FindObjectOfType<NpcTesto>().currentState);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void TestoSearchingAtTheLastPointOfHisRouteStartsItOver()
    {
        NpcSpawn spawn = null;
        NpcScene.Load(() => spawn = NpcScene.Spawn(NpcType.Testo, new Vector3(10, 0, 24),
            route: TwoPoints(new Vector3(10, 0, 24), new Vector3(14, 0, 24), IdleAction.TestoSearch)));
        BaseNpcController testo = NpcScene.Npc(spawn);

        Engine.RunUntil(() => testo.currentState is TestoSearchState, 6f);
        // He searches within 0.5 of the last point.
        Assert.True(Vector3.Distance(new Vector3(14, 0, 24), testo.transform.position) < 0.5f);
        Engine.RunUntil(() => testo.currentState is PatrolState, 3f);
        // Then he walks back to the first point, which starts the route over.
        Engine.RunUntil(() => Vector3.Distance(new Vector3(10, 0, 24), testo.transform.position) < 0.5f, 5f);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void OfficeManagerWhoStartsByHolsteringWalksHerRoute()
    {
        NpcSpawn spawn = null;
        NpcScene.Load(() => spawn = NpcScene.Spawn(NpcType.OfficeManager, new Vector3(-10, 0, 26), start: StateName.HolsterWeapon,
            route: TwoPoints(new Vector3(-10, 0, 26), new Vector3(-16, 0, 26))));
        BaseNpcController manager = NpcScene.Npc(spawn);

        // Nothing in her hand to holster: she goes on her round at once.
        Assert.IsType<PatrolState>(manager.currentState);
        Engine.RunUntil(() => Vector3.Distance(new Vector3(-16, 0, 26), manager.transform.position) < 0.5f, 6f);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ArmedGuardToldToUnholsterChasesOn()
    {
        NpcSpawn spawn = null;
        NpcScene.Load(() => spawn = NpcScene.Spawn(NpcType.Agent, new Vector3(0, 0, 24), route: TwoPoints(new Vector3(0, 0, 24), new Vector3(6, 0, 24))));
        NpcScene.WaitForPlayer();
        BaseNpcController guard = NpcScene.Npc(spawn);
        // Seen where she starts, at the origin: after StopMovement an NPC takes that target for the one he has.
        Alarm.VerifyPlayerPosition();
        Alarm.Alert();
        // His weapon is already drawn before he is told to unholster it.
        Engine.RunUntil(() => guard.WeaponManager.WeaponEquipped, 3f);

        guard.ChangeToStateName(StateName.UnholsterWeapon);
        // With the weapon already in hand, the unholster state hands straight over to ChaseState
        // in the same call.
        Assert.IsType<ChaseState>(guard.currentState);
        Engine.RunUntil(() => guard.IsInCombat, 10f);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void GuardToldToGetUpFromRagdollGetsUpConfusedAndPatrolsOn()
    {
        NpcSpawn spawn = null;
        NpcScene.Load(() => spawn = NpcScene.Spawn(NpcType.Agent, new Vector3(0, 0, 24),
            route: TwoPoints(new Vector3(0, 0, 24), new Vector3(6, 0, 24))));
        BaseNpcController guard = NpcScene.Npc(spawn);
        // The start time, taken before the state change.
        float start = Time.time;

        guard.ChangeToStateName(StateName.GetUpFromRagdoll);
        Engine.RunUntil(() => guard.currentState is ConfusedState, 3f);
        // About two seconds to get up, allowed between 1.9 and 2.2.
        Assert.InRange(Time.time - start, 1.9f, 2.2f);
        // A pin weight of 1, to one decimal place, means the body follows the animation again.
        Assert.Equal(1f, guard.PuppetMaster.pinWeight, 1);
        Engine.RunUntil(() => guard.currentState is PatrolState, 2f);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ShrinkAndUnshrinkStatesPlayEachClipToItsEnd()
    {
        NpcSpawn spawn = null;
        NpcScene.Load(() => spawn = NpcScene.Spawn(NpcType.Agent, new Vector3(0, 0, 24)));
        BaseNpcController guard = NpcScene.Npc(spawn);

        // Shrink, get up, realize: three one-second clips before the panic.
        float start = Time.time;
        guard.ChangeToStateName(StateName.Shrink);
        Engine.RunUntil(() => guard.currentState is ShrinkPanicState, 5f);
        // Three one-second clips come to about three, allowed between 2.7 and 3.1.
        Assert.InRange(Time.time - start, 2.7f, 3.1f);
        // The Shrink state puts the alarm's last known player position at the guard's own
        // position.
        Assert.Equal(guard.transform.position, Alarm.latestPlayerPosition);

        // Shrink and realize, before the run to the alarm box.
        start = Time.time;
        // The state name is used as declared.
        guard.ChangeToStateName(StateName.Unshink);
        Engine.RunUntil(() => guard.currentState is InitiateAlarmState, 5f);
        // Two one-second clips come to about two, allowed between 1.8 and 2.1.
        Assert.InRange(Time.time - start, 1.8f, 2.1f);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void NpcWhoseWeaponManagerLacksItsAnchorsSpawnsUnarmed()
    {
        NpcSpawn spawn = null;
        NpcScene.Load(() =>
        {
            AIDirector director = Object.FindObjectOfType<AIDirector>(true);
            // A scientist prefab built with anchors set to false is appended to the director's
            // list.
            director.npcScientistPrefabs = director.npcScientistPrefabs
                .Append(Example.LevelScene.NpcPrefab<NpcScientist>(NpcType.Scientist, Example.LevelScene.SpotStatusIndicatorPrefab(), Example.LevelScene.RiflePrefab(), null, anchors: false)).ToArray();
            // prefab: 1 picks the entry at index 1 of the scientist prefabs.
            spawn = NpcScene.Spawn(NpcType.Scientist, new Vector3(0, 0, 24), start: StateName.IdleSit, prefab: 1);
        });
        BaseNpcController scientist = NpcScene.Npc(spawn);
        // Spawning still succeeds without the anchors: the scientist has no weapon, is active and
        // is in the state he was given.
        Assert.False(scientist.WeaponManager.HasWeapon);
        Assert.True(scientist.IsActive);
        Assert.IsType<IdleSitState>(scientist.currentState);
        // A second of play lets any error from the missing anchors be logged before the check.
        Engine.Run(1f);
        Assert.Empty(Debug.errors);
    }
}
