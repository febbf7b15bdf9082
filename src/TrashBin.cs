/*
 * Disposes of puppets dropped into the bin. Each puppet is hidden, and losing the head scientist
 * is reported to LabsManager when one exists. If the bin is idle, a one-liner plays and the close
 * animation starts.
 */
using UnityEngine;

public class TrashBin : MonoBehaviour
{
    AudioSource audioSource;

    Animator trashBinAnimator;
    bool alreadyActivated = false;

    void Awake ()
	{
        audioSource = GetComponent<AudioSource>();
        trashBinAnimator = GetComponent<Animator>();
    }

    void OnTriggerEnter(Collider other)
    {
        Puppet puppet = other.transform.root.GetComponent<Puppet>();

        if (puppet)
        {
            puppet.gameObject.SetActive(false);

            // This is reported even while the bin is busy and for every head scientist that
            // enters.
            if(puppet.npcType == NpcType.HeadScientist && LabsManager.instance != null)
            {
                LabsManager.instance.LoseHeadScientist();
            }

            // Until AnimationDone clears the flag, more puppets are still hidden but trigger no
            // one-liner or animation.
            if (!alreadyActivated)
            {
                DialogueManager.instance.PlayOneLiner(DialogueManager.instance.GetOneLiner("Audrey", "TrashBin"));
                StartAnimation();
            }

        }
    }

    public void PlayClosingSound()
    {
        audioSource.Play();
    }

    /// <summary>
    /// This is the only place that clears alreadyActivated.
    /// </summary>
    public void AnimationDone()
    {
        alreadyActivated = false;
    }

    public void StartAnimation()
    {
        if (alreadyActivated == false)
        {
            alreadyActivated = true;
            trashBinAnimator.SetTrigger("Close");
        }
    }
}
