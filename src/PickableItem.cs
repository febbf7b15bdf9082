/*
 * Holdable physics object. OnPickup makes the rigidbody kinematic, moves the object to layer 23
 * and records the hand transform. LateUpdate then copies that transform's position each frame, and
 * with followRot also its rotation plus the pickup offset. OnDrop restores gravity, dynamics and
 * the original layer.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

/**
 * Pickable item behaviour
 *
 * This script holds information about the item and some functionality.
 */
public class PickableItem : MonoBehaviour
{
    public bool isUsable;

    bool rotateUpdate;
    Transform followParent;
    Vector3 rotationOffset;

    protected bool isOnHand;

    public bool picked;
    [NonSerialized] public Rigidbody rb;

    public bool pickable = true;
    public bool followRot = true;

    [FormerlySerializedAs("isAgent")]
    public bool isNpc;

    public UnityEvent pickupEvent;
    public bool isHeld;

    private int defaultLayer;
    /// <summary>
    /// Uses the position hashed in Awake. Before Awake, or when that hash is 0, the current
    /// position is hashed instead.
    /// </summary>
    public int saveID => spawnPositionHash == 0 ? transform.position.GetHashCode() : spawnPositionHash;
    private int spawnPositionHash;

    private void Awake()
    {
        spawnPositionHash = transform.position.GetHashCode();
        rb = GetComponent<Rigidbody>();
        defaultLayer = gameObject.layer;
    }

    public virtual void OnPickup(Transform followParent)
    {

        picked = true;
        // A pending switch to discrete collision from an earlier drop would cut the next throw's.
        CancelInvoke("CollisionToDiscrete");

        pickupEvent.Invoke();

        isOnHand = true;
        isHeld = true;

        transform.parent = null;
        rb.useGravity = false;
        rb.isKinematic = true;
        rb.collisionDetectionMode = CollisionDetectionMode.Continuous;

        this.followParent = followParent;

        if (followRot == true)
        {
            // Stores the world rotation at pickup, which LateUpdate adds to the hand's angles. An
            // object at 0,90,0 and a hand at 0,30,0 give 0,120,0.
            rotationOffset = transform.eulerAngles;
            rotateUpdate = true;
        }

        gameObject.layer = 23;

        rb.MovePosition(followParent.position);
    }
    public virtual void OnDrop()
    {
        isOnHand = false;
        followParent = null;
        rotateUpdate = false;
        rb.useGravity = true;
        rb.isKinematic = false;
        isHeld = false;
        // The continuous detection set at pickup stays for ten seconds after release before
        // switching to discrete.
        Invoke("CollisionToDiscrete", 10f);

        gameObject.layer = defaultLayer;
    }

    void CollisionToDiscrete()
    {
        rb.collisionDetectionMode = CollisionDetectionMode.Discrete;
    }

    public virtual bool Use()
    {
        return isUsable;
    }

    void LateUpdate()
    {
        // followParent is read only while isOnHand is true, and pickup and drop set both together.
        if (!isOnHand) return;
        if (rotateUpdate)
        {
            transform.eulerAngles = followParent.eulerAngles + rotationOffset;
        }
        transform.position = followParent.position;
    }
}
