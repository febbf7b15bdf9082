/*
 * An equippable item that also reports its gadgetName to the scene's TutorialEquipSystem, if one
 * exists, when equipped.
 */
using UnityEngine;

public class TutorialEquipItem : EquippableItem
{
    private TutorialEquipSystem tutorialEquipSystem;


    public void Start()
    {
        tutorialEquipSystem = FindObjectOfType<TutorialEquipSystem>();
    }
    public override void Equip()
    {
        if (tutorialEquipSystem != null)
        {
            // Notifies before base.Equip, so the matching tutorial door unlocks first.
            tutorialEquipSystem.GadgetEquipped(this.gadgetName);
        }
        base.Equip();
    }
}
