// The detection and alarm job, driven through the example's TrainScene with the NPCs and devices of NpcScene: a
// guard's sight and spot meter, the run to the alarm box, security cameras, laser traps and grids, suspicion,
// proximity, and what smoking or coffee-drinking guards and scientists do when they see the player.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each test loads the scene through NpcScene.Load with its own setup, then moves the player with
/// PlacePlayer and lets time pass. The test fails if anything was written to Debug.errors.
/// </summary>
public class DetectionTests : GameTest
{
    /// <summary>
    /// xUnit creates a new instance for each test, so default settings are saved again before every
    /// test.
    /// </summary>
    public DetectionTests() => SettingsSerialization.SaveSettingsData(SettingsSerialization.GetDefaultSettings());

    /// <summary>
    /// Evaluated on every access, so it follows the director of the scene currently loaded.
    /// </summary>
    static AlarmSystem Alarm => AIDirector.instance.AlarmSystem;

    /// <summary>
    /// Sets the position directly, so the player jumps there without walking the path in between.
    /// </summary>
    static void PlacePlayer(Vector3 position) => Player.instance.transform.position = position;

    [Fact]
    public void GuardWhoSpotsThePlayerRaisesTheAlarmAtTheBox()
    {
        NpcSpawn spawn = null;
        // The guard stands at (2, 0, -8), behind the player's start, which the block below relies
        // on.
        NpcScene.Load(() => spawn = NpcScene.Spawn(NpcType.Agent, new Vector3(2, 0, -8)));
        BaseNpcController guard = NpcScene.Npc(spawn);
        AlarmBox box = Object.FindObjectOfType<AlarmBox>();

        // The spot meter fills while the guard behind the player sees her: the question mark above him grows,
        // and on the HUD an arrow to him grows.
        Engine.Run(1f);
        Assert.True(guard.Sight.PlayerInSight);
        // After one second the meter is only partly full, between 20 and 50 percent, so spotting
        // takes a few seconds.
        Assert.InRange(guard.Spotting.verifyPercentage, 0.2f, 0.5f);
        Assert.True(guard.spotStatusIndicator.questionMark.gameObject.activeSelf);
        Assert.True(guard.spotStatusIndicator.questionMark.localScale.x > 0f);
        // Single requires exactly one image whose name ends in OffScreenIcon.
        Image arrow = EnemyStatusIndicatorCanvas.instance.GetComponentsInChildren<Image>().Single(i => i.name.EndsWith("OffScreenIcon"));
        Assert.True(arrow.gameObject.activeInHierarchy);
        // The arrow's width is above 20 once the meter has started filling.
        Assert.True(arrow.rectTransform.sizeDelta.x > 20f);
        // While the meter is still filling, the alarm system does not know where the player is.
        Assert.False(Alarm.PlayerLocationKnown);

        Engine.RunUntil(() => guard.currentState is InitiateAlarmState, 5f);
        Assert.True(guard.spotStatusIndicator.exclamationMark.gameObject.activeSelf);
        Assert.True(MissionReportTracker.instance.detected);
        Assert.True(Alarm.audioSource.isPlaying, "the detection jingle");
        Assert.True(Alarm.PlayerLocationKnown);
        // The recorded position is the player's exact position at the moment of spotting.
        Assert.Equal(Player.instance.transform.position, Alarm.latestPlayerPosition);
        // Spotting alone does not start the alarm; the alarm starts when the box is pulled.
        Assert.False(Alarm.AlarmActive);

        // He runs to the alarm box and pulls it.
        Engine.RunUntil(() => Alarm.AlarmActive, 10f);
        // He pulls the box from within 0.3 of its npcPosition point.
        Assert.True(Vector3.Distance(box.npcPosition.position, guard.transform.position) < 0.3f);
        // Exactly one alarm is counted in the mission report.
        Assert.Equal(1, MissionReportTracker.instance.alarms);
        Assert.IsType<ChaseState>(guard.currentState);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void SpotIndicatorHiddenForAMomentShowsTheExclamationMarkAgain()
    {
        NpcSpawn spawn = null;
        NpcScene.Load(() => spawn = NpcScene.Spawn(NpcType.Agent, new Vector3(2, 0, -8)));
        SpotStatusIndicator indicator = NpcScene.Npc(spawn).spotStatusIndicator;
        indicator.hideIndicator = true;
        // The indicator stays hidden for one frame, then is shown again.
        Engine.Step();
        indicator.hideIndicator = false;

        Engine.RunUntil(() => indicator.exclamationMark.gameObject.activeSelf, 5f);
        // The exclamation mark returns at full scale, not at whatever scale it had when hidden.
        Assert.Equal(Vector3.one, indicator.exclamationMark.localScale);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void OffScreenArrowKeepsItsPlaceOnAScaledCanvas()
    {
        NpcScene.Load(() => NpcScene.Spawn(NpcType.Agent, new Vector3(2, 0, -8)));
        Image arrow = null;
        // The assignment inside the condition keeps the image once it exists. SingleOrDefault
        // gives null until then and throws if more than one image exists.
        Engine.RunUntil(() => (arrow = EnemyStatusIndicatorCanvas.instance.GetComponentsInChildren<Image>().SingleOrDefault()) != null, 2f);
        // One more frame so the arrow has been placed before its position is recorded.
        Engine.Step();
        Vector3 place = arrow.rectTransform.localPosition;

        // On a screen twice the size the canvas's scaler was set for, it doubles the canvas's scale factor.
        EnemyStatusIndicatorCanvas.instance.GetComponent<Canvas>().scaleFactor = 2f;
        Engine.Step();
        // Local position is in canvas units, so doubling the scale factor halves it. For example,
        // an arrow at local x 300 should move to 150, which keeps it on the same screen point.
        Assert.Equal(place / 2f, arrow.rectTransform.localPosition, new Vector3Comparer(0.01f));
        Assert.Empty(Debug.errors);
    }

    /// <summary>A camera above the carriage looking back at the player's start, its cone from x -5 to 5 and z -3 to
    /// 7, and a crate in its view.</summary>
    static SecurityCamera Camera()
    {
        // Three units up at z 8. Turned 180 degrees, it looks toward negative z, back to the
        // start.
        var camera = Example.LevelScene.Add<SecurityCamera>("SecurityCamera", null, new Vector3(0, 3, 8));
        camera.transform.rotation = Quaternion.Euler(0, 180, 0);
        camera.cameraObj = Example.LevelScene.Child("CameraObj", camera.transform, Vector3.zero);
        // Mask 1 is the Default layer alone, which the crate is on, so the crate blocks the view.
        camera.visionBlockingLayers = 1;
        camera.spotStatusIndicator = Example.LevelScene.SpotStatusIndicator(camera.transform, Vector3.up * 0.5f);
        // The view cone is a trigger on the Ignore Raycast layer, so it blocks no sight line.
        camera.gameObject.layer = 2;
        var cone = camera.gameObject.AddComponent<BoxCollider>();
        cone.isTrigger = true;
        // In the camera's turned frame, this local centre lies at world (0, 1, 2). With size 10
        // the box covers x -5 to 5 and z -3 to 7.
        cone.center = new Vector3(0, -2, 6);
        cone.size = new Vector3(10, 4, 10);
        // At z 4, between the camera at z 8 and the player's start at the origin, and three wide,
        // so it covers x -1.5 to 1.5.
        Example.LevelScene.Add<BoxCollider>("Crate", null, new Vector3(0, 1.25f, 4)).size = new Vector3(3, 2.5f, 0.3f);
        return camera;
    }

    [Fact]
    public void SecurityCameraRaisesTheAlarmOnlyWhenItsViewIsClear()
    {
        SecurityCamera camera = null;
        NpcScene.Load(() => camera = Camera());

        // In the camera's cone but behind a crate: nothing happens.
        Engine.Run(3f);
        Assert.False(Alarm.AlarmActive);
        Assert.False(camera.spotStatusIndicator.exclamationMark.gameObject.activeSelf);

        // In plain view, she is made out in a second.
        PlacePlayer(new Vector3(4, 0, 0));
        float seen = Time.time;
        Engine.RunUntil(() => Alarm.AlarmActive, 2f);
        // About one second from coming into view to the alarm: between 0.95 and 1.1.
        Assert.InRange(Time.time - seen, 0.95f, 1.1f);
        Assert.True(Alarm.PlayerLocationKnown);
        // The alarm records the player's position at x 4 and counts exactly one alarm.
        Assert.Equal(new Vector3(4, 0, 0), Alarm.latestPlayerPosition);
        Assert.Equal(1, MissionReportTracker.instance.alarms);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void SecurityCameraTakesNoGuardInItsConeForThePlayer()
    {
        NpcScene.Load(() =>
        {
            Camera();
            // He walks from z 9, outside the cone, to z 3, inside it.
            NpcScene.Spawn(NpcType.Agent, new Vector3(-2, 0, 9), yaw: 180,
                route: NpcScene.Route((new Vector3(-2, 0, 9), IdleAction.None, 0f), (new Vector3(-2, 0, 3), IdleAction.None, 5f)));
        });
        // Beside the cone, in the camera's line of sight, the player watches the guard walk into it.
        PlacePlayer(new Vector3(10, 0, -1));
        Engine.Run(6f);
        // Six seconds with a guard in the cone still raise no alarm.
        Assert.False(Alarm.AlarmActive);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void LaserTrapLetsGuardsPassButAlarmsOnThePlayer()
    {
        LaserAlarmTrap trap = null;
        NpcSpawn spawn = null;
        NpcScene.Load(() =>
        {
            spawn = NpcScene.Spawn(NpcType.Agent, new Vector3(0, 0, 20),
                route: NpcScene.Route((new Vector3(0, 0, 20), IdleAction.None, 0f), (new Vector3(0, 0, 30), IdleAction.None, 0f)));
            trap = Example.LevelScene.Add<LaserAlarmTrap>("LaserAlarmTrap", null, new Vector3(0, 0, 24));
            // The beam's raycast hits the Default layer and the player's layer.
            trap.raycastLayers = (1 << 0) | (1 << Example.LevelScene.PlayerLayer);
            // A 2 by 2 by 2 trigger at z 24, across the guard's route, is the gate his passage
            // uses.
            var gate = trap.gameObject.AddComponent<BoxCollider>();
            gate.isTrigger = true;
            gate.center = new Vector3(0, 1, 0);
            gate.size = new Vector3(2, 2, 2);
            // Local (-10, 1, 1) is world (-10, 1, 25). Turned 90 degrees, the emitter faces
            // positive x, toward the receiver at (10, 1, 25).
            Transform emitter = Example.LevelScene.Child("Emitter", trap.transform, new Vector3(-10, 1, 1), Quaternion.Euler(0, 90, 0));
            Transform receiver = Example.LevelScene.Child("Receiver", trap.transform, new Vector3(10, 1, 1));
            // A small collider on the receiver gives the beam's raycast something to end on.
            receiver.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
            // The lasers and the reactivate delay are set through SetField rather than by direct
            // assignment.
            SetField(trap, "laserAlarmTrapLasers", new[]
            {
                new LaserAlarmTrapLaser { emitter = emitter, receiver = receiver, lineRenderer = emitter.gameObject.AddComponent<LineRenderer>() }
            });
            SetField(trap, "reactivateDelay", 1f);
        });
        BaseNpcController guard = NpcScene.Npc(spawn);
        LineRenderer beam = trap.GetComponentInChildren<LineRenderer>();
        Engine.Step();
        Assert.True(beam.enabled);
        // With nothing in the way, the beam ends at the receiver, within 0.15.
        Assert.Equal(new Vector3(10, 1, 25), beam.GetPosition(1), new Vector3Comparer(0.15f));

        // The guard's passage switches the beam off; the player slips in behind him.
        Engine.RunUntil(() => !beam.enabled, 5f);
        // The player stands at x -8 on the beam's line while the beam is off.
        PlacePlayer(new Vector3(-8, 0, 25));
        Engine.RunUntil(() => guard.transform.position.z > 25.5f, 5f);
        // While the guard is still passing, no alarm goes off.
        Assert.False(Alarm.AlarmActive);
        Assert.False(beam.enabled);

        // A second after he has left the gate the beam is back, across the player.
        Engine.RunUntil(() => beam.enabled, 3f);
        // The alarm is checked one frame after the beam comes back on.
        Engine.Step();
        Assert.True(Alarm.AlarmActive);
        Assert.Equal(new Vector3(-8, 0, 25), Alarm.latestPlayerPosition);
        // The beam now stops at the player at x -8, rounded to a whole number, instead of reaching
        // the receiver.
        Assert.Equal(-8f, beam.GetPosition(1).x, 0);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void LaserGridKillsThePlayerOnlyWhileItIsOn()
    {
        LaserGrid grid = null;
        NpcScene.Load(() =>
        {
            grid = Example.LevelScene.Add<LaserGrid>("LaserGrid", null, new Vector3(0, 0, 3));
            grid.pointLight = Example.LevelScene.Child("PointLight", grid.transform, Vector3.up * 2).gameObject;
            // Two beam starts at heights 0.5 and 1.2, three units to the grid's left, turned to
            // point along positive x.
            foreach (float y in new[] { 0.5f, 1.2f })
                Example.LevelScene.Add<LaserPosition>("LaserPosition", grid.transform, new Vector3(-3, y, 0)).transform.rotation = Quaternion.Euler(0, 90, 0);
            var laser = Example.LevelScene.Add<LaserGridLaser>("Laser");
            Example.LevelScene.Add<LineRenderer>("Line", laser.transform, Vector3.zero);
            // The laser and its hit effect are turned into prefabs, which the grid instantiates.
            laser.hitParticleEffectPrefab = Engine.MakePrefab(Example.LevelScene.Add<Transform>("LaserHit"));
            laser.collisionlayers = (1 << 0) | (1 << Example.LevelScene.PlayerLayer);
            // Six units long, so from x -3 a beam would reach x 3 with nothing in its way.
            laser.laserLength = 6f;
            grid.laserPrefab = Engine.MakePrefab(laser);
        });
        NpcScene.WaitForPlayer();
        // The player is placed in the middle of the grid, at (0, 0, 3).
        PlacePlayer(new Vector3(0, 0, 3));
        Engine.Run(1f);
        // Before the grid is switched on, its light is off and there is no game-over menu.
        Assert.False(grid.pointLight.activeSelf);
        Assert.False(GameOverMenu.Instance);

        // The level's script switches the grid on: the beams cut through the player.
        grid.LasersActive = true;
        // Checked with no step, so setting LasersActive turns the light on immediately.
        Assert.True(grid.pointLight.activeSelf);
        Engine.RunUntil(() => GameOverMenu.Instance, 2f);
        // Every beam ends at x below 0, where the player at x 0 cuts it off.
        Assert.True(grid.GetComponentsInChildren<LaserGridLaser>().All(l => l.GetComponentInChildren<LineRenderer>().GetPosition(1).x < 0f));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void MetalDetectorMakesTheNearestGuardLookAndReturnToHisRound()
    {
        NpcSpawn near = null, far = null;
        MetalDetector detector = null;
        NpcScene.Load(() =>
        {
            near = NpcScene.Spawn(NpcType.Agent, new Vector3(0, 0, 24),
                route: NpcScene.Route((new Vector3(0, 0, 24), IdleAction.None, 0.5f), (new Vector3(6, 0, 24), IdleAction.None, 0.5f)));
            far = NpcScene.Spawn(NpcType.Agent, new Vector3(-20, 0, 30));
            detector = Example.LevelScene.Add<MetalDetector>("MetalDetector", null, new Vector3(0, 0, 2));
            var frame = detector.gameObject.AddComponent<BoxCollider>();
            frame.isTrigger = true;
            frame.center = Vector3.up;
            frame.size = new Vector3(1, 2, 0.5f);
        });
        BaseNpcController guard = NpcScene.Npc(near), other = NpcScene.Npc(far);
        // The player walks through the detector's frame, and away.
        PlacePlayer(new Vector3(0, 0, 2));
        Engine.Run(0.1f);
        PlacePlayer(new Vector3(25, 0, 2));

        // Only the nearer guard becomes suspicious; the one at (-20, 0, 30) keeps patrolling.
        Engine.RunUntil(() => guard.currentState is SuspiciousState, 1f);
        Assert.IsType<PatrolState>(other.currentState);
        // The cast expects him to stay in SuspiciousState until his Wait sub-state.
        Engine.RunUntil(() => ((SuspiciousState)guard.currentState).currentSubState == SuspiciousState.SuspiciousSubState.Wait, 20f);
        // He waits within 1.1 of the detector.
        Assert.True(Vector3.Distance(detector.transform.position, guard.transform.position) <= 1.1f);

        Engine.RunUntil(() => guard.currentState is PatrolState, 3f);
        Engine.Run(15f);
        // Fifteen seconds later he is back on his round at z 24, past z 20, and no alarm was
        // raised.
        Assert.True(guard.transform.position.z > 20f, "back on his round");
        Assert.False(Alarm.AlarmActive);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void GuardFeelsThePlayerCloseBehindHim()
    {
        NpcSpawn spawn = null;
        NpcScene.Load(() => spawn = NpcScene.Spawn(NpcType.Agent, new Vector3(0, 0, 10)));
        BaseNpcController guard = NpcScene.Npc(spawn);

        // A metre and a half behind him, within his proximity trigger's reach (1.2 m, set on the prefab).
        PlacePlayer(new Vector3(0, 0, 8.5f));
        Engine.Run(0.5f);
        // He does not see her, yet he starts the alarm, so it was his proximity that gave her
        // away.
        Assert.False(guard.Sight.PlayerInSight);
        Assert.IsType<InitiateAlarmState>(guard.currentState);
        Assert.True(Alarm.PlayerLocationKnown);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void GuardSeesThePlayerWhoseHeadShowsAboveCover()
    {
        NpcSpawn spawn = null;
        NpcScene.Load(() =>
        {
            // Facing 180 degrees, he looks toward the player at the origin, with the wall at z 4
            // between them.
            spawn = NpcScene.Spawn(NpcType.Agent, new Vector3(0, 0, 8), yaw: 180);
            // A low wall between them hides the player's body, not her head.
            Example.LevelScene.Add<BoxCollider>("LowWall", null, new Vector3(0, 0.725f, 4)).size = new Vector3(3, 1.45f, 0.3f);
        });
        BaseNpcController guard = NpcScene.Npc(spawn);
        Engine.Run(0.5f);
        Assert.True(guard.Sight.PlayerInSight);
        Engine.RunUntil(() => guard.currentState is InitiateAlarmState, 5f);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void SmokingOrCoffeeDrinkingGuardWhoGlimpsesThePlayerRaisesTheAlarm()
    {
        // Each action reloads the scene, so the second pass starts from a fresh guard and alarm.
        foreach (IdleAction pause in new[] { IdleAction.GoSmoke, IdleAction.GoOrderCoffee })
        {
            NpcSpawn spawn = null;
            NpcScene.Load(() =>
            {
                spawn = NpcScene.Spawn(NpcType.Agent, new Vector3(0, 0, 16), yaw: 180,
                    route: NpcScene.Route((new Vector3(0, 0, 16), pause, 0f), (new Vector3(6, 0, 16), IdleAction.None, 0f)));
                // The smoking area or coffee maker is at z 10, six units in front of him.
                if (pause == IdleAction.GoSmoke) NpcScene.SmokingArea(new Vector3(0, 0, 10), 1);
                else NpcScene.CoffeeMaker(new Vector3(0, 0, 10));
            });
            BaseNpcController guard = NpcScene.Npc(spawn);
            // Far out of his sight while he reaches his idle spot.
            PlacePlayer(new Vector3(0, 0, -20));
            // Waits until he is actually smoking or drinking, not still walking there.
            Engine.RunUntil(() => guard.currentState is SmokingState s && s.currentSubState == SmokingState.SmokingSubState.Smoke
                || guard.currentState is CoffeeState c && c.currentSubState == CoffeeState.CoffeeSubState.PlayAnimation, 10f);

            // The player walks past in front of him, and out of sight again.
            PlacePlayer(new Vector3(0, 0, 4));
            Engine.RunUntil(() => guard.Sight.PlayerInSight, 1f);
            // She stays in his sight for only one more frame after he first sees her.
            Engine.Step();
            PlacePlayer(new Vector3(0, 0, -20));
            Engine.Run(10f);
            // Within ten seconds the glimpse leads to an alarm, though the player is gone.
            Assert.True(Alarm.AlarmActive, pause + ": the alarm");
            Assert.Empty(Debug.errors);
        }
    }

    [Fact]
    public void ScientistWhoSpotsThePlayerPanics()
    {
        NpcSpawn spawn = null;
        NpcScene.Load(() => spawn = NpcScene.Spawn(NpcType.Scientist, new Vector3(0, 0, 8), yaw: 180, start: StateName.IdleSit));
        BaseNpcController scientist = NpcScene.Npc(spawn);
        Engine.Run(1f);
        Assert.True(scientist.Sight.PlayerInSight);
        // She is seen and the meter is filling by the one-second mark.
        Assert.True(scientist.Spotting.IsSpotting);
        Engine.RunUntil(() => scientist.currentState is CivilianPanicState, 5f);
        // The panic state sets the animator's squatting flag and raises no alarm.
        Assert.True(scientist.Animator.GetBool("squatting"));
        Assert.False(Alarm.AlarmActive);
        Assert.Empty(Debug.errors);
    }
}

/// <summary>Compares vectors within a tolerance.</summary>
internal class Vector3Comparer : IEqualityComparer<Vector3>
{
    /// <summary>
    /// The largest distance at which two vectors still count as equal.
    /// </summary>
    readonly float tolerance;
    public Vector3Comparer(float tolerance) => this.tolerance = tolerance;
    /// <summary>
    /// Equal when the points are no further apart than the tolerance; for example, with tolerance
    /// 0.15, (10, 1, 25) and (9.9, 1, 25) match.
    /// </summary>
    public bool Equals(Vector3 a, Vector3 b) => Vector3.Distance(a, b) <= tolerance;
    /// <summary>
    /// A constant hash puts every vector in the same bucket, so any comparison that uses hashes
    /// falls through to the tolerance check in Equals.
    /// </summary>
    public int GetHashCode(Vector3 v) => 0;
}
