/*
 * Vent cover that, only while pickable, moves the objective marker to the vent end before the
 * normal pickup.
 */
using UnityEngine;

public class VentCover : PickableItem
{
    [SerializeField] private Transform ventEndPos;
    [SerializeField] private Transform objectiveMarker;

    public override void OnPickup(Transform followParent)
    {
        if (!pickable)
            return;
        objectiveMarker.position = ventEndPos.position;
        base.OnPickup(followParent);
    }
}
