/*
 * Drives look-at interaction: MyUpdate handles Use and Fire input, then raycasts from the camera
 * and classifies the aimed-at object by tag and components, setting the crosshair sprite and
 * prompts. OnUse acts on that classification by carrying objects or NPC puppets at carryParent,
 * collecting inventory or ammo, equipping, or toggling interactables. OnFire throws or releases
 * what is held and Drop lets it fall. The carrying flags stop target refresh while something is
 * held, and the shared timer adds a brief pause after each release.
 */
using Rewired;
using UnityEngine;

[System.Serializable]
public class CarryObj {
    public Transform t;
    public GameObject go;
    public Rigidbody rb;
    public PickableItem pickableItem;

    public CarryObj(Transform t, Rigidbody rb) {
        this.t = t;
        this.go = t.gameObject;
        this.rb = rb;
    }
}

public class PlayerTargetingSystem : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened instance is the one other code reaches.
    /// </summary>
    public static PlayerTargetingSystem instance;

    public bool carryingDisabled = false;

    [SerializeField] private Inventory inventory;

    private PlayerWeaponSystem playerWeaponSystem;

    [Header("Misc data")]
    public Transform target;
    public CarryObj objOnHand;
    public ItemType targetItem;
    /// <summary>
    /// carrying covers ordinary objects and carryingNpc an NPC puppet; either one skips the target
    /// raycast in MyUpdate.
    /// </summary>
    public bool carrying;
    public bool carryingNpc;

    [Header("Pickup settings")]
    public Transform playerCamera;
    public LayerMask interactTargetLayers;
    public float interactDistance;
    [SerializeField] public Transform carryParent;
    [SerializeField] private float throwForce;

    [Header("Crosshair settings")]
    [SerializeField] private Sprite crosshairDefault;
    [SerializeField] private Sprite crosshairInteractable;

    /// <summary>
    /// Camera forward in world space, recomputed at the start of each MyUpdate.
    /// </summary>
    private Vector3 dir;
    private RaycastHit hit;

    /// <summary>
    /// Seconds since the last throw, release or drop; the raycast waits until this exceeds
    /// PickupCd, so a just-released object is not targeted again for 0.1 s.
    /// </summary>
    private float timer;
    private const float PickupCd = 0.1f;

    private EquippableItem equippableItem;
    private InteractableItem interactableItem;
    private InventoryItem inventoryItem;
    /// <summary>
    /// Set by the last GetNewTarget or a Restore method; since targeting stops while carrying, it
    /// still refers to the carried item when Drop or OnFire use it.
    /// </summary>
    private PickableItem pickableItem;
    /// <summary>
    /// The real NPC, hidden while its puppet is carried; its group flags are set on pickup and
    /// cleared on release.
    /// </summary>
    public GameObject storedAgent;

    [Header("Sound Effects")]
    public AudioClip pickupSound;
    private AudioSource audioSource;

    private void Awake() {
        // Singleton
        instance = this;

        // GetComponentInParent also searches this object itself before its parents.
        playerWeaponSystem = GetComponentInParent<PlayerWeaponSystem>();
        audioSource = GetComponent<AudioSource>();
    }


    public void MyUpdate() {
        dir = playerCamera.TransformDirection(Vector3.forward);

        // Input is handled before the raycast, so OnUse and OnFire act on the target classified in
        // the previous frame.
        if(InputSystem.instance.playerRewired.GetButtonDown("Use"))
            OnUse();

        if (InputSystem.instance.playerRewired.GetButtonDown("Fire"))
            OnFire();


        timer += Time.deltaTime;

        // Raycast to check for target
        if(!carrying && !carryingNpc && timer > PickupCd && Physics.Raycast(playerCamera.position, dir, out hit, interactDistance, interactTargetLayers)) {
            GetNewTarget();
        }
        else {
            // Reached while carrying, during the cooldown or on a miss; clearing targetItem here
            // makes Use fall to the default case, which drops a carried object.
            target = null;
            targetItem = ItemType.None;
            TogglePrompts();

            if(CrosshairCanvas.instance) CrosshairCanvas.instance.crosshair.sprite = crosshairDefault;
        }
    }

    /// <summary>
    /// Puts p straight into the carried state like the Pickable branch of OnUse, and also sets the
    /// pickableItem field that Drop and OnFire rely on.
    /// </summary>
    public void RestorePickup(PickableItem p) {

        targetItem = ItemType.None;

        objOnHand = new CarryObj(p.transform, p.rb)
        {
            pickableItem = p
        };
        pickableItem = p;
        objOnHand.pickableItem.OnPickup(carryParent);

        carrying = true;
        playerWeaponSystem.Holster(true);
        Debug.Log("restoring pickup");
    }

    /// <summary>
    /// Mirrors the PickableNpc branch of OnUse without the dialogue line; it sets target and
    /// pickableItem itself because OnUse normally gets them from GetNewTarget.
    /// </summary>
    public void RestoreNpc(BaseNpcController npc) {

        target = npc.transform;
        pickableItem = target.GetComponent<PickableItem>();

        storedAgent = target.gameObject;
        // The carried object is a separate puppet looked up by the NPC's type and id; the NPC's
        // own PickableItem receives OnPickup while the puppet's Rigidbody is stored.
        Puppet p = PickedUpNpcManager.instance.GetPuppetByNpcTypeAndId(storedAgent.GetComponent<ShrunkenNpcPickup>().npcType,
                                                                      storedAgent.GetComponent<ShrunkenNpcPickup>().npcId);
        objOnHand = new CarryObj(p.transform, p.rb)
        {
            pickableItem = pickableItem
        };
        objOnHand.pickableItem.OnPickup(carryParent);

        // After OnPickup(carryParent) the puppet's local pose is zeroed, then the puppet is shown
        // and the real NPC hidden.
        p.transform.localPosition = Vector3.zero;
        p.transform.localRotation = Quaternion.identity;
        p.gameObject.SetActive(true);
        storedAgent.SetActive(false);

        storedAgent.GetComponent<BaseNpcController>().group.isHeld = true;

        carryingNpc = true;
    }

    public void OnUse() {
        switch (targetItem) {
            case ItemType.Interactable:
                interactableItem.Toggle();
                break;

            case ItemType.Pickable:
                // Carrying is refused while the player is shrunken or carryingDisabled is set,
                // even though the target was classified a frame earlier.
                if (!Player.instance.isShrunken && !carryingDisabled) {
                    targetItem = ItemType.None;
                    objOnHand = new CarryObj(target, pickableItem.rb)
                    {
                        pickableItem = pickableItem
                    };
                    objOnHand.pickableItem.OnPickup(carryParent);
                    carrying = true;
                    playerWeaponSystem.Holster(true);
                }
                break;

            case ItemType.PickableNpc:
                if(!Player.instance.isShrunken && !carryingDisabled) {
                    targetItem = ItemType.None;

                    storedAgent = target.gameObject;
                    Puppet p = PickedUpNpcManager.instance.GetPuppetByNpcTypeAndId(storedAgent.GetComponent<ShrunkenNpcPickup>().npcType,
                                                           storedAgent.GetComponent<ShrunkenNpcPickup>().npcId);
                    objOnHand = new CarryObj(p.transform, p.rb)
                    {
                        pickableItem = pickableItem
                    };
                    objOnHand.pickableItem.OnPickup(carryParent);

                    p.transform.localPosition = Vector3.zero;
                    p.transform.localRotation = Quaternion.identity;
                    p.gameObject.SetActive(true);
                    storedAgent.SetActive(false);

                    storedAgent.GetComponent<BaseNpcController>().group.isHeld = true;

                    carryingNpc = true;

                    // Play dialogue
                    DialogueManager.instance.PlayOneLiner(DialogueManager.instance.GetOneLiner("Audrey", "PickUpNpc"));
                }
                break;

            case ItemType.Inventory:
                targetItem = ItemType.None;
                // The objective and keycard checks below read components from target after the
                // inventory has taken it.
                inventory.Pickup(target);

                // Play pickup sound if set
                if(audioSource && pickupSound) {
                    audioSource.clip = pickupSound;
                    audioSource.Play();
                }

                ObjectiveItem objectiveItem = target.GetComponent<ObjectiveItem>();
                if(objectiveItem) {
                    ObjectiveSystem.instance.CheckObjectiveInfo(
                        new ObjectiveInfo(objectiveItem.objectiveToComplete, objectiveItem.nextObjectiveId));
                }

                Keycard keycard = target.GetComponent<Keycard>();
                // A valid keycard advances a fixed objective pair, independent of any
                // ObjectiveItem on the same object.
                if(keycard && keycard.isValid) {
                    ObjectiveSystem.instance.CheckObjectiveInfo(
                        new ObjectiveInfo("office.find_correct_keycard", "office.unlock_access_to_vault")
                    );
                }
                break;

            case ItemType.Equippable:
                targetItem = ItemType.None;
                equippableItem.Equip();
                break;

            case ItemType.Ammo:
                targetItem = ItemType.None;
                inventoryItem.OnPickup();
                // Play pickup sound if set
                if(audioSource && pickupSound) {
                    audioSource.clip = pickupSound;
                    audioSource.Play();
                }
                break;

            // Also reached while carrying, because targetItem is cleared each frame then; only
            // ordinary carried objects drop here, so an NPC puppet is released through OnFire.
            default:
                if (carrying) {
                    Drop();
                }
                break;
        }
    }

    /// <summary>
    /// Fire first offers the carried item its own Use and throws only if that returns false; the
    /// carryingNpc branch is checked only when that first condition fails.
    /// </summary>
    private void OnFire() {
        if (carrying && !pickableItem.Use()) {
            carrying = false;
            carryingNpc = false;
            if (objOnHand.pickableItem) {
                objOnHand.pickableItem.OnDrop();
            } else {
                objOnHand.rb.isKinematic = false;
            }
            // carryParent.forward is a unit vector, so the impulse magnitude equals throwForce:
            // with throwForce 10 and a 2 kg body the velocity changes by 5 m/s.
            objOnHand.rb.AddForce(carryParent.forward * throwForce, ForceMode.Impulse);
            playerWeaponSystem.Holster(false);
            timer = 0.0f;
        } else if (carryingNpc) {
            carrying = false;
            carryingNpc = false;
            // Releasing an NPC here only clears its group's isHeld and shouldSpawn flags and the
            // carrying state; the puppet and the hidden NPC are not touched.
            storedAgent.GetComponent<BaseNpcController>().group.isHeld = false;
            storedAgent.GetComponent<BaseNpcController>().group.shouldSpawn = false;
            timer = 0f;
        }
    }

    /// <summary>
    /// Classifies hit by tag, then by the matching component and its flags; targetItem and the
    /// crosshair start at their defaults, so an object failing its checks or with an unlisted tag
    /// stays untargeted.
    /// </summary>
    private void GetNewTarget()
    {
        // Assign new hit
        target = hit.transform;
        targetItem = ItemType.None;

        if (CrosshairCanvas.instance)
            CrosshairCanvas.instance.crosshair.sprite = crosshairDefault;

        // Check for item type
        switch (target.tag) {
            case "Pickable":
                pickableItem = target.GetComponent<PickableItem>();
                if (pickableItem && pickableItem.pickable && !Player.instance.isShrunken && !carryingDisabled) {
                    pickableItem = target.GetComponent<PickableItem>();
                    targetItem = ItemType.Pickable;
                    if (CrosshairCanvas.instance)
                        CrosshairCanvas.instance.crosshair.sprite = crosshairInteractable;
                }
            break;

            case "Interactable":
                interactableItem = target.GetComponent<InteractableItem>();
                // Example: a shrunken player can target Both and Shrunk interactables but not
                // Normal ones, and a full-size player can target Both and Normal but not Shrunk.
                if (interactableItem && interactableItem.interactable
                && (interactableItem.interactState == InteractState.Both || 
                (interactableItem.interactState == InteractState.Normal && !Player.instance.isShrunken) || 
                (interactableItem.interactState == InteractState.Shrunk && Player.instance.isShrunken))) {
                    targetItem = ItemType.Interactable;
                    if (CrosshairCanvas.instance)
                        CrosshairCanvas.instance.crosshair.sprite = crosshairInteractable;
                }
            break;

            case "InventoryItem":
                inventoryItem = target.GetComponent<InventoryItem>();
                if (inventoryItem.interactable) {
                    targetItem = ItemType.Inventory;
                    if (CrosshairCanvas.instance)
                        CrosshairCanvas.instance.crosshair.sprite = crosshairInteractable;
                }
            break;

            case "Equippable":
                equippableItem = target.GetComponent<EquippableItem>();
                // Equippable and Ammo targets are accepted without further checks.
                targetItem = ItemType.Equippable;
                if (CrosshairCanvas.instance)
                    CrosshairCanvas.instance.crosshair.sprite = crosshairInteractable;
            break;

            case "PickableNpc":
                if(!Player.instance.isShrunken && !carryingDisabled) {
                    pickableItem = target.GetComponent<PickableItem>();
                    targetItem = ItemType.PickableNpc;
                    if (CrosshairCanvas.instance)
                        CrosshairCanvas.instance.crosshair.sprite = crosshairInteractable;
                }
            break;

            case "Ammo":
                inventoryItem = target.GetComponent<InventoryItem>();
                targetItem = ItemType.Ammo;
                if (CrosshairCanvas.instance)
                    CrosshairCanvas.instance.crosshair.sprite = crosshairInteractable;
            break;
        }

        TogglePrompts();
    }

    /// <summary>
    /// Unlike a throw, no force is added, so the object falls from the hand; the cooldown restarts
    /// as after a throw.
    /// </summary>
    public void Drop() {
        pickableItem.OnDrop();
        objOnHand.rb.isKinematic = false;
        carrying = false;
        carryingNpc = false;

        playerWeaponSystem.Holster(false);
        timer = 0.0f;
    }

    /// <summary>
    /// Maps targetItem to the matching prompt, with None hiding them all; does nothing when no
    /// PlayerTargetingCanvas exists.
    /// </summary>
    private void TogglePrompts() {
        if (!PlayerTargetingCanvas.instance)
            return;

        switch (targetItem) {
            case ItemType.Interactable:
                PlayerTargetingCanvas.instance.ShowPrompt(InputAction.Interact, true);
            break;

            case ItemType.Pickable:
            case ItemType.Inventory:
            case ItemType.PickableNpc:
            case ItemType.Ammo:
                PlayerTargetingCanvas.instance.ShowPrompt(InputAction.Pickup, true);
            break;

            case ItemType.Equippable:
                PlayerTargetingCanvas.instance.ShowPrompt(InputAction.Equip, true);
            break;

            default:
                PlayerTargetingCanvas.instance.HidePrompts();
            break;
        }
    }

}
