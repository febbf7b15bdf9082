/*
 * Handles leaning, side-stepping and crouching for the object it sits on, driven by Player through
 * MyUpdate. Each frame it measures free space to each side with sphere casts, scales the lean
 * angle and side-step to that space, and eases the z rotation and local x position toward them.
 * Crouch presses start a coroutine that eases local height, CharacterController height and center
 * between standing and crouched values, and standing up is blocked while something is overhead.
 */
using System.Collections;
using UnityEngine;

public class PlayerExtraMovement : MonoBehaviour
{
    public static PlayerExtraMovement instance;

    public BooleanEvent crouchToggleEvent;

    #region Detection transform pos

    [Header("Detection transform pos")]
    public Transform detectionTransform;

    public float detectionTransformStandingYPos;
    public float detectionTransformCrouchingYPos;

    #endregion

    #region Lean

    [Header("Lean")]
    public float leanAmount = 12;

    public float sideStepDistance = 0.25f;

    float currentLeanAmountLeft;
    float currentLeanAmountRight;

    Vector3 leftSideStepPos;
    Vector3 rightSideStepPos;

    public LayerMask obstacleLayers;

    public float leanSmoothTime = 0.1f;

    public Transform leanCheckRight;
    public Transform leanCheckLeft;

    #endregion

    [Header("Crouch")]
    [System.NonSerialized]
    public bool isCrouching;

    public LayerMask crouchBlockingLayers;
    public float crouchAmount = 1f;
    public float crouchSmoothTime = 0.15f;
    public float crouchHeight = 1f;

    private CharacterController characterController;
    private Vector3 standingPosition;
    private float standingHeight;

    private Vector3 targetRot;
    private float angle;
    private float refVelocityRot;
    private Vector3 refVelocitySidestepPos = Vector3.zero;
    private Vector3 refVelocityPos = Vector3.zero;

    private Coroutine crouch;
    private bool crouchRunning;

    private Vector3 targetSidestepPos;

    private bool uncrouch;


    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Standing height and local position are read once here, so crouch targets are always
        // measured from these start-of-play values.
        characterController = GetComponentInParent<CharacterController>();
        standingHeight = characterController.height;
        standingPosition = transform.localPosition;
    }

    public void MyUpdate()
    {
        // Starts from the current local rotation, so only z changes below.
        targetRot = transform.localEulerAngles;

        CalculateLeaningValues();

        // Holding both lean buttons cancels out to an upright angle of zero. A right lean is a
        // negative z rotation and a left lean a positive one.
        if (InputSystem.instance.playerRewired.GetButton("Lean Right") &&
            !InputSystem.instance.playerRewired.GetButton("Lean Left"))
        {
            angle = -currentLeanAmountRight;
        }
        else if (InputSystem.instance.playerRewired.GetButton("Lean Left") &&
                 !InputSystem.instance.playerRewired.GetButton("Lean Right"))
        {
            angle = currentLeanAmountLeft;
        }
        else
        {
            angle = 0;
        }

        if (InputSystem.instance.playerRewired.GetButtonDown("Crouch"))
        {
            // A press always starts crouching but only stands up when CanUncrouch finds room; a
            // running crouch coroutine is stopped first so two never animate at once.
            if (!isCrouching ||
                (isCrouching && CanUncrouch()))
            {
                if (crouchRunning)
                {
                    StopCoroutine(crouch);
                }

                crouch = StartCoroutine(Crouch());
            }
        }

        //start uncrouch attempt
        if (!GameManager.instance.crouchToggle && InputSystem.instance.playerRewired.GetButtonUp("Crouch"))
        {
            uncrouch = true;
        }

        //if currently crouching and uncrouch is being attempted, wait until it's possible, then update and uncrouch
        if (uncrouch && isCrouching && CanUncrouch())
        {
            uncrouch = false;
            if (crouchRunning)
            {
                StopCoroutine(crouch);
            }

            crouch = StartCoroutine(Crouch());
        }

        // Smoothed with unscaled time, so the lean is unaffected by Time.timeScale.
        if (!Mathf.Approximately(targetRot.z, angle))
        {
            targetRot.z = Mathf.SmoothDampAngle(targetRot.z, angle, ref refVelocityRot,
                leanSmoothTime, float.PositiveInfinity, Time.unscaledDeltaTime);
        }

        targetSidestepPos = Vector3.zero;
        // Keeping the current y leaves vertical motion to the crouch coroutine, so this smoothing
        // only pulls x, and pulls z to zero.
        targetSidestepPos.y = transform.localPosition.y;

        if (angle > 0.01f)
        {
            targetSidestepPos = leftSideStepPos;
        }
        else if (angle < -0.01f)
        {
            targetSidestepPos = rightSideStepPos;
        }

        transform.localPosition = Vector3.SmoothDamp(transform.localPosition, targetSidestepPos,
            ref refVelocitySidestepPos, leanSmoothTime, float.PositiveInfinity, Time.unscaledDeltaTime);

        transform.localEulerAngles = targetRot;
        // The detection transform jumps straight to its crouched or standing height, while the
        // view itself eases.
        detectionTransform.localPosition =
            isCrouching
                ? new Vector3(detectionTransform.localPosition.x, detectionTransformCrouchingYPos,
                    detectionTransform.localPosition.z)
                : new Vector3(detectionTransform.localPosition.x, detectionTransformStandingYPos,
                    detectionTransform.localPosition.z);
    }

    bool CanUncrouch()
    {
        // A shrunken player can always stand.
        if (Player.instance.isShrunken)
        {
            return true;
        }

        // Sweeps a half-radius sphere 1.65 units straight up from the player's position; any hit
        // on crouchBlockingLayers blocks standing.
        float rayDistance = 1.65f;
        if (Physics.SphereCast(Player.instance.position, characterController.radius / 2,
            transform.up, out RaycastHit hit, rayDistance, crouchBlockingLayers,
            QueryTriggerInteraction.Ignore))
        {
            return false;
        }

        return true;
    }

    void CalculateLeaningValues()
    {
        // Casts reach three side-step distances, and the free distance scales lean and side-step
        // linearly; e.g. sideStepDistance 0.25 and leanAmount 12 give a 0.75 cast, and a hit at
        // 0.375 gives a 6-degree lean and a 0.125 side-step.
        float distance = sideStepDistance * 3;

        rightSideStepPos = Vector3.zero;
        rightSideStepPos.y = transform.localPosition.y;

        leftSideStepPos = Vector3.zero;
        leftSideStepPos.y = transform.localPosition.y;

        if (Physics.SphereCast(leanCheckRight.position, 0.3f, leanCheckRight.forward, out RaycastHit hitRight,
            distance,
            obstacleLayers, QueryTriggerInteraction.Ignore))
        {
            currentLeanAmountRight = leanAmount * (hitRight.distance / distance);
            rightSideStepPos.x = sideStepDistance * (hitRight.distance / distance);
        }
        else
        {
            currentLeanAmountRight = leanAmount;
            rightSideStepPos.x = sideStepDistance;
        }

        if (Physics.SphereCast(leanCheckLeft.position, 0.3f, leanCheckLeft.forward, out RaycastHit hitLeft, distance,
            obstacleLayers, QueryTriggerInteraction.Ignore))
        {
            currentLeanAmountLeft = leanAmount * (hitLeft.distance / distance);
            leftSideStepPos.x = -sideStepDistance * (hitLeft.distance / distance);
        }
        else
        {
            currentLeanAmountLeft = leanAmount;
            leftSideStepPos.x = -sideStepDistance;
        }
    }

    IEnumerator Crouch()
    {
        crouchRunning = true;
        // The state flips at the start, so a coroutine stopped midway and then restarted heads
        // back toward the other pose from wherever it is.
        isCrouching = !isCrouching;
        Vector3 centerTarget = characterController.center;
        var targetPos = standingPosition;

        float targetHeight;
        if (isCrouching)
        {
            targetPos.y -= crouchAmount;
            targetHeight = crouchHeight;
        }
        else
        {
            targetHeight = standingHeight;
        }

        crouchToggleEvent.Invoke(isCrouching);

        // Unity's Vector3 inequality is approximate, so the loop ends once the position is within
        // a tiny distance, and the lines after it snap to the exact targets.
        while (transform.localPosition != targetPos)
        {
            // The side-step owns x, so a lean held meanwhile neither stalls nor snaps the crouch.
            targetPos.x = transform.localPosition.x;
            transform.localPosition = Vector3.SmoothDamp(transform.localPosition, targetPos,
                ref refVelocityPos, crouchSmoothTime, float.PositiveInfinity, Time.unscaledDeltaTime);
            characterController.height = Mathf.SmoothDamp(characterController.height,
                targetHeight, ref refVelocityHeight, crouchSmoothTime, float.PositiveInfinity, Time.unscaledDeltaTime);
            // Keeping center.y at half the height keeps the capsule's bottom at the controller's
            // local origin as it resizes.
            centerTarget.y = characterController.height / 2;
            characterController.center = centerTarget;
            yield return null;
        }

        transform.localPosition = targetPos;
        characterController.height = targetHeight;
        centerTarget.y = targetHeight / 2;
        characterController.center = centerTarget;
        crouchRunning = false;
    }

    float refVelocityHeight;
}
