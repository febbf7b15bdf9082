/*
 * Display object for a hidden collectible that is active only once it has been unlocked, the
 * reverse of the pickup.
 */
using UnityEngine;

public class Collectible : InteractableItem
{
    [Header("Collectible")]
    [SerializeField]
    private HiddenCollectible hiddenCollectible;

    private void Awake()
    {
        gameObject.SetActive(CollectibleSerialization.CheckIfCollectibleUnlocked(hiddenCollectible));
    }

    public override void Toggle()
    {
        base.Toggle();
    }
}
