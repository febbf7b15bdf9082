/*
 * Single-use peel trap. The first trigger entry whose root hierarchy holds a BaseNpcController
 * plays a randomised sound and calls BananaSlip with ragdollDuration. The peel then flattens to
 * 0.025 Y scale and shuts off its trigger and its active flag. Entries without an NPC leave the
 * trap armed.
 */
using UnityEngine;

public class BananaTrap : MonoBehaviour
{
    public Collider trigger;

    [Header("Sound Effects")]
    public AudioClip activationSound;
    AudioSource audioSource;
    public float ragdollDuration = 10;

    bool active = true;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!active)
        {
            return;
        }

        // Searching from the root lets a hit on any child collider, such as a limb, find the NPC
        // controller.
        BaseNpcController npc = other.transform.root.GetComponentInChildren<BaseNpcController>();
        if (!npc)
        {
            return;
        }

        if (activationSound)
        {
            audioSource.volume = Random.Range(0.75f, 1f);
            audioSource.pitch = Random.Range(0.7f, 1.3f);

            audioSource.clip = activationSound;
            audioSource.Play();
        }

        npc.BananaSlip(ragdollDuration);
        transform.localScale = new Vector3(transform.localScale.x, 0.025f, transform.localScale.z);
        trigger.enabled = false;
        active = false;
    }
}
