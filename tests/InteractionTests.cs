// Interaction, inventory and carrying, and the checkpoint load putting carried items, taken ammo and open
// doors back; driven through the example's TrainScene with the level's
// items added by a small builder, as a level scene would hold them.
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Base of the tests that play in the example's level: the level's scene plus extra objects that a
/// test's builder adds to it, loaded as LevelTests loads it.</summary>
public abstract class InLevelTest : GameTest
{
    /// <summary>The game has been started before: its settings file exists.</summary>
    protected InLevelTest() => SettingsSerialization.SaveSettingsData(SettingsSerialization.GetDefaultSettings());

    /// <summary>Eye height: items on shelves at this height are in the player's line of sight.</summary>
    protected const float Eyes = 1.6f;

    /// <summary>Puts the player 1.8 m in front of the item, looking at it (the player looks along +z), and
    /// lets the targeting find it.</summary>
    protected static void AimAt(Component item)
    {
        // Places the player so the item sits 1.6 m above his feet and 1.8 m ahead along +z. For
        // example, a crate at (3, 1.6, 3) puts the player at (3, 0, 1.2).
        Player.instance.transform.position = item.transform.position - new Vector3(0, Eyes, 1.8f);
        // The asserts on targeting.targetItem after an AimAt depend on these 0.2 s of frames
        // having run.
        Engine.Run(0.2f);
    }

    /// <summary>The player picks up the shrunken NPC in front of him and, a metre before the trigger, throws him in.</summary>
    protected static Puppet CarryAndThrowInto(Component trigger)
    {
        // Gives targeting time to settle on the shrunken NPC before Use picks it up.
        Engine.Run(0.2f);
        Press("Use");
        // Passing true includes inactive children, so the Puppet is found even while it is hidden
        // in the hand.
        Puppet puppet = PickedUpNpcManager.instance.shrunkenNpcPosition.GetComponentInChildren<Puppet>(true);
        // The carried puppet moves with the player, so shifting the player by the gap leaves the
        // puppet one metre short of the trigger along -z. For example, a trigger at z = 10 puts
        // the puppet at z = 9.
        Player.instance.transform.position += trigger.transform.position + Vector3.back - puppet.transform.position;
        Press("Fire", 1f);
        return puppet;
    }
}

/// <summary>
/// Each test first builds its items in the builder passed to StartLevel, then plays the player's
/// actions through Press and Engine.Run and checks the components' public state.
/// </summary>
public class InteractionTests : InLevelTest
{
    [Fact]
    public void PlayerPicksUpCarriesThrowsAndUsesItems()
    {
        // These are assigned inside the builder closure, which runs while the level loads, so they
        // are set before the first AimAt.
        PickableItem crate = null;
        Keycard keycard = null;
        Ammo ammo = null;
        ManualDoorAnim door = null;
        StartLevel(() =>
        {
            // The items stand one metre apart in x at eye height, so each AimAt puts exactly one
            // of them in the player's sight.
            crate = OnShelf<PickableItem>("Crate", "Pickable", new Vector3(3, Eyes, 3));
            keycard = Item<Keycard>("Keycard", "InventoryItem", new Vector3(4, Eyes, 3));
            // This ID is what the keycard pickup must add to Player.keycards.
            keycard.ID = 1234;
            ammo = Item<Ammo>("Bananas", "Ammo", new Vector3(5, Eyes, 3));
            // The fields are set by name. The weapon type decides which weapon's ammo grows, and
            // the count of 3 is checked after the pickup.
            SetField(ammo, "weapon", WeaponType.Banana);
            SetField(ammo, "ammoCount", 3);
            // The door's component sits at the frame's origin as a child, and its animator is read
            // back through transform.parent.
            var doorFrame = Add<Animator>("DoorFrame", new Vector3(6, Eyes, 3));
            door = Item<ManualDoorAnim>("Door", "Interactable", Vector3.zero);
            door.transform.SetParent(doorFrame.transform, false);
        });
        PlayerTargetingSystem targeting = PlayerTargetingSystem.instance;
        PlayerWeaponSystem weapons = PlayerWeaponSystem.instance;

        AimAt(crate);
        Assert.Equal(ItemType.Pickable, targeting.targetItem);
        // Picking up a crate must mark it both held and picked, and must holster the weapon.
        Press("Use");
        Assert.True(targeting.carrying && crate.isHeld && crate.picked);
        Assert.Equal(WeaponState.Holstered, weapons.weaponState);
        // One step after moving the player a metre left, the crate must already sit exactly on
        // carryParent, so it follows within a single frame.
        Player.instance.transform.position += Vector3.left;
        Engine.Step();
        Assert.Equal(targeting.carryParent.position, crate.transform.position);
        Vector3 thrownFrom = crate.transform.position;
        // Fire throws the crate instead of shooting: the crate stops being held, its rigidbody
        // becomes non-kinematic, and the weapon starts its equip animation.
        Press("Fire");
        Assert.False(targeting.carrying || crate.isHeld);
        Assert.False(crate.rb.isKinematic);
        Assert.Equal(WeaponState.EquipAnim, weapons.weaponState);
        Engine.Run(0.3f);
        // The player looks along +z, so after 0.3 s the thrown crate must be more than a metre
        // further along z.
        Assert.True(crate.transform.position.z > thrownFrom.z + 1f, "the crate flies ahead");

        AimAt(keycard);
        Press("Use");
        Assert.Equal(new[] { 1234 }, Player.instance.keycards);
        // UnityEngine.Object's bool conversion is false for a destroyed object, so this checks
        // that the keycard was destroyed on pickup.
        Assert.False(keycard);

        // Single throws unless exactly one weapon of Banana type exists.
        Weapons bananas = weapons.weapons.Single(w => w.weaponType == WeaponType.Banana);
        AimAt(ammo);
        Press("Use");
        Assert.Equal(3, bananas.ammo);
        // The ammo pickup is deactivated, while the keycard is destroyed.
        Assert.False(ammo.gameObject.activeSelf);

        AimAt(door);
        Assert.Equal(ItemType.Interactable, targeting.targetItem);
        Press("Use");
        Assert.True(door.isOn);
        // Using the door sets the open parameter on the animator of its parent frame.
        Assert.True(door.transform.parent.GetComponent<Animator>().GetBool(AnimationInfo.OPEN));
        Assert.Empty(Debug.errors);
    }

    /// <summary>
    /// GameObject.Find returns null for a missing or inactive object, so GetComponent then throws.
    /// </summary>
    static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

    [Fact]
    public void CheckpointBringsBackCarriedAndMovedItemsTakenAmmoAndOpenDoors()
    {
        // The crates and doors come in pairs, one the player touches and one left alone, so the
        // load can be checked both ways.
        StartLevel(() =>
        {
            OnShelf<PickableItem>("CarriedCrate", "Pickable", new Vector3(-4, Eyes, 3));
            OnShelf<PickableItem>("MovedCrate", "Pickable", new Vector3(-2, Eyes, 3));
            OnShelf<PickableItem>("UntouchedCrate", "Pickable", new Vector3(0, Eyes, 5));
            SetField(Item<Ammo>("TakenAmmo", "Ammo", new Vector3(2, Eyes, 3)), "weapon", WeaponType.Banana);
            Item<Ammo>("LeftAmmo", "Ammo", new Vector3(2, Eyes, 5));
            Item<ManualDoorAnim>("OpenedDoor", "Interactable", Vector3.zero).transform.SetParent(Add<Animator>("Door1", new Vector3(4, Eyes, 3)).transform, false);
            Item<ManualDoorAnim>("ClosedDoor", "Interactable", Vector3.zero).transform.SetParent(Add<Animator>("Door2", new Vector3(4, Eyes, 5)).transform, false);
        });
        // Picks up MovedCrate, steps back a metre, and drops it with Use, so it falls to a new
        // spot away from its shelf.
        AimAt(Find<PickableItem>("MovedCrate"));
        Press("Use");
        Player.instance.transform.position += new Vector3(0, 0, -1);
        Engine.Step();
        Press("Use", 1f);
        Vector3 movedTo = Find<PickableItem>("MovedCrate").transform.position;
        Assert.True(movedTo.y < 0.2f, "the dropped crate falls to the floor");
        Assert.False(PlayerTargetingSystem.instance.carrying);
        // The ammo is taken, the first door is opened, and the last crate is still in hand when
        // the quicksave is made.
        AimAt(Find<Ammo>("TakenAmmo"));
        Press("Use");
        AimAt(Find<ManualDoorAnim>("OpenedDoor"));
        Press("Use");
        AimAt(Find<PickableItem>("CarriedCrate"));
        Press("Use");
        GameManager.instance.SaveQuickSave();

        // StartLevel without a builder reloads the level, and the checks below find the builder's
        // objects by name again.
        StartLevel();
        PlayerTargetingSystem targeting = PlayerTargetingSystem.instance;
        var carried = Find<PickableItem>("CarriedCrate");
        Assert.True(targeting.carrying && carried.isHeld);
        // The reloaded crate must be the exact object in the targeting's hand.
        Assert.Same(carried.gameObject, targeting.objOnHand.go);
        Assert.Equal(targeting.carryParent.position, carried.transform.position);
        // Exact equality: the dropped crate comes back at the position saved, not on its shelf.
        Assert.Equal(movedTo, Find<PickableItem>("MovedCrate").transform.position);
        Assert.True(Find<PickableItem>("MovedCrate").picked);
        Assert.False(Find<PickableItem>("UntouchedCrate").picked);
        // GameObject.Find skips inactive objects, so this passes for taken ammo whether it is
        // destroyed or only inactive.
        Assert.Null(GameObject.Find("TakenAmmo"));
        Assert.True(GameObject.Find("LeftAmmo"));
        Assert.True(Find<ManualDoorAnim>("OpenedDoor").isOn);
        Assert.True(GameObject.Find("Door1").GetComponent<Animator>().GetBool(AnimationInfo.OPEN));
        Assert.False(Find<ManualDoorAnim>("ClosedDoor").isOn);
        Assert.Empty(Debug.errors);
    }

    /// <summary>The director's guard on a ledge, where his shrunken copy is at the player's eye height.</summary>
    static void GuardOnALedge() => NpcScene.Spawn(NpcType.Agent, new Vector3(4, Eyes - 0.18f, 3));

    /// <summary>The player shrinks the guard with the shrink ray, and looks at his shrunken copy from in front.</summary>
    static BaseNpcController ShrinkTheGuard()
    {
        // Single requires the ledge builder to have produced exactly one NPC.
        BaseNpcController guard = AIDirector.instance.npcs.Single();
        // Aims the shot 0.2 m above the guard's origin.
        NpcScene.ShootShrinkRay(guard.transform.position + Vector3.up * 0.2f);
        // RunUntil stops as soon as the shrunken copy is active, with a limit of 2 s.
        Engine.RunUntil(() => guard.group.shrunkenNpc.IsActive, 2f);
        // The guard stands at x = 4, z = 3, so the player is 1.8 m in front of him, the same
        // offset AimAt uses.
        Player.instance.transform.position = new Vector3(4, 0, 1.2f);
        Engine.Run(0.2f);
        return guard.group.shrunkenNpc;
    }

    [Fact]
    public void CarriedShrunkenGuardIsItsPuppetOnTheDangleUntilThrown()
    {
        NpcScene.Load(GuardOnALedge);
        NpcScene.WaitForPlayer();
        PlayerTargetingSystem targeting = PlayerTargetingSystem.instance;
        PlayerWeaponSystem weapons = PlayerWeaponSystem.instance;
        // Counts weapon selections, so the pickup can be shown to select a weapon exactly once.
        int selected = 0;
        weapons.weaponSelectEvent.AddListener(_ => selected++);
        BaseNpcController small = ShrinkTheGuard();

        Assert.Equal(ItemType.PickableNpc, targeting.targetItem);
        Press("Use");
        Assert.Equal(1, selected);
        Assert.True(targeting.carryingNpc && small.group.isHeld);
        // The shrunken NPC's own object is switched off while carried, and a Puppet under
        // shrunkenNpcPosition is what the player holds.
        Assert.False(small.gameObject.activeSelf);
        Transform held = PickedUpNpcManager.instance.shrunkenNpcPosition;
        Puppet puppet = Assert.Single(held.GetComponentsInChildren<Puppet>(true));
        Assert.Equal(NpcType.Agent, puppet.npcType);
        Assert.Same(puppet.gameObject, targeting.objOnHand.go);
        // After half a second the guard dangle is the current weapon and the puppet shows in the
        // hand.
        Engine.Run(0.5f);
        Assert.Equal(WeaponType.GuardDangle, weapons.CurrentWeapon.weaponType);
        Assert.True(puppet.gameObject.activeInHierarchy);

        Press("Fire");
        // Throwing clears the carry and the group's held flag, and also shouldSpawn, so the thrown
        // guard does not come back.
        Assert.False(targeting.carryingNpc || small.group.isHeld || small.group.shouldSpawn);
        Engine.Run(0.5f);
        Assert.True(puppet.launched);
        Assert.Null(puppet.transform.parent);
        Engine.Run(0.5f);
        // The thrown puppet leaves its parent, flies, and after another half second is switched
        // off, with one kill counted and the shrink ray back in hand.
        Assert.False(puppet.gameObject.activeSelf);
        Assert.Equal(1, MissionReportTracker.instance.kills);
        Assert.Equal(WeaponType.ShrinkRay, weapons.CurrentWeapon.weaponType);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ShrunkenGuardCarriedAtTheCheckpointIsCarriedAfterTheLoad()
    {
        NpcScene.Load(GuardOnALedge);
        NpcScene.WaitForPlayer();
        ShrinkTheGuard();
        Press("Use");
        Assert.True(PlayerTargetingSystem.instance.carryingNpc);
        // The save is taken while the shrunken guard is in hand.
        GameManager.instance.SaveQuickSave();

        // Loads the same scene again through the checkpoint.
        NpcScene.Load(GuardOnALedge);
        BaseNpcController guard = AIDirector.instance.npcs.Single();
        Assert.True(PlayerTargetingSystem.instance.carryingNpc);
        // After the load neither the guard nor his shrunken copy may be active, since he is in the
        // player's hand.
        Assert.False(guard.gameObject.activeSelf || guard.group.shrunkenNpc.gameObject.activeSelf);
        Assert.Empty(Debug.errors);
    }

    /// <summary>A toilet stall: the toilet, whose trigger takes thrown puppets, and the stall's three-part door
    /// that the player opens and closes; at the far end of the carriage, out of the guard's sight.</summary>
    static void BuildToiletStall()
    {
        // The trigger box is lifted half a metre so it covers the bowl above the floor.
        var bowl = Add<BoxCollider>("Toilet", new Vector3(20, 0, -14));
        bowl.isTrigger = true;
        bowl.center = new Vector3(0, 0.5f, 0);
        var toilet = bowl.gameObject.AddComponent<Toilet>();
        toilet.audioSource = toilet.gameObject.AddComponent<AudioSource>();
        toilet.toiletAnimator = toilet.gameObject.AddComponent<Animator>();
        var stallDoor = Add<ToiletStallDoor>("StallDoor", new Vector3(20, 0, -15));
        // The stall door's parts are three child transforms, and the middle one is the part whose
        // rotation is checked.
        SetField(stallDoor, "doorPart", new[] { "Left", "Middle", "Right" }.Select(n => Add<Transform>(n, Vector3.zero, stallDoor.transform)).ToArray());
        toilet.door = stallDoor;
        var handle = Item<InteractableItem>("StallDoorHandle", "Interactable", new Vector3(20, Eyes, -15));
        // The handle's Use calls ToggleDoor through a persistent listener.
        handle.interactEvent.AddPersistentListener(stallDoor.ToggleDoor);
        foreach (string name in new[] { "Puppet1", "Puppet2", "Puppet3" })
        {
            // The puppets wait at x = 24, away from the toilet's trigger, until a throw moves
            // them.
            var puppet = Add<Puppet>(name, new Vector3(24, 1, -13));
            // Each puppet's rigidbody sits on a child Hip with its own collider, and that collider
            // is what touches the trigger.
            puppet.rb = Add<Rigidbody>("Hip", Vector3.zero, puppet.transform);
            puppet.rb.gameObject.AddComponent<BoxCollider>();
        }
    }

    [Fact]
    public void ToiletFlushesOnePuppetAtATimeAndTheStallDoorOpensAgain()
    {
        StartLevel(BuildToiletStall);
        var toilet = Find<Toilet>("Toilet");
        void Throw(string puppet)
        {
            // Throw puts a puppet one metre above the toilet's origin and gives the trigger 0.1 s
            // to take it.
            GameObject.Find(puppet).transform.position = toilet.transform.position + Vector3.up;
            Engine.Run(0.1f);
        }

        Throw("Puppet1");
        Assert.Null(GameObject.Find("Puppet1"));
        Assert.Equal(1, MissionReportTracker.instance.kills);
        // The second puppet also disappears, but the kill count stays at 1 while the first flush
        // is still running.
        Throw("Puppet2");
        Assert.Null(GameObject.Find("Puppet2"));
        Assert.Equal(1, MissionReportTracker.instance.kills);
        // Ends the flush so the toilet counts the next puppet, and the kill count goes to 2.
        toilet.FlushAnimDone(); // the flush animation's event at its end
        Throw("Puppet3");
        Assert.Equal(2, MissionReportTracker.instance.kills);

        Transform middle = GameObject.Find("Middle").transform;
        AimAt(Find<InteractableItem>("StallDoorHandle"));
        // Each Use toggles the door: open at 180°, closed at 0°, then open again. A mismatch by 1°
        // or more fails.
        foreach (float angle in new[] { 180f, 0f, 180f })
        {
            Press("Use");
            Engine.Run(20f); // closing damps down to 0° for about 17 s before the door takes another toggle
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, angle, 0), middle.localRotation) < 1f, "door at " + middle.localEulerAngles + " not " + angle);
        }
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ButtonClicksOnceWhileAHandRestsOnIt()
    {
        int clicks = 0;
        StartLevel(() =>
        {
            var button = Add<SimpleButton>("WallButton", TriggerSpot());
            button.halfExtents = new Vector3(0.5f, 1f, 0.5f);
            // The mask holds only the player layer's bit, so only colliders on that layer press
            // the button.
            button.playerHandsLayer = 1 << Example.LevelScene.PlayerLayer;
            button.onClick.AddPersistentListener(() => clicks++);
        });
        Carry(Player.instance, Find<SimpleButton>("WallButton"));
        // A second's rest on the button must give exactly one click, not one per frame.
        Engine.Run(1f);
        Assert.Equal(1, clicks);
    }
}
