/*
 * Animates dashboard needles each frame once the car is initialized: rpm and speed follow
 * Slavda.velocity, fuel drains while forward input is held, fire climbs to a limit, one needle
 * wanders to random targets and one spins constantly. Every needle turns about Z by its negated
 * angle.
 */
using UnityEngine;

public class SlavdaMeters : MonoBehaviour
{
    public Slavda slavda;

    private float rpmAngle;
    public Transform meterRpm;

    private float speedAngle;
    public Transform meterSpeed;

    private float communismAngle;
    public Transform meterCommunism;
    private float fuelAngle = 270;
    public Transform meterFuel;

    private float fireAngle;
    public Transform meterFire;

    private float randomAngle;
    private float randomAngleTarget;
    private float randomTimer;
    public Transform meterRandom;
    private float refRandomAngle;

    private void Start()
    {
        // Next random target comes in 1 to 3 seconds, picked from 0 to 270 degrees.
        randomTimer = 1 + 2*Random.value;
        randomAngleTarget = Random.Range(0f, 270f);
    }

    private void Update() 
    {
        if (!slavda.Initialized) return;

        randomTimer -= Time.deltaTime;
        if (randomTimer < 0)
        {
            randomTimer = 1 + 2*Random.value;
            randomAngleTarget = Random.Range(0f, 270f);
        }

        // Fractional part of velocity/3 times 180: velocity 4.5 gives 0.5, so 90 degrees, and the
        // needle wraps every 3 units of speed.
        rpmAngle = (slavda.velocity/3 - Mathf.Floor(slavda.velocity/3)) * 180;
        meterRpm.localRotation = Quaternion.Euler(0, 0, -rpmAngle);

        speedAngle = slavda.velocity * 53f;
        meterSpeed.localRotation = Quaternion.Euler(0, 0, -speedAngle);

        // Raw input, so only held forward input above 0.05 drains fuel, at one degree per second
        // from 270.
        if (InputSystem.instance.playerRewired.GetAxisRaw("Move Vertical") > 0.05f)
        {
            fuelAngle -= Time.deltaTime;
        }
        meterFuel.localRotation = Quaternion.Euler(0, 0, -fuelAngle);

        // Rises 3 degrees per second and stops at 148, about 49 seconds in.
        fireAngle = Mathf.Clamp(fireAngle + Time.deltaTime*3, 0, 148);
        meterFire.localRotation = Quaternion.Euler(0, 0, -fireAngle);

        randomAngle = Mathf.SmoothDamp(randomAngle, randomAngleTarget, ref refRandomAngle, 0.3f);
        meterRandom.localRotation = Quaternion.Euler(0, 0, -randomAngle);

        // Grows 540 degrees per second, a turn and a half each second.
        communismAngle += Time.deltaTime*540;
        meterCommunism.localRotation = Quaternion.Euler(0, 0, -communismAngle);
    }
}
