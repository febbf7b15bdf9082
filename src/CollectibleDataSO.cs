/*
 * Editor asset that pairs each collectible enum value with a display name; CollectiblePopup
 * searches these arrays in order and shows the first matching entry's name.
 */
using UnityEngine;

[System.Serializable]
public class HiddenCollectibleInfo
{
    public string name;
    public HiddenCollectible hiddenCollectible;
}

[System.Serializable]
public class StoryCollectibleInfo
{
    public string name;
    public StoryCollectible storyCollectible;
}

[CreateAssetMenu(menuName = "CollectibleData")]
public class CollectibleDataSO : ScriptableObject
{
    public HiddenCollectibleInfo[] hiddenCollectibles;
    public StoryCollectibleInfo[] storyCollectibles;
    
}
