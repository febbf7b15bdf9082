/*
 * Destroys bodies dropped into a trigger. A puppet is hidden and, if the shredder is not already
 * spinning, counts as a kill, unlocks an achievement, and starts blood, sound and a two-second
 * spin. A shrunken NPC is deactivated and gets the blood and spin but no kill. StopSpin ends the
 * effects and re-arms the shredder.
 */
using UnityEngine;

public class PaperShredder : MonoBehaviour
{
    [Header("Sound Effects")]
    AudioSource audioSource;
    public AudioClip activationSoundEffect;

    public ParticleSystem bloodParticleSystem;
    public Animator shredderAnimator;

    private bool alreadyActivated = false;

    void Awake ()
	{
        audioSource = GetComponent<AudioSource>();
    }

    void OnTriggerEnter(Collider other)
    {
        Puppet puppet = other.transform.root.GetComponent<Puppet>();

        // The root is checked, so a collider anywhere in the puppet's hierarchy counts.
        if (puppet)
        {
            puppet.gameObject.SetActive(false);

            // During the two-second spin, more puppets are still hidden but add no kill and replay
            // no effects.
            if (!alreadyActivated)
            {
                alreadyActivated = true;
                MissionReportTracker.instance.AddKill();

                if (SteamworksManager.Instance) SteamworksManager.Instance.UnlockAchievement("PAPERSHREDDER");

                bloodParticleSystem.Play();

                if (activationSoundEffect)
                {
                    audioSource.clip = activationSoundEffect;
                    audioSource.Play();
                }

                shredderAnimator.SetBool("spin", true);
                Invoke("StopSpin", 2.0f);
            }
        }
        else
        {
            BaseNpcController npc = other.transform.root.GetComponent<BaseNpcController>();

            if (npc && npc.isShrunkenVersion)
            {
                npc.Deactivate();

                if (!alreadyActivated)
                {
                    alreadyActivated = true;
                    bloodParticleSystem.Play();

                    shredderAnimator.SetBool("spin", true);
                    Invoke("StopSpin", 2.0f);
                }
            }
        }
    }

    private void StopSpin()
    {
        bloodParticleSystem.Stop();
        shredderAnimator.SetBool("spin", false);
        alreadyActivated = false;
    }

}
