/*
 * Cover object that stays active until its story collectible is unlocked, checked once on Awake.
 */
using UnityEngine;

public class CollectibleStoryCoverRemover : MonoBehaviour
{
    [Header("Collectible")]
    [SerializeField]
    private StoryCollectible storyCollectible;
    
    private void Awake()
    {
        gameObject.SetActive(!CollectibleSerialization.CheckIfCollectibleUnlocked(storyCollectible));
    }
}
