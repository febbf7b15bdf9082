/*
 * Makes a fired staple stick to the first thing it hits, other than its stapler, by freezing its
 * body and disabling its collider.
 */
using UnityEngine;

public class StapleCollision : MonoBehaviour
{
    private Rigidbody rb;
    private Collider boxCollider;
    public Transform stapler;
    private void Awake() {
        rb = GetComponent<Rigidbody>();
        boxCollider = GetComponent<Collider>();
        // Assumes the staple sits two levels below the stapler, as Stapler spawns it under
        // firePos.
        stapler = transform.parent.parent;
    }
    private void OnCollisionEnter(Collision collision)
    {
        // Ignores contact with the stapler itself, so it cannot stick on launch.
        if( collision.transform == stapler) return;
        // Parents only to non-static objects, so the staple moves with whatever it hit.
        if( !collision.gameObject.isStatic){
            transform.parent = collision.transform;
        }
        rb.isKinematic = true;
        boxCollider.enabled = false;
    }
}
