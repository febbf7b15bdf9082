/*
 * Runs a laser tripwire. While the trap is active, each laser casts a ray from its emitter every
 * frame, draws its line to the hit point, and raises the alarm when the hit belongs to the player.
 * A trigger volume switches every laser off while anything is inside it. After the last collider
 * leaves, the lasers switch back on once reactivateDelay has passed.
 */
using UnityEngine;

[System.Serializable]
public class LaserAlarmTrapLaser
{
    public Transform emitter, receiver;
    public LineRenderer lineRenderer;
}

public class LaserAlarmTrap : MonoBehaviour
{
    public LayerMask raycastLayers;

    [SerializeField] LaserAlarmTrapLaser[] laserAlarmTrapLasers;

    /// <summary>
    /// This counts every collider inside the trigger, whatever it is.
    /// </summary>
    int agentsInTrigger = 0;

    [SerializeField] float reactivateDelay;
    float reactivateTimer;
    bool reactivateLaser = false;

    bool isActive = true;
    bool IsActive
    {
        get { return isActive; }

        set
        {
            if (isActive && !value)
            {
            }
            else if (!isActive && value)
            {
            }

            isActive = value;

            UpdateLasers();
        }
    }

    void Start()
    {
        UpdateLasers();
    }

    void Update()
    {
        if (reactivateLaser)
        {
            reactivateTimer -= Time.deltaTime;

            if (reactivateTimer < 0)
            {
                IsActive = true;
            }
        }

        if (!isActive)
            return;

        RaycastHit hit;

        foreach (LaserAlarmTrapLaser laserAlarmTrapLaser in laserAlarmTrapLasers)
        {
            // The ray reaches up to 100 units and ignores trigger colliders. If it misses, the
            // line keeps its previous endpoints.
            if (Physics.Raycast(laserAlarmTrapLaser.emitter.position, laserAlarmTrapLaser.emitter.forward, out hit, 100, raycastLayers, QueryTriggerInteraction.Ignore))
            {
                // The check uses the hit's root tag, so any child collider of the player counts.
                // Nothing happens without an AIDirector.
                if (AIDirector.instance && hit.transform.root.CompareTag("Player"))
                {
                    AIDirector.instance.AlarmSystem.VerifyPlayerPosition();
                    AIDirector.instance.AlarmSystem.Alert();
                }

                laserAlarmTrapLaser.lineRenderer.SetPosition(0, laserAlarmTrapLaser.emitter.position);
                laserAlarmTrapLaser.lineRenderer.SetPosition(1, hit.point);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        agentsInTrigger++;
        reactivateLaser = false;

        // Only the first collider to enter switches the lasers off. Any entry also cancels a
        // pending reactivation.
        if (agentsInTrigger == 1)
        {
            IsActive = false;
        }
    }

    void OnTriggerExit(Collider other)
    {
        agentsInTrigger--;

        // Only the last collider to leave starts the reactivation countdown.
        if (agentsInTrigger == 0)
        {
            reactivateLaser = true;
            reactivateTimer = reactivateDelay;
        }
    }

    void UpdateLasers()
    {
        foreach (LaserAlarmTrapLaser laserAlarmTrapLaser in laserAlarmTrapLasers)
        {
            laserAlarmTrapLaser.lineRenderer.enabled = isActive;
        }
    }
}
