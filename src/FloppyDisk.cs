/*
 * Inventory item that carries text to print, with its rigidbody and collider switched together
 * between simulated and frozen.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

/**
 * Floppy disk behaviour
 */
public class FloppyDisk : InventoryItem
{
    [TextArea]
    public string textToPrint;

    [NonSerialized]
    public Rigidbody rb;
    private new Collider collider;

    [NonSerialized]
    public bool donePrinting = true;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        collider = GetComponent<Collider>();
    }

    public void TogglePhysics(bool physics)
    {
        // Turning physics off makes the body kinematic and disables the collider. Both references
        // come from Awake, which must run first.
        rb.isKinematic = !physics;
        collider.enabled = physics;
    }

    public virtual void OnEject()
    {
    }

    public override void OnPickup()
    {
        picked = true;
    }
}
