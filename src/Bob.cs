/*
 * Offsets its object from the local position captured in Awake by a per-axis MathUtility.Sinus bob
 * that follows the player's movement. While the player moves, the working amplitude eases toward
 * bobAmp and running doubles the working rate; when they stop, the amplitude eases to zero.
 */
using UnityEngine;

public class Bob : MonoBehaviour
{
    public float bobOffset;
    public bool randomizeBobOffset;

    [Tooltip("Bobbing amount")] public Vector3 bobAmp = new Vector3(0, 0.1f, 0);

    [Tooltip("Bobbing speed")] public Vector3 bobRate = new Vector3(0, 4f, 0);

    private Transform _transform;
    private Vector3 _offset;

    private Vector3 initialPos = Vector3.zero;

    private PlayerMovement playerMovement;

    private Vector3 tempBobRate;
    private Vector3 tempBobAmp;

    private Vector3 dampVelocity = Vector3.zero;

    private void Awake()
    {
        _transform = transform;
        // A fixed base keeps each frame's offset from stacking on the previous frame's position.
        initialPos = _transform.localPosition;
    }

    void Start()
    {
        playerMovement = FindObjectOfType<PlayerMovement>();
        tempBobRate = bobRate;
        tempBobAmp = bobAmp;
    }

    void OnEnable()
    {
        if (randomizeBobOffset)
        {
            bobOffset = Random.value;
        }
    }

    void Update()
    {
        //movement speed bob adjustment
        //lerp the bob to default amount over time
        if (playerMovement.moving)
        {
            if (playerMovement.running)
            {
                tempBobRate = bobRate * 2;
            }
            else
            {
                tempBobRate = bobRate;
            }

            // SmoothDamp with a 0.3 s smooth time eases the change; dampVelocity carries over
            // between frames and is shared by both branches.
            tempBobAmp = Vector3.SmoothDamp(tempBobAmp, bobAmp, ref dampVelocity, 0.3f);
        }
        else
        {
            tempBobAmp = Vector3.SmoothDamp(tempBobAmp, Vector3.zero, ref dampVelocity, 0.3f);
        }

        //sine wave bob movement
        if (bobRate.x != 0 && bobAmp.x != 0)
        {
            _offset.x = MathUtility.Sinus(tempBobRate.x, tempBobAmp.x, bobOffset);
        }

        if (bobRate.y != 0 && bobAmp.y != 0)
        {
            _offset.y = MathUtility.Sinus(tempBobRate.y, tempBobAmp.y, bobOffset);
        }

        if (bobRate.z != 0 && bobAmp.z != 0)
        {
            _offset.z = MathUtility.Sinus(tempBobRate.z, tempBobAmp.z, bobOffset);
        }

        _transform.localPosition = initialPos + _offset;
    }
}
