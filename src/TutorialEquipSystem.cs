/*
 * Drives the gadget tutorial. Once GameManager reports initialized, it holsters the player,
 * disables every weapon, locks all five carriage doors, and tells PlayerCanvas that no weapon is
 * held. TutorialEquipItem then calls GadgetEquipped, which unlocks the door matching the equipped
 * gadget name.
 */
using eDmitri.SimpleCarriageDoors;
using UnityEngine;

public class TutorialEquipSystem : MonoBehaviour
{
    public PlayerWeaponSystem playerWeaponSystem;

    [Header("Settings")]
    public float openToiletDoorDelay = 2f;

    [Header("Obj links")]
    public TrainDoorSlide carriageBananaDoor;
    public TrainDoorSlide carriageMineDoor;
    public TrainDoorSlide carriageTeleporterDoor;
    public TrainDoorSlide carriageShrinkRayDoor;
    public TrainDoorSlide carriageToiletDoor;

    private bool initialized = false;

    void Update()
    {
        // Initialize runs exactly once, on the first frame after GameManager.instance.initialized
        // is true.
        if (initialized || GameManager.instance.initialized == false) return;
        Initialize();
        initialized = true;
    }

	void Initialize()
    {
        // Replaces any PlayerWeaponSystem assigned in the Inspector.
        playerWeaponSystem = FindObjectOfType<PlayerWeaponSystem>();
        playerWeaponSystem.Holster(true);
        foreach (var item in playerWeaponSystem.weapons)
        {
            item.isEnabled = false;
        }
        carriageBananaDoor.LockDoor(true,false);
        carriageMineDoor.LockDoor(true,false);
        carriageTeleporterDoor.LockDoor(true,false);
        carriageShrinkRayDoor.LockDoor(true,false);
        carriageToiletDoor.LockDoor(true,false);
        // Sends WeaponType.None so the HUD shows no equipped weapon.
        PlayerCanvas.instance.WeaponChangedEvent(new Weapons{
            weaponType = WeaponType.None
        });
    }


    public void GadgetEquipped(string gadgetName)
    {
        switch (gadgetName)
        {
            case ("Banana"):
                carriageBananaDoor.LockDoor(false,false);
                break;
            case ("Mine"):
                carriageMineDoor.LockDoor(false,false);
                break;
            case ("Teleporter"):
                carriageTeleporterDoor.LockDoor(false,false);
                break;
            // ShrinkRay unlocks two doors: its own and the toilet door. Unlisted names change
            // nothing.
            case ("ShrinkRay"):
                carriageShrinkRayDoor.LockDoor(false,false);
                carriageToiletDoor.LockDoor(false,false);
                break;
            default:
                break;
        }
    }
}
