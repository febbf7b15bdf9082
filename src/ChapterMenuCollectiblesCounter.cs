using UnityEngine;
using TMPro;
using System;

public class ChapterMenuCollectiblesCounter : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI collectiblesText;

    void Start()
    {
        // Counts every enum name, including any placeholder value, so the total here may differ
        // from the codex count.
        int totalCollectibles = Enum.GetNames(typeof(HiddenCollectible)).Length;
        int unlockedCollectibles = CollectibleSerialization.CountUnlockedCollectibles();
        collectiblesText.text = unlockedCollectibles.ToString() + "/" + totalCollectibles.ToString();
    }
}
