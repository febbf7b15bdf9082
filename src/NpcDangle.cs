/*
 * Gadget that throws a held shrunken NPC. Fire plays the animation and throws after 0.4 seconds.
 * RealThrow launches the first active NPC under shrunkenNpcPosition, then switches the player back
 * to the shrink ray.
 */
using UnityEngine;

public class NpcDangle : Gadget
{
    private const float ThrowDelay = 0.4f;

    public Transform shrunkenNpcPosition;
    public float throwForce = 5f;

    public override void Fire()
    {
        animator.SetTrigger("Fire");
        // The delay lets the throw animation reach its release point before the force is applied.
        Invoke(nameof(RealThrow), ThrowDelay);
    }

    private void RealThrow()
    {
        // Children are checked in hierarchy order, and inactive ones are skipped.
        foreach (Transform npc in shrunkenNpcPosition)
        {
            if (!npc.gameObject.activeSelf)
                continue;
        
            var puppet = npc.GetComponent<Puppet>();
            var rb = puppet.rb;
            rb.isKinematic = false;
            // Detaches the rigidbody's great-grandparent from the holder, so the whole puppet
            // leaves the player's hierarchy.
            rb.transform.parent.parent.parent = null;
            // VelocityChange ignores mass, so a throwForce of 5 adds 5 m/s along the gadget's
            // forward direction.
            rb.AddForce(transform.forward * throwForce, ForceMode.VelocityChange);
            puppet.launched = true;

            PlayerWeaponSystem.instance.SetWeapon(WeaponType.ShrinkRay);
            // Only one NPC is thrown per Fire, and it is the first active one.
            break;
        }
    }

    public override void FireRelease() {}

    public override void FireAlternative() {}

    public override void Holster() {}
}
