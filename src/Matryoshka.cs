/*
 * A nesting doll that splits apart on a hard enough impact: it frees and shows its inner doll,
 * then turns both shell halves into loose physics bodies.
 */
using UnityEngine;

public class Matryoshka : MonoBehaviour
{
    public GameObject childMatryoshka;
    public Transform[] parts;
    public Rigidbody[] rbs;
    public Collider[] colliders;

    private void OnCollisionEnter(Collision collision)
    {
        // The split needs a relative impact speed above 3 units per second.
        if (collision.relativeVelocity.magnitude > 3f)
        {
            childMatryoshka.SetActive(true);
            childMatryoshka.transform.parent = null;

            // Requires at least two entries in parts, rbs and colliders; only indices 0 and 1 are
            // used.
            parts[0].parent = null;
            parts[1].parent = null;
            rbs[0].isKinematic = false;
            rbs[1].isKinematic = false;
            colliders[0].enabled = true;
            colliders[1].enabled = true;

            // Removes only this component, so later collisions cannot split the doll again.
            Destroy(this);
        }
    }
}
