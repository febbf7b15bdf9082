/*
 * Base for items picked into the inventory; each subclass defines what pickup does.
 */
using UnityEngine;

public abstract class InventoryItem : MonoBehaviour
{
    public bool picked;

    [SerializeField] public bool interactable = true;

    public abstract void OnPickup();
}
