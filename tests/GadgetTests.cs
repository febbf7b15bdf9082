// Weapons and gadgets, driven through the example's TrainScene: picking a gadget up, switching, firing
// and ammo, and each gadget's effect on the player, the guard and the level.
using System.Linq;
using UnityEngine;
using Xunit;

public class GadgetTests : InLevelTest
{
    /// <summary>A small box in the level, eye high and some way ahead of the player's start, with the tag the
    /// player's targeting sorts by.</summary>
    static T Item<T>(string tag, float ahead = 1.5f) where T : Component
    {
        var box = new GameObject(typeof(T).Name).AddComponent<BoxCollider>();
        box.size = Vector3.one * 0.4f;
        box.transform.position = new Vector3(0, 1.6f, ahead);
        // Unity throws when a tag is not defined in the project.
        box.tag = tag;
        return box.gameObject.AddComponent<T>();
    }

    static PlayerWeaponSystem Weapons => PlayerWeaponSystem.instance;

    /// <summary>
    /// Single throws unless exactly one slot has this type.
    /// </summary>
    static Weapons Slot(WeaponType type) => Weapons.weapons.Single(w => w.weaponType == type);

    /// <summary>Selects a gadget with its number key and waits for the holster and equip animations.</summary>
    static void Select(WeaponType type)
    {
        // The action name is built from the enum's number, so renumbering WeaponType changes the
        // key pressed.
        Press("Action" + (int)type);
        Engine.Run(0.6f);
        Assert.Same(Slot(type), Weapons.CurrentWeapon);
    }

    /// <summary>Gives the player a gadget with some ammo, as a pickup and ammo boxes would.</summary>
    static Weapons Give(WeaponType type, int ammo)
    {
        Weapons slot = Slot(type);
        // Only the slot is switched on; no pickup events or dialogue run.
        slot.isEnabled = true;
        slot.ammo = ammo;
        return slot;
    }

    /// <summary>
    /// Single throws unless the level holds exactly one NPC.
    /// </summary>
    static BaseNpcController Guard => AIDirector.instance.npcs.Single();

    [Fact]
    public void GadgetsArePickedUpSwitchedFiredAndRunOutOfAmmo()
    {
        EquippableItem bananas = null;
        StartLevel(() =>
        {
            bananas = Item<EquippableItem>("Equippable");
            bananas.gadgetName = "Banana";
            // The ammo box lies at 2 m, half a metre behind the bananas at 1.5 m.
            SetField(Item<Ammo>("Ammo", 2f), "weapon", WeaponType.Banana);
        });
        // The bananas lie ahead, a box of them behind: taking the bananas draws them, still without one to throw.
        Weapons bananaSlot = Slot(WeaponType.Banana);
        Engine.Run(0.2f);
        Press("Use");
        Assert.False(bananas.gameObject.activeSelf);
        Assert.True(bananaSlot.isEnabled);
        Assert.Same(bananaSlot, Weapons.CurrentWeapon);
        Assert.True(bananaSlot.viewModel.activeSelf && !Slot(WeaponType.ShrinkRay).viewModel.activeSelf);
        Engine.Run(0.6f);
        Assert.Equal(WeaponState.Idle, Weapons.weaponState);
        Press("Fire");
        Engine.Run(1f);
        // Firing with no ammo throws nothing.
        Assert.Null(Object.FindObjectOfType<BananaTrap>());

        Press("Use");
        // The second use takes the box behind the bananas.
        Assert.Equal(1, bananaSlot.ammo);

        // A short press throws the peel once the wind-up has played; the last banana switches back to the ray.
        Press("Fire");
        // The ammo drops at the press, before the peel exists.
        Assert.Equal(0, bananaSlot.ammo);
        Assert.Null(Object.FindObjectOfType<BananaTrap>());
        Engine.Run(0.7f);
        Assert.NotNull(Object.FindObjectOfType<BananaThrowable>());
        Engine.Run(0.6f);
        Assert.Same(Slot(WeaponType.ShrinkRay), Weapons.CurrentWeapon);
        // The banana lands on the floor ahead and leaves its peel there.
        BananaTrap peel = Object.FindObjectOfType<BananaTrap>();
        Assert.Null(Object.FindObjectOfType<BananaThrowable>());
        // Rounded to 3 decimals, so the peel rests 2 cm below the floor's zero.
        Assert.Equal(-0.02f, peel.transform.position.y, 3);
        Assert.InRange(peel.transform.position.z, 2f, 6f);
        Press("Action3");
        Engine.Run(0.6f);
        Assert.Same(Slot(WeaponType.ShrinkRay), Weapons.CurrentWeapon);

        // The ray fires a projectile from the weapon camera and reloads before the next shot.
        Weapons ray = Slot(WeaponType.ShrinkRay);
        Press("Fire");
        Assert.Equal(2, ray.ammo);
        // Each shot costs one; a press during the reload fires nothing and costs nothing.
        Assert.Equal(WeaponState.Reload, Weapons.weaponState);
        var projectile = Object.FindObjectOfType<ShrinkRayProjectile>();
        Assert.Equal(Player.instance.weaponCamera.transform.forward, projectile.transform.forward);
        Press("Fire");
        Assert.Equal(2, ray.ammo);
        Engine.Run(1f);
        Assert.Equal(WeaponState.Idle, Weapons.weaponState);
        Press("Fire");
        Assert.Equal(1, ray.ammo);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ScrollingSwitchesOnceToTheNextUsableGadgetAndNoFurther()
    {
        StartLevel();
        Give(WeaponType.Banana, 2);
        int changed = 0, selected = 0;
        Weapons.weaponChangedEvent.AddListener(_ => changed++);
        Weapons.weaponSelectEvent.AddListener(_ => selected++);
        Press("Next Weapon");
        Engine.Run(0.6f);
        Assert.Same(Slot(WeaponType.Banana), Weapons.CurrentWeapon);
        Assert.Equal((1, 1), (changed, selected));

        // The teleporter comes next but has not been found yet: the bananas stay out.
        Press("Next Weapon");
        Assert.Equal(WeaponState.Idle, Weapons.weaponState);
        Engine.Run(0.6f);
        Assert.Same(Slot(WeaponType.Banana), Weapons.CurrentWeapon);
        Assert.Equal((1, 1), (changed, selected));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ShrinkRayOnSelfShrinksAndGrowsBackOnlyWhereThereIsRoom()
    {
        Player player = StartLevel();
        Weapons ray = Slot(WeaponType.ShrinkRay);
        PostProcessingManager look = PostProcessingManager.instance;
        Press("AltFire");
        Engine.Run(2f);
        Assert.True(player.isShrunken);
        // Unity's == on Vector3 compares within a small tolerance; Assert.Equal would need an
        // exact match.
        Assert.True(player.transform.localScale == Vector3.one * 0.2f);
        // 72° is 60 × 1.2.
        Assert.Equal(60f * 1.2f, player.normalCamera.fieldOfView);
        Assert.Equal((0f, 1f), (look.normalVolume.weight, look.shrunkenVolume.weight));
        Assert.Equal(2, ray.ammo);
        PlayerTests.HoldAxis("Move Vertical", 1f, 1f);
        // One second at full forward moves 0.8 × 5 × 0.3 = 1.2 m. Rounding to one decimal allows
        // about 1.15 to 1.25.
        Assert.Equal(0.8f * 5f * 0.3f, player.transform.position.z, 1);

        Engine.Batch(() =>
        {
            var table = new GameObject("Table").AddComponent<BoxCollider>();
            // The table's underside, 1.1 m above her feet, leaves no room to grow back.
            table.transform.position = player.transform.position + new Vector3(0, 1.2f, 0);
            table.size = new Vector3(1, 0.2f, 1);
        });
        Engine.Run(1f);
        Press("AltFire");
        Engine.Run(2f);
        Assert.True(player.isShrunken);

        // Walking back out from under the table frees the room.
        PlayerTests.HoldAxis("Move Vertical", -1f, 1f);
        Press("AltFire");
        Engine.Run(2f);
        Assert.False(player.isShrunken);
        Assert.True(player.transform.localScale == Vector3.one);
        Assert.Equal((1f, 0f), (look.normalVolume.weight, look.shrunkenVolume.weight));
        // Growing back leaves the count at 2.
        Assert.Equal(2, ray.ammo);
        Assert.Empty(Debug.errors);
    }

    /// <summary>Looks down at the floor some 1.6 m ahead.</summary>
    static void LookDown()
    {
        PlayerTests.HoldAxis("Look Vertical", -0.5f, 0.5f);
        Engine.Run(0.5f);
    }

    [Fact]
    public void AHeldBananaIsThrownOnReleaseAndItsPeelTripsAGuard()
    {
        StartLevel();
        Weapons bananas = Give(WeaponType.Banana, 2);
        Select(WeaponType.Banana);
        Rewired.ReInput.HoldButton("Fire");
        Engine.Run(1f);
        Rewired.ReInput.ReleaseButton("Fire");
        // A one-second hold then release throws one. One banana remains, so they stay drawn.
        Engine.Run(1f);
        Assert.Equal(1, bananas.ammo);
        Assert.Same(bananas, Weapons.CurrentWeapon);

        // The peel lies on the floor where the banana landed, and the guard steps on it.
        BananaTrap peel = Object.FindObjectOfType<BananaTrap>();
        Assert.Equal(-0.02f, peel.transform.position.y, 3);
        Guard.transform.position = peel.transform.position;
        Engine.Run(0.1f);
        Assert.IsType<KnockedDownState>(Guard.currentState);
        // The peel trips only once.
        Assert.False(peel.trigger.enabled);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ABananaPutAwayJustAfterItsThrowIsInHandWhenDrawnAgain()
    {
        StartLevel();
        Give(WeaponType.Banana, 2);
        Select(WeaponType.Banana);
        // A short press throws 0.7 s later; the ray is drawn so that the bananas are put away just after it.
        Press("Fire", 0.3f);
        Press("Action1", 0.6f);
        Assert.NotNull(Object.FindObjectOfType<BananaThrowable>());
        Select(WeaponType.Banana);
        // The message names the failed expectation.
        Assert.True(((Banana)Weapons.CurrentWeapon.gadget).viewmodelBanana.activeSelf, "the next banana is in hand");
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void AnAirbagMineIsPlantedOnlyOnASurfaceInReachAndThrowsAGuard()
    {
        StartLevel();
        Weapons mines = Give(WeaponType.AirbagMine, 2);
        Select(WeaponType.AirbagMine);
        Press("Fire");
        Engine.Run(1f);
        // Aimed straight ahead, no surface is in reach: nothing is planted and no ammo is spent.
        Assert.Null(Object.FindObjectOfType<Mine>());
        Assert.Equal(2, mines.ammo);

        LookDown();
        Press("Fire");
        Engine.Run(1f);
        Mine mine = Object.FindObjectOfType<Mine>();
        Assert.True(mine.armed);
        Assert.Equal(0f, mine.transform.position.y, 2);
        // Looking down puts the mine on the floor, 1 to 2 m ahead.
        Assert.InRange(mine.transform.position.z, 1f, 2f);
        Assert.Equal(1, mines.ammo);

        // Half a metre past the mine, within its trigger.
        Guard.transform.position = mine.transform.position + Vector3.forward * 0.5f;
        Engine.Run(0.1f);
        Assert.IsType<RagdollState>(Guard.currentState);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void StopwatchSlowsTimeUntilItRunsOutThenTheRayComesBack()
    {
        StartLevel();
        PostProcessingManager look = PostProcessingManager.instance;
        Give(WeaponType.Stopwatch, 1);
        Select(WeaponType.Stopwatch);
        Press("Fire");
        Assert.True(Weapons.isDisabled);
        Engine.Run(1.5f);
        // Stopped time runs at a hundredth of normal speed.
        Assert.Equal(0.01f, Time.timeScale);
        Assert.Equal((0f, 1f), (look.normalVolume.weight, look.stopwatchVolume.weight));
        Vector3 guardAt = Guard.transform.position;
        Engine.Run(1f);
        Assert.True(Vector3.Distance(guardAt, Guard.transform.position) < 0.05f, "the guard is all but frozen");

        Engine.Run(5f);
        // After the effect runs out, the time scale, look, weapons and drawn gadget all return to
        // normal.
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal((1f, 0f), (look.normalVolume.weight, look.stopwatchVolume.weight));
        Assert.False(Weapons.isDisabled);
        Assert.Same(Slot(WeaponType.ShrinkRay), Weapons.CurrentWeapon);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void SpytaclesShowTheGuardThroughWallsForAWhile()
    {
        StartLevel();
        Give(WeaponType.Spytacles, 1);
        Select(WeaponType.Spytacles);
        // Renderer.material gives the guard's own material instance, on which the see-through
        // value is read.
        Material body = Guard.MeshRenderer.material;
        int seeThrough = Shader.PropertyToID("_SeeThroughTransparency");
        Press("Fire");
        // While the spytacles are on, the weapons and carrying are off. They come back after 1.2
        // s.
        Assert.True(Weapons.isDisabled && PlayerTargetingSystem.instance.carryingDisabled);
        Engine.Run(1.2f);
        Assert.False(Weapons.isDisabled || PlayerTargetingSystem.instance.carryingDisabled);
        Assert.Same(Slot(WeaponType.ShrinkRay), Weapons.CurrentWeapon);

        Engine.Run(1.6f);
        // The see-through value is full about 2.8 s after firing and back to 0 about 3 s later.
        Assert.True(body.GetFloat(seeThrough) >= 1f);
        Engine.Run(3f);
        Assert.Equal(0f, body.GetFloat(seeThrough));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void TeleporterMovesThePlayerToTheMarkedFloorThenCoolsDown()
    {
        Player player = StartLevel();
        Give(WeaponType.Teleporter, 1);
        Select(WeaponType.Teleporter);
        // Unity names instantiated copies with "(Clone)", so a rename of the prefab breaks this
        // lookup.
        Transform marker = ((Teleporter)Slot(WeaponType.Teleporter).gadget).teleporter.transform.Find("TeleportTarget(Clone)");
        LookDown();
        Rewired.ReInput.HoldButton("Fire");
        Engine.Run(0.3f);
        Assert.True(marker.gameObject.activeSelf);
        Vector3 target = marker.position;
        Assert.Equal(0.03f, target.y, 3);
        Rewired.ReInput.ReleaseButton("Fire");
        Engine.Run(0.5f);
        Assert.False(marker.gameObject.activeSelf);
        Assert.True(Vector3.Distance(target, player.transform.position) < 0.05f);

        // The same press during the cooldown shows no marker and moves her nowhere.
        Rewired.ReInput.HoldButton("Fire");
        Engine.Run(0.3f);
        Assert.False(marker.gameObject.activeSelf);
        Rewired.ReInput.ReleaseButton("Fire");
        Engine.Run(0.5f);
        Assert.True(Vector3.Distance(target, player.transform.position) < 0.05f);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void TheSimpleTeleporterAimedAtTheSeatsStopsBeforeThem()
    {
        Player player = StartLevel();
        player.transform.position = new Vector3(-6, 0, 0); // facing the row of seats, whose front is 5.75 m ahead
        var eye = new GameObject("Teleporter");
        // Components added to an inactive object wake only when it is switched on. So the fields
        // below are set before the teleporter first runs.
        eye.SetActive(false);
        eye.transform.SetParent(player.normalCamera.transform, false);
        var teleporter = eye.AddComponent<PlayerTeleporterSimple>();
        teleporter.mainRay = eye.transform;
        teleporter.secondaryRay = Add<Transform>("SecondRay", Vector3.zero, eye.transform);
        teleporter.validTeleportEffectPrefab = Engine.MakePrefab(new GameObject("Valid"));
        teleporter.invalidTeleportEffectPrefab = Engine.MakePrefab(new GameObject("Invalid"));
        // << binds tighter than |, so this is Default plus the Floor layer.
        teleporter.floorAndWallLayer = 1 | 1 << LayerMask.NameToLayer("Floor");
        eye.SetActive(true);
        Input.PressKey(KeyCode.Y);
        Engine.Run(0.5f);
        // She lands at least 4 m ahead and short of the seats' front at 5.75 m.
        Assert.InRange(player.transform.position.z, 4f, 5.75f);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void AnEndlessAmmoBoxComesBackWhenItsGadgetIsEmpty()
    {
        StartLevel();
        // The train's bananas, with their box beside them.
        Weapons bananas = Slot(WeaponType.Banana);
        Transform ammo = GameObject.Find("BananaAmmo").transform;
        GameObject crate = ammo.Find("BananaBox").gameObject;
        AimAt(GameObject.Find("BananaPickup").transform);
        Press("Use");
        Press("Skip Dialogue");
        Assert.True(bananas.isEnabled);
        // Picking up the bananas brings no ammo.
        Assert.Equal(0, bananas.ammo);
        AimAt(ammo);
        Assert.True(crate.activeSelf);

        Press("Use");
        // The box gives 3 and disappears.
        Assert.Equal(3, bananas.ammo);
        Assert.False(crate.activeSelf);
        Select(WeaponType.Banana);
        for (int i = 0; i < 3; i++)
        {
            Press("Fire");
            Engine.Run(1.5f);
        }
        Assert.Equal(0, bananas.ammo);
        // With the bananas empty, the box is back.
        Assert.True(crate.activeSelf);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void AnEndlessAmmoBoxForNoGadgetOfThePlayersIsTakenWithoutErrors()
    {
        // The box is set to no gadget at all.
        StartLevel(() => SetField(GameObject.Find("BananaAmmo").GetComponent<AmmoInfinite>(), "ammoForWeapon", WeaponType.None));
        AimAt(GameObject.Find("BananaAmmo").transform);
        Press("Use");
        Engine.Run(0.5f);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void AHeldStaplerShootsItsStaplesThenIsThrownAway()
    {
        Stapler stapler = null;
        StartLevel(() =>
        {
            stapler = OnShelf<Stapler>("Stapler", "Pickable", new Vector3(0, 1.6f, 1.5f));
            stapler.isUsable = true;
            stapler.ammo = 2;
            stapler.firePos = new GameObject("FirePos").transform;
            stapler.firePos.SetParent(stapler.transform, false);
            stapler.staplePrefab = Engine.MakePrefab(new GameObject("Staple").AddComponent<Rigidbody>()).transform;
        });
        PlayerTargetingSystem hands = PlayerTargetingSystem.instance;
        Engine.Run(0.2f);
        Press("Use");
        Assert.True(hands.carrying);
        // One staple is shown at firePos for each in the stapler's ammo.
        Assert.Equal(2, stapler.firePos.childCount);
        Press("Fire");
        Press("Fire");
        Assert.Equal(0, stapler.ammo);
        Assert.Equal(0, stapler.firePos.childCount);
        Assert.True(hands.carrying);

        // A press with no staples left throws the stapler away, and it can't be used again.
        Press("Fire");
        Assert.False(hands.carrying);
        Assert.False(stapler.isUsable);
        Assert.Empty(Debug.errors);
    }
}
