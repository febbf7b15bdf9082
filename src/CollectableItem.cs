/*
 * Scene pickup for a hidden collectible: it hides itself at load when that collectible is already
 * unlocked, and on interaction plays feedback, records the unlock through CollectibleSerialization
 * and then disables itself.
 */
using UnityEngine;

public class CollectableItem : InteractableItem
{
    [Header("Collectible")]
    [SerializeField]
    private HiddenCollectible hiddenCollectible;
    [SerializeField]
    private AudioClip pickupSound;
    public Material[] materials;

    private void Awake()
    {
        // Inverted check, so the pickup stays only while the collectible is not yet found.
        gameObject.SetActive(!CollectibleSerialization.CheckIfCollectibleUnlocked(hiddenCollectible));
    }

    public override void Toggle()
    {
        base.Toggle();

        AudioSource.PlayClipAtPoint(pickupSound, transform.position, 0.5f);

        DialogueManager.instance.PlayOneLiner(DialogueManager.instance.GetOneLiner("Audrey", "PickupCollectible"));

        CollectibleSerialization.UnlockHiddenCollectible(hiddenCollectible);

        if (SteamworksManager.Instance)
            SteamworksManager.Instance.UnlockAchievement("COLLECTIBLE_FOUND");
        
        gameObject.SetActive(false);
    }
}
