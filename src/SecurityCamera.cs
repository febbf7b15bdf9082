/*
 * Sweeps a camera back and forth and fills a detection meter while the player is both inside its
 * trigger cone and not hidden behind blocking layers. A full meter verifies the player's position
 * and raises the alarm through AIDirector. While the alarm is already active, sightings only
 * re-verify the position. The meter is shown on a SpotStatusIndicator every frame.
 */
using UnityEngine;

public class SecurityCamera : MonoBehaviour
{
    //Configurable by designers:
    public Transform cameraObj;
    /// <summary>
    /// Sweep limits are yaw angles in degrees, relative to the camera object's parent.
    /// </summary>
    public float rotMin = -45f;
    public float rotMax = 45f;
    public float rotSpeed = 0.15f;
    public SpotStatusIndicator spotStatusIndicator;
    public LayerMask visionBlockingLayers;

    private Vector3 rotCurrent;
    private bool playerInVisionCone;
    private bool playerVisible;
    private float verifyPercentage;
    /// <summary>
    /// Sweep clock; it advances only while the player is unseen, so the camera freezes while it
    /// watches the player.
    /// </summary>
    private float time;

    private void Start()
    {
        rotCurrent = new Vector3(0f, rotMin, 0f);
    }

    private void Update()
    {
        if (!Player.instance || !AIDirector.instance)
            return;

        //Temporary setup for camera rotation
        float t = Mathf.PingPong(time * rotSpeed, 1f);
        // PingPong takes t from 0 to 1 and back. At rotSpeed 0.15, one pass from rotMin to rotMax
        // takes about 6.7 seconds of unseen time.
        rotCurrent.y = Mathf.Lerp(rotMin, rotMax, t);
        cameraObj.localRotation = Quaternion.Euler(rotCurrent);

        // Being in the cone is not enough; the linecast must also be clear.
        playerVisible = playerInVisionCone && CheckIfPlayerVisible();

        if (playerVisible)
        {
            if (AIDirector.instance.AlarmSystem.AlarmActive)
            {
                AIDirector.instance.AlarmSystem.VerifyPlayerPosition();
            }
            else
            {
                if (GameManager.instance)
                {
                    // A larger multiplier slows detection: at 2, reaching 0.99 from empty takes
                    // about 1.98 seconds.
                    verifyPercentage += Time.deltaTime / GameManager.instance.DifficultySetting.detectionTimeMultiplier;
                }
                else
                {
                    verifyPercentage += 1f * Time.deltaTime;
                }
                
            }
        }
        else
        {
            // While unseen, the meter drains at 1 per second.
            verifyPercentage -= 1f * Time.deltaTime;
            time += 1f * Time.deltaTime;
        }

        // Reaching 0.99 rather than exactly 1 avoids depending on float accumulation landing on
        // the clamp limit.
        if (AIDirector.instance && verifyPercentage >= 0.99f)
        {
            AIDirector.instance.AlarmSystem.VerifyPlayerPosition();
            AIDirector.instance.AlarmSystem.Alert();
        }

        // An active alarm holds the meter at zero, including right after this camera raises it.
        if (AIDirector.instance.AlarmSystem.AlarmActive)
        {
            verifyPercentage = 0f;
        }

        // Clamping keeps the meter between 0 and 1, so a long drain cannot push it below zero.
        verifyPercentage = Mathf.Clamp01(verifyPercentage);
        spotStatusIndicator.SetStatusPercentage(verifyPercentage);
    }

    private bool CheckIfPlayerVisible()
    {
        // Linecast returns true when any collider on the blocking layers lies between camera and
        // player, and negating it gives visibility.
        return !Physics.Linecast(cameraObj.position,
        Player.instance.centerOfBodyTransform.position, visionBlockingLayers);
    }

    /// <summary>
    /// Only the player's colliders (those under the root tagged Player) flip the flag.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        // Checking the root lets any child collider of the player count.
        if (other.transform.root.CompareTag("Player"))
            playerInVisionCone = true;
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.transform.root.CompareTag("Player"))
            playerInVisionCone = false;
    }
}
