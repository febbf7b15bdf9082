/*
 * Fills a detection meter while the player stands in this soldier's trigger and drains it after
 * they leave, showing it on the spot indicator. Entering and leaving the trigger toggles the halt
 * animation, and entering plays a random halt line. Once the meter nears full, border detection is
 * reported a single time.
 */
using UnityEngine;

public class BorderSoldier : MonoBehaviour
{
    public AudioClip[] voiceLinesHalt = default;
    public AudioSource audioSource = default;

    public SpotStatusIndicator spotStatusIndicator = default;

    public float detectionTime = 3f;

    private Animator animator;

    private bool playerInTrigger;
    private int playerLayer;

    private bool detected;
    private float verifyPercentage;

    private void Start()
    {
        playerLayer = LayerMask.NameToLayer("Player");
        animator = GetComponent<Animator>();
    }
    private void Update()
    {
        if (!Player.instance)
            return;
        if (playerInTrigger)
        {
            // Fill rate scales with detectionTime: at 3 s the meter gains a third per second and
            // passes 0.99 after about 2.97 s.
            verifyPercentage += Time.deltaTime / detectionTime;
        }
        else
        {
            // Draining ignores detectionTime and empties one full meter per second.
            verifyPercentage -= Time.deltaTime;
        }

        if (!detected && verifyPercentage >= 0.99f)
        {
            // detected is set only when the manager exists, so without one this check repeats
            // every frame.
            if (QuaternionManager.instance)
            {
                detected = true;
                QuaternionManager.instance.DetectedOnBorder();
            }
        }

        verifyPercentage = Mathf.Clamp01(verifyPercentage);
        spotStatusIndicator.SetStatusPercentage(verifyPercentage);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == playerLayer)
        {
            playerInTrigger = true;
            animator.SetBool(AnimationInfo.HALT, true);
            audioSource.PlayOneShot(voiceLinesHalt[Random.Range(0, voiceLinesHalt.Length)]);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == playerLayer)
        {
            animator.SetBool(AnimationInfo.HALT, false);
            playerInTrigger = false;
        }
    }
}
