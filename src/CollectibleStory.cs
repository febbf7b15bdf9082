/*
 * Story collectible display that is active only after its story collectible is unlocked;
 * interaction defers entirely to InteractableItem.
 */
using UnityEngine;

public class CollectibleStory : InteractableItem
{
    [Header("Collectible")]
    [SerializeField]
    private StoryCollectible storyCollectible;

    private void Awake()
    {
        gameObject.SetActive(CollectibleSerialization.CheckIfCollectibleUnlocked(storyCollectible));
    }

    public override void Toggle()
    {
        base.Toggle();
    }
}
