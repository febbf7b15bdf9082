/*
 * Plays a shrink or unshrink effect by enabling one silhouette picked at random and scaling it
 * between the two sizes over effectDuration. Only Shrink plays a sound.
 */
using UnityEngine;

public class ShrinkEffect : MonoBehaviour
{
    public float effectDuration = 0.5f;
    public LerpScale[] silhouettes;
    public Vector3 normalScale;
    public Vector3 shrunkenScale;
    [Header("Sound Effects")]
    public AudioClip shrinkSoundEffect;
    private AudioSource audioSource;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void Shrink()
    {
        if(audioSource && shrinkSoundEffect)
        {
            audioSource.clip = shrinkSoundEffect;
            audioSource.Play();
        }

        // Integer Random.Range excludes the maximum, so every index can be picked; an empty array
        // throws.
        int rnd = Random.Range(0, silhouettes.Length);
        silhouettes[rnd].gameObject.SetActive(true);
        silhouettes[rnd].Activate(normalScale, shrunkenScale, effectDuration);
    }

    public void Unshrink()
    {
        int rnd = Random.Range(0, silhouettes.Length);
        silhouettes[rnd].gameObject.SetActive(true);
        silhouettes[rnd].Activate(shrunkenScale, normalScale, effectDuration);
    }
}
