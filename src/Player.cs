/*
 * Sets up and drives the player. Initialize gathers the child systems, restores state from an
 * optional save, wires weapon, crouch and shrink events to the player canvas, and enables control
 * one second later. While initialized, enabled and unpaused, Update runs the child systems in a
 * fixed order through their MyUpdate methods and sends the player back to the last safe position
 * after a fall below y = -70. Shrinking switches between two sets of scale, view-model scale,
 * camera FOV and CharacterController values, either animated over shrinkDuration or snapped when
 * loading a save.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

public class Player : MonoBehaviour, IShrinkable
{
    public bool isDisabled;

    public PlayerHealth playerHealthSystem
    {
        // Returns the cached PlayerHealth, or finds it among the children and caches it if
        // Initialize has not filled it yet.
        get { return playerHealth ?? (playerHealth = GetComponentInChildren<PlayerHealth>()); }
    }

    public bool IsGrounded
    {
        get { return playerMovement.IsGrounded; }
    }

    public Transform[] DetectionTransforms
    {
        get { return detectionTransforms; }
    }

    public Quaternion rotation
    {
        get { return transform.rotation; }
    }

    public Vector3 position
    {
        get { return transform.position; }
    }

    public static Player instance;

    public BooleanEvent playerShrinkEvent;

    public LayerMask unshrinkBlockingLayers;

    public Camera normalCamera;
    public Camera weaponCamera;
    public float fovNormal;
    public float fovShrunken;

    public Transform headTransform;
    public Transform centerOfBodyTransform;

    public float shrinkDuration;
    public Vector3 normalScale;
    public Vector3 shrunkenScale;

    public Vector3 viewModelNormalScale;
    public Vector3 viewModelShrunkenScale;

    [System.NonSerialized]
    public bool shrinkInProgress;

    [System.NonSerialized]
    public bool isShrunken;

    private PostProcessingManager postProcessingManager;
    private CharacterController characterController;

    [System.NonSerialized]
    public PlayerMovement playerMovement;

    private PlayerExtraMovement playerExtraMovement;

    [System.NonSerialized]
    public PlayerWeaponSystem playerWeaponSystem;

    private PlayerTargetingSystem playerTargetingSystem;
    private SmoothMouseLook smoothMouseLook;

    public List<string> floppies;
    public List<int> keycards;

    [System.NonSerialized]
    public PlayerFootsteps playerFootsteps;
    private PlayerTakeDownSystem playerTakeDownSystem;

    [System.NonSerialized]
    public PlayerHealth playerHealth;

    private float defaultStepOffset;
    private float defaultSkinWidth;
    private float defaultMinMoveDistance;

    private Vector3 lastSafePosition;

    [SerializeField]
    private Transform[] detectionTransforms;

    private bool initialized;

    private void Awake()
    {
        // Starts disabled; Initialize re-enables control through EnablePlayer one second later.
        isDisabled = true;
    }

    public void Initialize(Save.SaveData save = null)
    {
        // Stopping coroutines first ends any shrink animation left over from an earlier Initialize
        // before the save state is applied.
        StopAllCoroutines();
        instance = this;
        postProcessingManager = FindObjectOfType<PostProcessingManager>();
        characterController = GetComponent<CharacterController>();
        playerMovement = GetComponentInChildren<PlayerMovement>();
        playerExtraMovement = GetComponentInChildren<PlayerExtraMovement>();
        playerWeaponSystem = GetComponentInChildren<PlayerWeaponSystem>();
        playerTargetingSystem = GetComponentInChildren<PlayerTargetingSystem>();
        smoothMouseLook = GetComponentInChildren<SmoothMouseLook>();
        playerFootsteps = GetComponentInChildren<PlayerFootsteps>();
        playerTakeDownSystem = GetComponentInChildren<PlayerTakeDownSystem>();
        playerHealth = GetComponentInChildren<PlayerHealth>();

        // These starting values are the full-size baseline that the shrink code multiplies by 1 or
        // 0.1.
        defaultStepOffset = characterController.stepOffset;
        defaultSkinWidth = characterController.skinWidth;
        defaultMinMoveDistance = characterController.minMoveDistance;


        if (save != null)
        {
            transform.position = save.player.position;
            transform.rotation = save.player.rotation;

            foreach (var sw in save.player.weapons)
            {
                // Saved weapons are matched to the weapon system by name; unmatched entries are
                // logged and skipped.
                var weapon = playerWeaponSystem.weapons.Where(w => w.name == sw.name).FirstOrDefault();
                if (weapon == null)
                {
                    Debug.LogError("Saved weapon not found in weaponsystem!");
                    continue;
                }

                weapon.isEnabled = sw.isEnabled;
                weapon.ammo = sw.ammo;
            }

            if (save.player.currentWeapon != 6)
            {
                playerWeaponSystem.SetWeapon(save.player.currentWeapon);
            }

            playerHealthSystem.dataForSave = save.player.health;

            floppies = save.player.floppies;
            keycards = save.player.keycards;
            // Snaps straight to the saved size, with no animated transition and no shrink event.
            SetShrink(save.player.shrunken);
        }

        //player directly affects ammo view on playerCanvas
        if (PlayerCanvas.instance)
        {
            playerWeaponSystem.fireEvent.AddListener(PlayerCanvas.instance.AmmoCountUpdateEvent);
            playerWeaponSystem.weaponChangedEvent.AddListener(PlayerCanvas.instance.WeaponChangedEvent);
            playerWeaponSystem.weaponSelectEvent.AddListener(PlayerCanvas.instance.WeaponSelectEvent);
            playerExtraMovement.crouchToggleEvent.AddListener(PlayerCanvas.instance.CrouchToggleEvent);
            playerShrinkEvent.AddListener(PlayerCanvas.instance.PlayerShrinkEvent);

            // Pushes the current ammo once, so the canvas is correct before the first fire event.
            PlayerCanvas.instance.AmmoCountUpdateEvent(playerWeaponSystem.CurrentWeapon);
        }

        lastSafePosition = transform.position;

        Invoke("EnablePlayer", 1f);
        initialized = true;
    }

    private void EnablePlayer()
    {
        isDisabled = false;
    }

    void Update()
    {
        // FOV follows the game setting even before initialization, with the shrunken view 1.2
        // times wider (e.g. 90 becomes 108). It is skipped mid-shrink so the coroutine's lerp is
        // not overwritten.
        if (GameManager.instance && !shrinkInProgress)
        {
            fovNormal = GameManager.instance.fov;
            fovShrunken = GameManager.instance.fov * 1.2f;

            normalCamera.fieldOfView = isShrunken ? fovShrunken : fovNormal;
        }

        if (!initialized)
            return;

        if (isDisabled)
        {
            return;
        }

        if (GameManager.instance.IsPaused)
        {
            return;
        }

        if (VideoTutorialCanvas.instance.TutorialOpen)
            return;

        // Every child system is driven from here, so nothing moves while any of the checks above
        // returns early.
        UpdateComponents();

        // Below y = -70 the player is moved back to the position last stored by SaveLastPosition
        // or Initialize.
        if (transform.position.y < -70)
        {
            ReturnPlayerToLastSafePosition();
        }
    }

    /// <summary>
    /// Runs each child system once per frame in this fixed order, movement first.
    /// </summary>
    void UpdateComponents()
    {
        // Movement Systems
        playerMovement.MyUpdate();
        playerExtraMovement.MyUpdate();
        playerWeaponSystem.MyUpdate();
        playerTargetingSystem.MyUpdate();
        smoothMouseLook.MyUpdate();
        playerTakeDownSystem.MyUpdate(this);
    }

    void SetCorrectPostProcessingProfile()
    {
        if (postProcessingManager == null)
        {
            Debug.LogErrorFormat(postProcessingManager, "Postprocessing manager is null!");
            return;
        }

        // Called before isShrunken flips, so a normal-size player fades to the shrunken profile
        // and a shrunken one back to normal, over the same duration as the scale change.
        postProcessingManager.FadeToNewVolume(shrinkDuration,
            isShrunken ? PostProcessStyle.Normal : PostProcessStyle.Shrunken);
    }

    public bool CanUnshrink()
    {
        // Sweeps a sphere of half the controller's radius upward for the controller's height; any
        // hit on unshrinkBlockingLayers means there is no room to grow.
        if (Physics.SphereCast(transform.position, characterController.radius / 2,
            transform.up, out RaycastHit hit, characterController.height, unshrinkBlockingLayers,
            QueryTriggerInteraction.Ignore))
        {
            print(hit.transform.name);
            return false;
        }

        return true;
    }

    public void OnWasHitWithShrinkRay()
    {
        Shrink();
    }

    public void Shrink()
    {
        shrinkInProgress = true;
        // The event carries the state being moved to, not the current one.
        playerShrinkEvent.Invoke(!isShrunken);
        StartCoroutine(ToggleShrinkCoroutine());
    }

    /// <summary>
    /// Animates toward the opposite of isShrunken, which stays unchanged until the loop ends, so
    /// every frame takes the same branch.
    /// </summary>
    private IEnumerator ToggleShrinkCoroutine()
    {
        float t = 0;

        SetCorrectPostProcessingProfile();

        while (t < 1)
        {
            // t grows by the fraction of shrinkDuration that has passed; e.g. with shrinkDuration
            // 0.5 at 60 fps it gains about 0.033 a frame and finishes in about 30 frames. The last
            // step can overshoot 1, which the Lerp calls clamp.
            t += Time.deltaTime / shrinkDuration;
            if (!isShrunken)
            {
                transform.localScale = Vector3.Lerp(normalScale, shrunkenScale, t);
                foreach (var weapon in playerWeaponSystem.weapons)
                {
                    weapon.viewModel.transform.localScale = Vector3.Lerp(viewModelNormalScale, viewModelShrunkenScale, t);
                }
                normalCamera.fieldOfView = Mathf.Lerp(fovNormal, fovShrunken, t);
                // Step offset, skin width and minimum move distance shrink to a tenth of their
                // defaults alongside the body.
                var controllerScale = Mathf.Lerp(1, 0.1f, t);
                characterController.stepOffset = defaultStepOffset * controllerScale;
                characterController.skinWidth = defaultSkinWidth * controllerScale;
                characterController.minMoveDistance = defaultMinMoveDistance * controllerScale;
            }
            else
            {
                transform.localScale = Vector3.Lerp(shrunkenScale, normalScale, t);
                foreach (var weapon in playerWeaponSystem.weapons)
                {
                    weapon.viewModel.transform.localScale = Vector3.Lerp(viewModelShrunkenScale, viewModelNormalScale, t);
                }
                normalCamera.fieldOfView = Mathf.Lerp(fovShrunken, fovNormal, t);
                var controllerScale = Mathf.Lerp(0.1f, 1, t);
                characterController.stepOffset = defaultStepOffset * controllerScale;
                characterController.skinWidth = defaultSkinWidth * controllerScale;
                characterController.minMoveDistance = defaultMinMoveDistance * controllerScale;
            }
            yield return null;
        }

        isShrunken = !isShrunken;
        shrinkInProgress = false;
    }

    private void SetShrink(bool value)
    {
        // Applies the animation's end state at once and clears any shrink in progress; used when
        // restoring a save.
        isShrunken = value;
        shrinkInProgress = false;

        transform.localScale = isShrunken ? shrunkenScale : normalScale;
        foreach (var weapon in playerWeaponSystem.weapons)
        {
            weapon.viewModel.transform.localScale = isShrunken ? viewModelShrunkenScale : viewModelNormalScale;
        }
        var controllerScale = isShrunken ? 0.1f : 1;
        characterController.stepOffset = defaultStepOffset * controllerScale;
        characterController.skinWidth = defaultSkinWidth * controllerScale;
        characterController.minMoveDistance = defaultMinMoveDistance * controllerScale;
        normalCamera.fieldOfView = isShrunken
            ? fovShrunken
            : fovNormal;
    }

    public void SaveLastPosition()
    {
        lastSafePosition = transform.position;
    }

    public void ReturnPlayerToLastSafePosition()
    {
        // Detaching first stops a former parent from carrying the player away from the restored
        // position.
        transform.parent = null;
        transform.position = lastSafePosition;
    }

    public static void LockPlayerActions(bool locked)
    {
        // Sets flags on the weapon and targeting systems through their static instances, so no
        // Player reference is needed.
        PlayerWeaponSystem.instance.isDisabled = locked;
        PlayerTargetingSystem.instance.carryingDisabled = locked;
    }
}
