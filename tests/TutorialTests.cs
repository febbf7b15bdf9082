// The tutorial: pop-up tutorials given by triggers (TutorialManager, TutorialTrigger, TutorialCanvas),
// video tutorials (VideoTutorialCanvas), and the train's tutorial carriage whose doors open as each gadget is
// taken (TutorialEquipSystem, TutorialEquipItem) with the toilet agent to shrink (TutorialToiletAgent); through
// the example's TrainScene with the tutorial's objects added as the level holds them.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Plays the tutorial features inside the train level: queued pop-ups, video tutorials that freeze
/// the player, and the tutorial carriage.
/// </summary>
public class TutorialTests : InLevelTest
{
    /// <summary>
    /// Each trigger is a trigger collider at TriggerSpot carrying a TutorialTrigger id. "Flying" is
    /// the id the first test expects to be dropped.
    /// </summary>
    static void BuildTutorialPopups()
    {
        foreach (string id in new[] { "Movement", "Crouch", "Flying" })
        {
            var trigger = Add<BoxCollider>(id + "Trigger", TriggerSpot());
            trigger.isTrigger = true;
            trigger.gameObject.AddComponent<TutorialTrigger>().tutorialId = id;
        }
    }

    /// <summary>
    /// Finds the trigger by name and moves the player into it.
    /// </summary>
    static void Enter(string trigger) => GameFromMenu.Enter(GameObject.Find(trigger).transform);

    [Fact]
    public void PopupsQueueUpUntilReadAndVideosHoldThePlayer()
    {
        StartLevel(BuildTutorialPopups);
        TutorialCanvas canvas = Object.FindObjectOfType<TutorialCanvas>(true);
        Assert.False(canvas.gameObject.activeSelf);

        Enter("MovementTrigger");
        Enter("CrouchTrigger");
        Enter("FlyingTrigger");
        // A trigger that has been entered is removed from the scene.
        Assert.Null(GameObject.Find("MovementTrigger"));
        // The canvas is hidden at the start and appears within 0.3 s, showing the first queued
        // tutorial.
        Engine.Run(0.3f);
        Assert.True(canvas.gameObject.activeSelf);
        Assert.Equal("Moving", canvas.titleText.text);
        Assert.Equal("Walk with the movement keys.", canvas.contentText.text);
        Assert.Equal(Vector3.one, canvas.mainPanel.localScale);
        // Use closes the current pop-up and shows the next one in the queue. After Crouching
        // nothing valid remains, so a second Use hides the canvas.
        Press("Use");
        Assert.Equal("Crouching", canvas.titleText.text);
        Press("Use");
        Assert.False(canvas.gameObject.activeSelf, "no tutorial is left: the unknown one was dropped");

        VideoTutorialCanvas videos = VideoTutorialCanvas.instance;
        // Only the requested video object is shown, while the others stay hidden.
        videos.ShowTutorial("shrinkray");
        Assert.True(videos.gameObject.activeSelf && videos.TutorialOpen);
        Assert.True(GameObject.Find("shrinkrayVideo"));
        Assert.Null(GameObject.Find("bananasVideo"));
        Vector3 standing = Player.instance.transform.position;
        // Forward input is held while the video is open, and the player must not move.
        Rewired.ReInput.SetAxis("Move Vertical", 1f);
        Engine.Run(0.5f);
        Assert.Equal(standing, Player.instance.transform.position);
        Press("Skip Dialogue");
        Assert.False(videos.gameObject.activeSelf || videos.TutorialOpen);
        Engine.Run(0.5f);
        Rewired.ReInput.SetAxis("Move Vertical", 0f);
        // After the video is skipped, the same held input carries the player more than one unit
        // forward within 0.5 s.
        Assert.True(Player.instance.transform.position.z > standing.z + 1f);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void TipCardOfAPickupTutorialShowsItsEnglishText()
    {
        StartLevel(BuildTutorialPopups);
        TutorialManager.instance.AddNewTutorial("Pickup");
        Engine.Run(0.3f);
        // No includeInactive flag is passed here, so the canvas has to be active to be found at
        // all.
        TutorialCanvas canvas = Object.FindObjectOfType<TutorialCanvas>();
        Assert.Equal("Picking up", canvas.titleText.text);
        Assert.Equal("Look at an item and press Use to take it.", canvas.contentText.text);
    }

    /// <summary>The tutorial carriage: five sliding doors, the banana crate behind the first and the agent
    /// in the toilet to shrink.</summary>
    static void BuildTutorialCarriage()
    {
        var system = Add<TutorialEquipSystem>("TutorialEquipSystem", Vector3.zero);
        // The frame sets the door's place in the world. The door sits at the frame's local origin,
        // and openPos is the local offset it slides to.
        TrainDoorSlide Door(string name, float x)
        {
            var frame = Add<Transform>(name + "Frame", new Vector3(x, Eyes, 6));
            var door = Item<TrainDoorSlide>(name, "Interactable", Vector3.zero);
            door.transform.SetParent(frame, false);
            door.openPos = new Vector3(1, 0, 0);
            door.smoothDamp = 0.1f;
            return door;
        }
        system.carriageBananaDoor = Door("BananaDoor", 20);
        system.carriageMineDoor = Door("MineDoor", 22);
        system.carriageTeleporterDoor = Door("TeleporterDoor", 24);
        system.carriageShrinkRayDoor = Door("ShrinkRayDoor", 26);
        system.carriageToiletDoor = Door("ToiletDoor", 28);

        var bananas = Item<TutorialEquipItem>("BananaCrate", "Equippable", new Vector3(20, Eyes, 3));
        bananas.gadgetName = "Banana";
        // Passing true lets FindObjectOfType also return a TrainManager that is inactive.
        bananas.equipEvent.AddPersistentListener(Object.FindObjectOfType<TrainManager>(true).BananaEquipped);

        var agent = Add<TutorialToiletAgent>("ToiletAgent", new Vector3(28, 0, 8));
        // The collider is centred one unit up, which is where the shot in the carriage test aims.
        agent.gameObject.AddComponent<CapsuleCollider>().center = new Vector3(0, 1, 0);
        var effect = Add<ShrinkEffect>("ShrinkEffect", Vector3.zero);
        effect.silhouettes = new[] { Add<LerpScale>("Silhouette", Vector3.zero, effect.transform) };
        effect.silhouettes[0].gameObject.SetActive(false);
        // Both the effect and the shrunken agent are turned into prefabs, so the agent spawns
        // copies of them; the copy of the effect is the "ShrinkEffect(Clone)" checked at the end.
        SetField(agent, "shrinkEffect", Engine.MakePrefab(effect));
        var shrunken = Add<TutorialToiletAgentShrunken>("ShrunkenToiletAgent", Vector3.zero);
        // The puppet starts kinematic, and the test expects the shrunken copy to end up Active
        // with a pin weight of 0.
        Add<RootMotion.Dynamics.PuppetMaster>("PuppetMaster", Vector3.zero, shrunken.transform).mode = RootMotion.Dynamics.PuppetMaster.Mode.Kinematic;
        SetField(agent, "tutorialToiletAgentShrunken", Engine.MakePrefab(shrunken));
    }

    [Fact]
    public void CarriageDoorsOpenAsTheGadgetsAreTakenAndTheToiletAgentShrinks()
    {
        StartLevel(BuildTutorialCarriage);
        PlayerWeaponSystem weapons = PlayerWeaponSystem.instance;
        Assert.All(weapons.weapons, w => Assert.False(w.isEnabled));
        Assert.Equal(WeaponState.Holstered, weapons.weaponState);
        var bananaDoor = GameObject.Find("BananaDoor").GetComponent<TrainDoorSlide>();
        Assert.True(bananaDoor.locked && GameObject.Find("ToiletDoor").GetComponent<TrainDoorSlide>().locked);
        AimAt(bananaDoor);
        // Using the door while it is still locked leaves it closed.
        Press("Use");
        Assert.False(bananaDoor.isOn);

        AimAt(GameObject.Find("BananaCrate").transform);
        // Taking the crate unlocks the banana door only, enables the banana weapon and opens a
        // video tutorial.
        Press("Use");
        Assert.False(bananaDoor.locked);
        Assert.True(GameObject.Find("MineDoor").GetComponent<TrainDoorSlide>().locked);
        Assert.True(weapons.weapons.Single(w => w.weaponType == WeaponType.Banana).isEnabled);
        Assert.True(VideoTutorialCanvas.instance.TutorialOpen);
        Press("Skip Dialogue");
        Engine.Run(1f);
        Assert.Equal(WeaponType.Banana, weapons.CurrentWeapon.weaponType);
        AimAt(bananaDoor);
        Press("Use");
        Engine.Run(1f);
        Assert.True(bananaDoor.isOn);
        // After one second the door's local position is within 0.01 of openPos.
        Assert.True(Vector3.Distance(bananaDoor.openPos, bananaDoor.transform.localPosition) < 0.01f);

        NpcScene.ShootShrinkRay(GameObject.Find("ToiletAgent").transform.position + Vector3.up);
        Engine.RunUntil(() => !GameObject.Find("ToiletAgent"), 2f);
        // One more frame is stepped after the agent disappears, before the shrunken copy is looked
        // up.
        Engine.Step();
        var shrunken = Object.FindObjectOfType<TutorialToiletAgentShrunken>();
        Assert.Equal(RootMotion.Dynamics.PuppetMaster.Mode.Active, shrunken.puppetMaster.mode);
        Assert.Equal(0f, shrunken.puppetMaster.pinWeight);
        Engine.Run(1f);
        Assert.Null(GameObject.Find("ShrinkEffect(Clone)"));
        Assert.Empty(Debug.errors);
    }
}
