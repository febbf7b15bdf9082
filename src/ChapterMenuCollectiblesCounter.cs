/*
 * Shows collectible progress as unlocked over total, where the total is the number of names in
 * HiddenCollectible, so 3 unlocked of 12 reads "3/12".
 */
using UnityEngine;
using TMPro;
using System;

public class ChapterMenuCollectiblesCounter : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI collectiblesText;

    void Start()
    {
        int totalCollectibles = Enum.GetNames(typeof(HiddenCollectible)).Length;
        int unlockedCollectibles = CollectibleSerialization.CountUnlockedCollectibles();
        collectiblesText.text = unlockedCollectibles.ToString() + "/" + totalCollectibles.ToString();
    }
}
