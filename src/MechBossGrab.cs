/*
 * Aims a two-pivot arm at Target, with a swinging offset. MechBoss calls MyUpdate each active
 * frame: the swing always runs, and aiming waits until both a target and a player exist.
 */
using UnityEngine;

public class MechBossGrab : MonoBehaviour
{
    public Transform horizontalPivot;
    public Transform verticalPivot;
    public Transform randomXRotationArm;

    private Player player;

    private float wantedXRotation;
    private int swingDirection = 1;

    [SerializeField] private float axisSpeed = 100f;

    public Transform Target { get; set; }

    public MechBoss MechBoss { get; set; }

    public void MyUpdate()
    {
        // The angle swings between about -40 and 20 degrees at axisSpeed/10 degrees per second, 10
        // at the default 100, flipping direction once it passes a limit.
        if (wantedXRotation > 20f || wantedXRotation < -40f)
            swingDirection *= -1;
        wantedXRotation += Time.deltaTime * swingDirection * axisSpeed / 10f;
        randomXRotationArm.localRotation = Quaternion.Euler(wantedXRotation, 0f, 0f);

        if (player == null)
            player = FindObjectOfType<Player>();
        if (Target == null || player == null)
            return;

        // Horizontal
        Vector3 relativePos = Target.position - horizontalPivot.transform.position;
        relativePos.y = 0;
        Quaternion rotation = Quaternion.LookRotation(relativePos);
        // Yaw turns at up to three times axisSpeed, 300 degrees per second by default.
        horizontalPivot.rotation = Quaternion.RotateTowards(horizontalPivot.rotation, rotation, Time.deltaTime * axisSpeed * 3f);

        // Vertical
        var heightDifference = verticalPivot.position.y - Target.position.y;
        var flatDistance = Vector3.Distance(new Vector3(verticalPivot.position.x, Target.position.y, verticalPivot.position.z), Target.position);
        // The angle is positive when the pivot is above the target: 3 units above at a flat
        // distance of 3 gives 45 degrees, so the pivot aims at 135 degrees minus the swing.
        var angle = Mathf.Rad2Deg * Mathf.Atan2(heightDifference, flatDistance);
        Quaternion verticalRotation = Quaternion.Euler(90f + angle - wantedXRotation, 0f, 0f);
        verticalPivot.localRotation = Quaternion.RotateTowards(verticalPivot.localRotation, verticalRotation, Time.deltaTime * axisSpeed);
    }
}
