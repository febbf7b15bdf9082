/*
 * Drives a car the player can take over, in stages. Start freezes physics and hides extra objects;
 * MakeInteractable opens the door and swaps in the highlight shader; Interact moves the player's
 * camera into the car, hides the player and its canvases, and starts a camera lerp that closes the
 * door and unfreezes the rigidbody. Update waits for the game manager before calling Initialize,
 * then turns the steering wheel, handles a held reset and eases trailer turn speed. FixedUpdate
 * applies steering and throttle forces from Rewired input and publishes speed in velocity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class Slavda : MonoBehaviour
{
    [SerializeField] private Renderer[] slavdaBaseRenderers;
    /// <summary>
    /// Filled in Start from the first base renderer so Interact can restore it after the highlight.
    /// </summary>
    private Shader defaultShader;
    [SerializeField] private Shader interactableShader;

    public bool trailerControls;
    public Rigidbody rb;
    public Transform turnForcePos;
    public float speed;
    public float turnSpeed;
    private float currentTurnSpeed;
    public float resetHoldDuration;
    /// <summary>
    /// Smoothing time for both the wheel and the trailer turn speed; Initialize raises it to 0.7 in
    /// trailer mode.
    /// </summary>
    private float steeringSmoothTime = 0.3f;

    public Transform steeringWheel;
    private float steeringWheelAngle;
    public float steeringWheelMaxAngle;
    private float steeringWheelTargetAngle;
    /// <summary>
    /// Rigidbody speed written each physics step; SlavdaMeters reads it to drive its needles.
    /// </summary>
    public float velocity;
    public LayerMask groundCastMask;
    public Transform[] groundCastFront;
    public Transform[] groundCastBack;

    public GameObject[] enableOnInteract;

    [SerializeField] private Transform playerCameraTargetPos;
    [SerializeField] private float cameraToCarLerpTime = 1.0f;

    private Camera playerCamera;
    private Animator animator;

    private float refSteering;
    private float refTurnSpeed;

    private float castTimer;

    public bool inAir;

    private float resetTimer;
    /// <summary>
    /// Stays false until Update sees GameManager ready, and until then Update and FixedUpdate do
    /// nothing else.
    /// </summary>
    public bool Initialized { get; private set; }

    private void Start()
    {
        animator = GetComponent<Animator>();
        // Needs at least one entry in slavdaBaseRenderers; reading material gives that renderer
        // its own material instance.
        defaultShader = slavdaBaseRenderers[0].material.shader;
        
        // Kinematic until LerpCamera finishes, so forces from FixedUpdate do not move the car
        // before then.
        rb.isKinematic = true;

        foreach (GameObject go in enableOnInteract)
        {
            go.SetActive(false);
        }
    }

    void Initialize()
    {
        // Outside trailer mode this stays at full turnSpeed; trailer mode then eases it in Update.
        currentTurnSpeed = turnSpeed;
        if (trailerControls)
        {
            steeringSmoothTime = 0.7f;
        }
        Initialized = true;
    }

    public void MakeInteractable()
    {
        // Needs an InteractableItem on the same object; the shader swap marks the car as usable
        // until Interact restores it.
        animator.SetTrigger("OpenDoor");
        GetComponent<InteractableItem>().interactable = true;

        foreach (Renderer r in slavdaBaseRenderers)
        {
            r.material.shader = interactableShader;
        }
    }

    public void Interact() 
    {
        foreach (Renderer r in slavdaBaseRenderers)
        {
            r.material.shader = defaultShader;
        }
        
        playerCamera = Player.instance.normalCamera;

        // Parenting makes the camera ride with the car; its own children are hidden and the weapon
        // camera is shown instead.
        playerCamera.transform.parent = transform;
        foreach (Transform t in playerCamera.transform)
        {
            t.gameObject.SetActive(false);
        }
        Player.instance.weaponCamera.gameObject.SetActive(true);
        StartCoroutine(LerpCamera());

        // Once reparented, the camera no longer sits under the player object being disabled here.
        Player.instance.gameObject.SetActive(false);
        PlayerCanvas.instance.gameObject.SetActive(false);
        CrosshairCanvas.instance.gameObject.SetActive(false);

        gameObject.tag = "Player";

        // The achievement only unlocks when a Steamworks manager instance exists.
        if (SteamworksManager.Instance) 
        {
            SteamworksManager.Instance.UnlockAchievement("MADMARX");
        }

        foreach (GameObject go in enableOnInteract)
        {
            go.SetActive(true);
        }
    }

    IEnumerator LerpCamera()
    {
        var startPos = playerCamera.transform.localPosition;
        var startRot = playerCamera.transform.localRotation;
        
        // t grows by the frame time over cameraToCarLerpTime, so 1.0 takes about a second; a zero
        // duration makes the step infinite and ends the loop after one frame.
        for (var t = 0.0f; t < 1.0f; t += Time.deltaTime / cameraToCarLerpTime)
        {
            playerCamera.transform.localPosition = Vector3.Lerp(startPos, playerCameraTargetPos.localPosition, t);
            playerCamera.transform.localRotation = Quaternion.Lerp(startRot, playerCameraTargetPos.localRotation, t);
            yield return null;
        }
        // Only after the camera arrives does the door close and physics start, letting FixedUpdate
        // forces move the car.
        animator.SetTrigger("CloseDoor");
        rb.isKinematic = false;
    }

    private void Update() 
    {
        if (!Initialized)
        {
            if (GameManager.instance.initialized)
            {
                Initialize();
            }
            return;
        }

        //Steering wheel
        steeringWheelTargetAngle = steeringWheelMaxAngle * -InputSystem.instance.playerRewired.GetAxis("Move Horizontal");
        // Full right input of 1 with a max angle of 30 gives a target of -30, which SmoothDamp
        // approaches over steeringSmoothTime.
        steeringWheelAngle = Mathf.SmoothDamp(steeringWheelAngle, steeringWheelTargetAngle, ref refSteering, steeringSmoothTime);
        // Only the Z rotation follows input; the X tilt is fixed.
        steeringWheel.localRotation = Quaternion.Euler(30.86f, 0, steeringWheelAngle);

        //Reset
        if (InputSystem.instance.playerRewired.GetButton("Reset Car"))
        {
            // Holding the button counts time; past resetHoldDuration the car is reset and the
            // count restarts, and releasing clears it. Without a ResidenceManager the count keeps
            // rising and nothing resets.
            resetTimer += Time.deltaTime;
            if (resetTimer > resetHoldDuration)
            {
                if (ResidenceManager.instance)
                {
                    ResidenceManager.instance.ResetSlavda();
                    resetTimer = 0;
                    Debug.Log("Reset Slavda!");
                }
            }
        }
        else
        {
            resetTimer = 0;
        }

        //Trailer controls
        if (trailerControls)
        {
            // Beyond a 0.05 dead zone turn speed eases up to turnSpeed, otherwise down to 0, so
            // trailer steering builds only under sustained input.
            if (Mathf.Abs(InputSystem.instance.playerRewired.GetAxis("Move Horizontal")) > 0.05f)
            {
                currentTurnSpeed = Mathf.SmoothDamp(currentTurnSpeed, turnSpeed, ref refTurnSpeed, steeringSmoothTime);
            }
            else
            {
                currentTurnSpeed = Mathf.SmoothDamp(currentTurnSpeed, 0, ref refTurnSpeed, steeringSmoothTime);
            }
        }
    }

    void FixedUpdate() 
    {
        if (!Initialized) return;

        velocity = rb.velocity.magnitude;

        //Forces
        if (velocity > 0.05f)
        {
            // A dot product of zero or less counts as reversing, and the steering force direction
            // is then flipped.
            if (Vector3.Dot(transform.forward, rb.velocity) > 0)
            {
                rb.AddForceAtPosition(transform.right * currentTurnSpeed * InputSystem.instance.playerRewired.GetAxis("Move Horizontal"), turnForcePos.position);
            }
            else
            {
                rb.AddForceAtPosition(transform.right * -currentTurnSpeed * InputSystem.instance.playerRewired.GetAxis("Move Horizontal"), turnForcePos.position);
            }
        }
        
        //Throttle
        if (InputSystem.instance.usingController)
        {
            // Full force applies when pushing forward or already rolling forward; otherwise it is
            // halved, so speed 100 with input -1 while reversing pushes 50 backward.
            if (InputSystem.instance.playerRewired.GetAxis("Throttle") > 0 || Vector3.Dot(transform.forward, rb.velocity) > 0)
            {
                rb.AddForce(transform.forward * speed * InputSystem.instance.playerRewired.GetAxis("Throttle"));
            }
            else
            {
                rb.AddForce(transform.forward * speed/2 * InputSystem.instance.playerRewired.GetAxis("Throttle"));
            }
        }
        else
        {
            if (InputSystem.instance.playerRewired.GetAxis("Move Vertical") > 0 || Vector3.Dot(transform.forward, rb.velocity) > 0)
            {
                rb.AddForce(transform.forward * speed * InputSystem.instance.playerRewired.GetAxis("Move Vertical"));
            }
            else
            {
                rb.AddForce(transform.forward * speed/2 * InputSystem.instance.playerRewired.GetAxis("Move Vertical"));
            }
        }
    }
}
