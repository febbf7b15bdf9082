/*
 * Puts the head scientist NPC in a hamster-wheel cage. The first collider on layer 18 whose root
 * has a Puppet of type HeadScientist hides that puppet and shows the caged figure. It then spins
 * the wheel, closes the door, plays the effect and unlocks the lab exit. Dialogue, an achievement,
 * an objective, a collectible and a PlayerPrefs flag are recorded, and then a quick save runs.
 * SetFilledWithEierkopf restores the same look and exit without the one-time rewards.
 */
using UnityEngine;

public class HamsterCage : MonoBehaviour
{
    [SerializeField] private Collider trigger;
    [SerializeField] private Transform eierkopfHamster;
    [SerializeField] private Rotator hamsterWheelRotator;
    [SerializeField] private Animator animator;
    [SerializeField] private GameObject vfx;

    private void Start()
    {
        hamsterWheelRotator.enabled = false;
        // Cleared on every load; filling the cage, or restoring it filled, sets it to 1.
        PlayerPrefs.SetInt("EierkopfInHamsterWheel", 0);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer != 18)
            return;

        var puppet = other.transform.root.GetComponent<Puppet>();
        if (puppet == null || puppet.npcType != NpcType.HeadScientist)
            return;
        
        // Turning the trigger off first makes sure the capture runs only once.
        trigger.enabled = false;
        puppet.gameObject.SetActive(false);
        
        eierkopfHamster.gameObject.SetActive(true);
        hamsterWheelRotator.enabled = true;
        animator.SetTrigger("CloseDoor");
        vfx.SetActive(true);
        LabsManager.instance.GiveExitLabs();
        if (DialogueManager.instance)
            DialogueManager.instance.PlayDialogue("labs.headscientist_hamsterwheel", true);
        if (SteamworksManager.Instance)
        {
            SteamworksManager.Instance.UnlockAchievement("KIDNAP_COMPLETE");
        }
        ObjectiveSystem.instance.CompleteFakeObjective("labs.eierkopf_hamster");
        CollectibleSerialization.UnlockStoryCollectible(StoryCollectible.EierkopfCage);
        PlayerPrefs.SetInt("EierkopfInHamsterWheel", 1);
        
        GameManager.instance.SaveQuickSave();
    }

    /// <summary>
    /// Repeats the visible state and the exit unlock from a capture, but skips dialogue,
    /// achievement, objective, collectible and saving.
    /// </summary>
    public void SetFilledWithEierkopf()
    {
        trigger.enabled = false;
        eierkopfHamster.gameObject.SetActive(true);
        hamsterWheelRotator.enabled = true;
        animator.SetTrigger("CloseDoor");
        vfx.SetActive(true);
        LabsManager.instance.GiveExitLabs();
        PlayerPrefs.SetInt("EierkopfInHamsterWheel", 1);
    }
}
