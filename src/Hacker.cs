/*
 * Animates a seated character's face: a looping blink, and two timed stretches of lip-sync when
 * the player first touches its trigger. Lip-sync weight comes from the RMS level of the dialogue
 * manager's audio output, and the first touch also reports the hacker as found.
 */
using UnityEngine;

public class Hacker : MonoBehaviour
{
    public Animator animator;

    public float talkDelay1;
    public float talkDuration1;

    public float talkDelay2;
    public float talkDuration2;

    public SkinnedMeshRenderer skinnedMeshRenderer;

    private Collider trigger;
    private float rmsValue;
    private float[] samples;

    private int sampleCount = 1024;

    private void Start()
    {
        samples = new float[sampleCount];
        trigger = GetComponent<Collider>();

        animator.SetTrigger(AnimationInfo.SIT);

        // The coroutine is started by name, so the string must match the method name exactly.
        StartCoroutine("Blink");
    }

    /// <summary>
    /// Reads channel 0 of the dialogue output and scales its RMS level by 1000 into a blend weight;
    /// an RMS of 0.05 gives a weight of 50.
    /// </summary>
    private void AnalyzeSound()
    {
        DialogueManager.instance.AudioSource.GetOutputData(samples, 0);

        float sum = 0f;
        for (int i = 0; i < sampleCount; i++)
        {
            sum += samples[i] * samples[i];
        }
        rmsValue = Mathf.Sqrt(sum / sampleCount) * 1000f;
    }

    private System.Collections.IEnumerator Blink()
    {
        // Each cycle waits 5 s, closes blend shape 3 over 0.1 s, reopens it over 0.1 s and then
        // forces it to 0, since the last step may stop just above zero.
        while (true)
        {
            float t = 0f;
            while (t < 5f)
            {
                yield return null;
                t += Time.deltaTime;
            }

            t = 0f;
            while (t < 1f)
            {
                skinnedMeshRenderer.SetBlendShapeWeight(3, t * 100f);
                yield return null;
                t += Time.deltaTime * 10f;
            }

            t = 1f;
            while (t > 0f)
            {
                skinnedMeshRenderer.SetBlendShapeWeight(3, t * 100f);
                yield return null;
                t -= Time.deltaTime * 10f;
            }
            skinnedMeshRenderer.SetBlendShapeWeight(3, 0f);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        Player myPlayer = other.transform.root.GetComponent<Player>();
        if (!myPlayer)
            return;

        // The trigger is turned off before the manager check, so this runs once even when no
        // manager is present.
        trigger.enabled = false;

        if (QuaternionManager.instance)
        {
            QuaternionManager.instance.CompleteFindHacker();
            StartCoroutine("Talk");
        }
    }

    /// <summary>
    /// Runs delay 1, the worried animation with lip-sync for duration 1, delay 2, then lip-sync for
    /// duration 2, clearing both mouth shapes after each stretch.
    /// </summary>
    private System.Collections.IEnumerator Talk()
    {
        var mouthBlend = 0f;

        float t = 0f;
        while (t < talkDelay1)
        {
            yield return null;
            t += Time.deltaTime;
        }

        animator.SetTrigger(AnimationInfo.WORRIED);
        t = 0f;
        while (t < talkDuration1)
        {
            AnalyzeSound();
            // Easing toward the level at rate 5 smooths frame-to-frame jumps in the audio reading.
            mouthBlend = Mathf.Lerp(mouthBlend, rmsValue, Time.deltaTime * 5f);
            skinnedMeshRenderer.SetBlendShapeWeight(0, mouthBlend);
            skinnedMeshRenderer.SetBlendShapeWeight(1, mouthBlend);
            yield return null;
            t += Time.deltaTime;
        }
        skinnedMeshRenderer.SetBlendShapeWeight(0, 0f);
        skinnedMeshRenderer.SetBlendShapeWeight(1, 0f);

        t = 0f;
        while (t < talkDelay2)
        {
            yield return null;
            t += Time.deltaTime;
        }

        // Starting over at zero makes the second stretch open from a closed mouth.
        mouthBlend = 0f;
        t = 0f;
        while (t < talkDuration2)
        {
            AnalyzeSound();
            mouthBlend = Mathf.Lerp(mouthBlend, rmsValue, Time.deltaTime * 5f);
            skinnedMeshRenderer.SetBlendShapeWeight(0, mouthBlend);
            skinnedMeshRenderer.SetBlendShapeWeight(1, mouthBlend);
            yield return null;
            t += Time.deltaTime;
        }
        skinnedMeshRenderer.SetBlendShapeWeight(0, 0f);
        skinnedMeshRenderer.SetBlendShapeWeight(1, 0f);
    }
}
