/*
 * Runs a fire cycle of Idle, spin-up, shooting, spin-down and back to Idle, started by
 * StartFiringSequence. The barrel spins up over windUpDuration and fires a projectile and muzzle
 * flash every fireFreq seconds for the requested duration. It then spins down for the same
 * windUpDuration, and only then is a new sequence accepted.
 */
using UnityEngine;

public class MechBossGatlingGun : MonoBehaviour
{
    private enum GatlingGunState { Idle, StartShooting, Shoot, EndShooting };

    private GatlingGunState currentState;

    [Header("Gatling gun settings")]
    public float windUpDuration;
    public float maxRotationSpeed;
    private float currentRotationSpeed;

    private float shootDuration;
    private float elapsedShootDuration;
    public float fireFreq;
    private float lastShot;

    [Header("Drag from model")]
    public Transform rotatingPart;
    public Transform shootingPoint;

    [Header("Prefabs")]
    public Projectile projectile;
    public GameObject muzzleFlashPrefab;
    private ParticleSystem muzzleFlash;

    public MechBoss MechBoss { get; set; }

    private bool sequenceStarted;
    private float t;

    private void Awake()
    {
        // One muzzle flash is made up front and parented to the shooting point, then replayed for
        // each shot.
        muzzleFlash = Instantiate(muzzleFlashPrefab, shootingPoint.position, shootingPoint.rotation).GetComponent<ParticleSystem>();
        muzzleFlash.transform.parent = shootingPoint;
    }

    private void Update()
    {
        switch (currentState)
        {
            case GatlingGunState.Idle: Idle(); break;
            case GatlingGunState.StartShooting: StartShooting(); break;
            case GatlingGunState.Shoot: Shoot(); break;
            case GatlingGunState.EndShooting: EndShooting(); break;
        }
    }

    private void Idle()
    {
        Rotate();
        if (!sequenceStarted)
            return;
        currentState = GatlingGunState.StartShooting;
    }

    private void StartShooting()
    {
        Rotate();
        // With windUpDuration 2, the spin reaches half of maxRotationSpeed after 1 s.
        t += Time.deltaTime / windUpDuration;
        if (t < 1f)
        {
            currentRotationSpeed = Mathf.Lerp(0f, maxRotationSpeed, t);
        }
        else
        {
            t = 0f;
            currentState = GatlingGunState.Shoot;
        }
    }

    private void Shoot()
    {
        lastShot += Time.deltaTime;
        // At most one shot per frame; a fireFreq of 0.1 gives about 10 shots a second at high
        // frame rates.
        if (lastShot > fireFreq)
        {
            Instantiate(projectile, shootingPoint.position, shootingPoint.rotation);
            // Clearing before Play restarts the flash even if the last one is still running.
            muzzleFlash.Clear();
            muzzleFlash.Play();
            lastShot = 0f;
        }

        elapsedShootDuration += Time.deltaTime;
        if (elapsedShootDuration > shootDuration)
        {
            currentState = GatlingGunState.EndShooting;
            elapsedShootDuration = 0f;
        }
        Rotate();
    }

    private void EndShooting()
    {
        Rotate();
        t += Time.deltaTime / windUpDuration;
        if (t < 1f)
        {
            currentRotationSpeed = Mathf.Lerp(maxRotationSpeed, 0f, t);
        }
        else
        {
            t = 0f;
            // Clearing this flag is what lets the next StartFiringSequence call through.
            sequenceStarted = false;
            currentState = GatlingGunState.Idle;
        }
    }

    private void Rotate()
    {
        rotatingPart.Rotate(Vector3.up * currentRotationSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Calls made during a running sequence are ignored, including their duration.
    /// </summary>
    public void StartFiringSequence(float duration)
    {
        if (sequenceStarted)
            return;
        shootDuration = duration;
        sequenceStarted = true;
    }
}
