/*
 * Drives two mouth blend shapes from how loud the playing audio is, and replays the clip after a
 * random wait. The mouth follows loudness sampled from the clip at intervals, and touching the
 * player's layer sends the game back to a checkpoint.
 */
using UnityEngine;

public class ConductorKnocking : MonoBehaviour
{
    public AudioSource audioSource = default;
    public SkinnedMeshRenderer meshRenderer = default;

    private float talk1;
    private float talk2;

    private const int sampleDataLength = 1024;
    private const float updateStep = 0.066f;

    private readonly float[] clipSampleData = new float[sampleDataLength];

    private float clipLoudness;
    private float currentUpdateTime;

    private int playerLayer;

    /// <summary>
    /// The first play comes after 5 s; later ones are spaced 7.5 to 15 s apart.
    /// </summary>
    private float playClipTimer = 5f;

    private void Awake()
    {
        playerLayer = LayerMask.NameToLayer("Player");
    }

    private void Update()
    {
        if (audioSource.isPlaying)
        {
            currentUpdateTime += Time.deltaTime;
            // Sampling every 0.066 s gives about 15 loudness readings a second instead of one per
            // frame.
            if (currentUpdateTime >= updateStep)
            {
                currentUpdateTime = 0f;
                // Reads 1024 samples starting at the current playback position, then averages
                // their absolute values; for example, a constant amplitude of 0.01 gives a
                // loudness of 0.01.
                audioSource.clip.GetData(clipSampleData, audioSource.timeSamples);
                clipLoudness = 0f;
                for (int i = 0; i < sampleDataLength; i++)
                {
                    clipLoudness += Mathf.Abs(clipSampleData[i]);
                }
                clipLoudness /= sampleDataLength;
            }
        }
        else
        {
            clipLoudness = 0f;
        }

        // Above this loudness the weights chase a new random target every frame, which makes the
        // mouth flutter; below it they ease shut twice as fast.
        if (clipLoudness > 0.005f)
        {
            talk1 = Mathf.Lerp(talk1, Random.Range(10f, 75f), Time.deltaTime * 5f);
            talk2 = Mathf.Lerp(talk2, Random.Range(10f, 50f), Time.deltaTime * 5f);
        }
        else
        {
            talk1 = Mathf.Lerp(talk1, 0f, Time.deltaTime * 10f);
            talk2 = Mathf.Lerp(talk2, 0f, Time.deltaTime * 10f);
        }

        meshRenderer.SetBlendShapeWeight(0, talk1);
        meshRenderer.SetBlendShapeWeight(1, talk2);

        playClipTimer -= Time.deltaTime;
        if (playClipTimer < 0f)
        {
            playClipTimer = Random.Range(7.5f, 15f);
            audioSource.Play();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == playerLayer)
        {
            TrainManager.instance.BackToCheckpoint();
        }
    }
}
