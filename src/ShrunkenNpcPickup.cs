/*
 * Shrunk NPC item: picking it up notifies the weapon system; dropping does nothing.
 */
using UnityEngine;

public class ShrunkenNpcPickup : PickableItem
{
    public NpcType npcType;
    public int npcId;

    public override void OnPickup(Transform followParent = null)
    {
        PlayerWeaponSystem.instance.PickupShrunkenNpc();
    }

    public override void OnDrop()
    {
    }
}
