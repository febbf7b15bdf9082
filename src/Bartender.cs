/*
 * Drives the bartender's face through blend shapes on its skinned mesh. Start allocates the sample
 * buffer and launches an endless Blink coroutine that pulses blend shape 5. StartTalkLoop and
 * StartTalkLoop2 launch talk coroutines that move blend shapes 0 and 3 with the loudness of the
 * shared dialogue audio source. AnalyzeSound turns the latest output samples into rmsValue, which
 * the talk loops smooth each frame and zero when a phase ends.
 */
using System.Collections;
using UnityEngine;

public class Bartender : InteractableItem
{
    public float talkDuration1;
    public float talkDelay;
    public float talkDuration2;
    public float talkDuration3;

    public SkinnedMeshRenderer skinnedMeshRenderer;
    float rmsValue;
    float[] samples;
    /// <summary>
    /// GetOutputData fills as many samples as the array holds, and the RMS loop reads exactly
    /// sampleCount of them, so the buffer size and this count must stay equal.
    /// </summary>
    int sampleCount = 1024; // array size

    private void Start()
    {
        samples = new float[sampleCount];
        StartCoroutine("Blink");
    }

    void AnalyzeSound()
    {
        DialogueManager.instance.AudioSource.GetOutputData(samples, 0);

        // Get the root mean square value of data from audio source
        float sum = 0f;

        for (int i = 0; i < sampleCount; i++)
        {
            sum += samples[i] * samples[i];
        }

        // Example: if every sample is 0.01, sum is 1024 × 0.0001 = 0.1024, the mean is 0.0001, the
        // root is 0.01 and rmsValue becomes 10.
        rmsValue = Mathf.Sqrt(sum / sampleCount) * 1000;
    }

    IEnumerator Blink()
    {
        while(true)
        {
            float t = 0f;
            // Each cycle waits 5 seconds, then ramps the weight from 0 to 100 and back at ten
            // times frame speed, about 0.1 seconds each way.
            while (t < 5f)
            {
                yield return null;
                t += Time.deltaTime;
            }

            t = 0f;
            while(t < 1f)
            {
                skinnedMeshRenderer.SetBlendShapeWeight(5, t * 100f);
                yield return null;
                t += Time.deltaTime * 10f;
            }

            t = 1f;
            while (t > 0f)
            {
                skinnedMeshRenderer.SetBlendShapeWeight(5, t * 100f);
                yield return null;
                t -= Time.deltaTime * 10f;
            }

            // The down-ramp writes its last value before t drops below zero, so this reset leaves
            // the weight exactly at 0.
            skinnedMeshRenderer.SetBlendShapeWeight(5, 0f);
        }
    }

    public void StartTalkLoop()
    {
        StartCoroutine("Talk");
    }

    public void StartTalkLoop2()
    {
        StartCoroutine("Talk2");
    }

    IEnumerator Talk()
    {
        float mouthBlend = 0f;

        float t = 0f;
        while(t < talkDuration1)
        {
            AnalyzeSound();

            // Each frame moves a fraction deltaTime × 5 of the gap, about 8% at 60 fps, so the
            // mouth follows loudness smoothly instead of jumping.
            mouthBlend = Mathf.Lerp(mouthBlend, rmsValue, Time.deltaTime * 5f);

            skinnedMeshRenderer.SetBlendShapeWeight(0, mouthBlend);
            skinnedMeshRenderer.SetBlendShapeWeight(3, mouthBlend);
            yield return null;
            t += Time.deltaTime;
        }
        skinnedMeshRenderer.SetBlendShapeWeight(0, 0f);
        skinnedMeshRenderer.SetBlendShapeWeight(3, 0f);

        t = 0f;
        while (t < talkDelay)
        {
            yield return null;
            t += Time.deltaTime;
        }

        // Restarting from zero makes the second phase open from closed rather than from the first
        // phase's last value.
        mouthBlend = 0f;

        t = 0f;
        while (t < talkDuration2)
        {
            AnalyzeSound();

            mouthBlend = Mathf.Lerp(mouthBlend, rmsValue, Time.deltaTime * 5f);

            skinnedMeshRenderer.SetBlendShapeWeight(0, mouthBlend);
            skinnedMeshRenderer.SetBlendShapeWeight(3, mouthBlend);
            yield return null;
            t += Time.deltaTime;
        }
        skinnedMeshRenderer.SetBlendShapeWeight(0, 0f);
        skinnedMeshRenderer.SetBlendShapeWeight(3, 0f);
    }

    IEnumerator Talk2()
    {
        float mouthBlend = 0f;

        float t = 0f;
        while (t < talkDuration3)
        {
            AnalyzeSound();

            mouthBlend = Mathf.Lerp(mouthBlend, rmsValue, Time.deltaTime * 5f);

            skinnedMeshRenderer.SetBlendShapeWeight(0, mouthBlend);
            skinnedMeshRenderer.SetBlendShapeWeight(3, mouthBlend);
            yield return null;
            t += Time.deltaTime;
        }
        skinnedMeshRenderer.SetBlendShapeWeight(0, 0f);
        skinnedMeshRenderer.SetBlendShapeWeight(3, 0f);
    }
}
