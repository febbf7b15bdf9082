/*
 * Burns a corn field once. Toggling disables interaction and all of this object's colliders, then
 * starts each plant's explosion coroutine on this component.
 */
using UnityEngine;

public class BurnCorn : InteractableItem
{
    [SerializeField]
    private CornPlant[] cornPlants;

    private Collider[] colliders;

    private void Awake()
    {
        // Only colliders on this same GameObject are collected and later disabled.
        colliders = GetComponents<Collider>();
    }

    public override void Toggle()
    {
        base.Toggle();
        interactable = false;

        foreach (Collider col in colliders)
        {
            col.enabled = false;
        }

        foreach (CornPlant plant in cornPlants)
        {
            // The coroutines run on BurnCorn, so they stop if this object is disabled or
            // destroyed.
            StartCoroutine(plant.ActivateExplosions());
        }
    }
}
