/*
 * Moves the player's CharacterController each time Player calls MyUpdate. A linecast sets
 * grounding, input picks the speed and horizontal velocity, and ySpeed carries jumps and gravity.
 * It also sets moving and running and drives footstep and landing sounds.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    public float antiBumbFactor;

    public bool IsGrounded { get; private set; }

    private CharacterController controller;

    [System.NonSerialized]
    public bool moving;

    [System.NonSerialized]
    public bool running;

    [SerializeField]
    private LayerMask groundCheckLayers;

    [SerializeField]
    private Transform groundCheckPos;

    [SerializeField]
    private Transform groundCheckPos2;

    [Header("Debug")]
    [Sirenix.OdinInspector.ReadOnly]
    public float movementMagnitude;

    [Sirenix.OdinInspector.ReadOnly]
    public bool playerGrounded;

    private RaycastHit hit;

    #region Movement Options

    public float speed = 5;
    public float crouchSpeed = 3;
    public float runSpeed = 12;

    public float shrunkenSpeedMultiplier = 0.3f;

    public float jumpVelocity = 8f;
    public float gravity = 20f;

    #endregion

    private bool waitingForLanding = false;
    private float currentSpeed;

    private float ySpeed;


    void Awake()
    {
        controller = GetComponent<CharacterController>();
    }

    public void MyUpdate()
    {
        IsGrounded = GroundCheck();
        Movement();
    }

    private bool GroundCheck()
    {
        // Grounded means something on groundCheckLayers lies on the line between the two check
        // points; triggers are ignored.
        return Physics.Linecast(groundCheckPos.position, groundCheckPos2.position, groundCheckLayers, QueryTriggerInteraction.Ignore);
    }

    void Movement()
    {
        Vector3 vel = Vector3.zero;

        // Holding either lean button sets speed to zero, so the player stands still while leaning.
        if (InputSystem.instance.playerRewired.GetButton("Lean Right") ||
            InputSystem.instance.playerRewired.GetButton("Lean Left"))
        {
            running = false;
            currentSpeed = 0;
        }
        else if (PlayerExtraMovement.instance.isCrouching)
        {
            running = false;
            currentSpeed = crouchSpeed;
        }
        else
        {
            if (InputSystem.instance.playerRewired.GetButton("Sprint"))
            {
                running = true;
                currentSpeed = runSpeed;
            }
            else
            {
                running = false;
                currentSpeed = speed;
            }
        }

        // shrunken == less control
        if (Player.instance.isShrunken)
        {
            // Applied after the gait speed is chosen; e.g. running at 12 with 0.3 gives 3.6.
            currentSpeed = currentSpeed * shrunkenSpeedMultiplier;
        }

        if (InputSystem.instance.playerRewired.GetAxisRaw("Move Horizontal") != 0 ||
            InputSystem.instance.playerRewired.GetAxisRaw("Move Vertical") != 0)
        {
            moving = true;
            // The -antiBumbFactor y adds a downward push, and the clamp keeps diagonal input from
            // being faster; e.g. with antiBumbFactor 0, (1, 0, 1) becomes about (0.71, 0, 0.71).
            vel = new Vector3(InputSystem.instance.playerRewired.GetAxis("Move Horizontal"), -antiBumbFactor,
                InputSystem.instance.playerRewired.GetAxis("Move Vertical"));

            vel = Vector3.ClampMagnitude(vel, 1);

            vel = transform.TransformDirection(vel);

            vel *= currentSpeed;
        }
        else
        {
            moving = false;
            running = false;
        }

        //check for landing, play sound
        if (waitingForLanding && IsGrounded)
        {
            Player.instance.playerFootsteps.PlayLandingSound();
            waitingForLanding = false;
        }

        if (IsGrounded && InputSystem.instance.playerRewired.GetButtonDown("Jump"))
        {
            // Shrunken jumps start at half the velocity, matching the halved gravity below.
            ySpeed = Player.instance.isShrunken ? jumpVelocity / 2f : jumpVelocity;
        }
        else if (!IsGrounded)
        {
            // Taken off each airborne frame; it is assigned to vel.y below, so a positive gravity
            // pulls the player down.
            ySpeed -= Player.instance.isShrunken ? gravity / 2 * Time.unscaledDeltaTime : gravity * Time.unscaledDeltaTime;
            waitingForLanding = true;
        }
        else
        {
            // On the ground, leftover downward speed is cleared to zero, while a positive speed
            // from a jump is kept.
            ySpeed = Mathf.Clamp(ySpeed, 0, Mathf.Infinity);
        }

        // When rising or airborne, ySpeed replaces the y velocity; otherwise the near-zero ySpeed
        // is added, keeping the antiBumbFactor push.
        if (ySpeed > 0.01f ||
            !IsGrounded)
        {
            vel.y = ySpeed;
        }
        else
        {
            vel.y += ySpeed;
        }

        movementMagnitude = vel.magnitude;
        playerGrounded = IsGrounded;

        controller.Move(vel * Time.unscaledDeltaTime);

        // Crouching is inferred from the chosen speed equalling crouchSpeed.
        Player.instance.playerFootsteps.MyUpdate(moving, running, Mathf.Approximately(currentSpeed, crouchSpeed));
    }
}
