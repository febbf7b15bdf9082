/*
 * Toilet that an NPC can reserve, exposing the stand position, the rotation and the puppet spawn
 * point. A puppet entering its trigger is deactivated, and a head scientist puppet is also
 * reported to LabsManager. If no flush is running, it then plays a one-liner, adds a kill to the
 * mission report and flushes. Flush fires the animator trigger once and blocks repeats until
 * FlushAnimDone clears the flag.
 */
using UnityEngine;

public class Toilet : MonoBehaviour
{
    [Header("Sound Effects")]
    public AudioSource audioSource;
    public AudioClip flushSoundEffect;
    public AudioClip closingSoundEffect;
    public Animator toiletAnimator;
    private bool alreadyActivated;

    public Transform npcPosition;

    public GameObject censorBox;
    public ToiletStallDoor door;
    public Transform puppetSpawnPoint;

    public BaseNpcController Reserver { get; set; }

    public Vector3 NpcPosition => npcPosition.position;
    public Quaternion NpcRotation => npcPosition.rotation;
    public Vector3 PuppetSpawnPosition => puppetSpawnPoint.position;

    private void OnTriggerEnter(Collider other)
    {
        // The Puppet is looked up on the collider's root object, so any child collider of a puppet
        // counts.
        Puppet puppet = other.transform.root.GetComponent<Puppet>();

        if (puppet)
        {
            puppet.gameObject.SetActive(false);

            if (puppet.npcType == NpcType.HeadScientist && LabsManager.instance)
            {
                LabsManager.instance.LoseHeadScientist();
            }

            // While a flush is running, another puppet is still hidden but adds no kill and plays
            // no line.
            if (!alreadyActivated)
            { 
                DialogueManager.instance.PlayOneLiner(DialogueManager.instance.GetOneLiner("Audrey", "Toilet")); //playing toilet one liner
                MissionReportTracker.instance.AddKill();
                Flush();
            }
        }
    }

    public void PlayClosingSound()
    {
        if (closingSoundEffect)
        {
            audioSource.clip = closingSoundEffect;
            audioSource.Play();
        }
    }

    public void PlayFlushingSound()
    {
        if (flushSoundEffect)
        {
            audioSource.clip = flushSoundEffect;
            audioSource.Play();
        }
    }

    public void FlushAnimDone()
    {
        alreadyActivated = false;  
    }

    public void Flush()
    {
        if (!alreadyActivated)
        {
            alreadyActivated = true;
            toiletAnimator.SetTrigger("Flush");
        }
    }
}
