/*
 * Slides open an animated panel and untags the object so it stops being interactable. OpenPainting
 * is the live path and also plays a sound. Reload is tied by attribute to the
 * "office.unlock_access_to_server_room" objective and does the same visual work without sound.
 */
using UnityEngine;

public class ManagerComputer : InteractableItem
{
    [SerializeField]
    private Animator animator;
    
	[Header("Sound Effects")]
    public AudioClip activationSound;
    private AudioSource audioSource;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Unlike OpenPainting, this path plays no activation sound.
    /// </summary>
    [ObjectiveCompletionMethod("office.unlock_access_to_server_room")]
    
	private void Reload()
    {
        animator.SetTrigger("SlideOpen");

        //Make sure this item is not interactable anymore
        gameObject.tag = "Untagged";
    }

    public void OpenPainting()
    {
        animator.SetTrigger("SlideOpen");

        //Make sure this item is not interactable anymore
        gameObject.tag = "Untagged";

        // The sound plays only when both the AudioSource and the clip are assigned.
        if (audioSource && activationSound)
        {
            audioSource.clip = activationSound;
            audioSource.Play();
        }   
    }
}
