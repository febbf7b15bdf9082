using UnityEngine;

/// <summary>
/// Moves along its own forward axis each frame and checks by raycast ahead for anything in
/// collisionLayers.
/// </summary>
public class Projectile : MonoBehaviour
{
    public float movementSpeed;
    public LayerMask collisionLayers;
    private Transform myTransform;
    public Transform impactEffect;
    public float damageAmount = 1f;
    public GameObject impactSoundPrefab;

    void Awake()
    {
        myTransform = transform;
    }

    protected virtual void Update()
    {
        RaycastHit hit;

        // hey, let's TRY and check if we are going to impact something this frame
        if (Physics.Raycast(myTransform.position, myTransform.forward, out hit, movementSpeed * Time.deltaTime, collisionLayers.value, QueryTriggerInteraction.Ignore))
        {
            // if so, we should handle an impact
            OnImpact(hit.transform, hit.point, hit.normal);
        }

        // The move runs even on the impact frame; Destroy only takes effect after the frame ends.
        myTransform.Translate((Vector3.forward) * movementSpeed * Time.deltaTime);
    }

    // should be overriden by child classes (e.g ShrinkRayProjectile) - they will provide different behaviours
    protected virtual void OnImpact(Transform hitTransform, Vector3 hitPoint, Vector3 hitNormal)
    {
        // Player hits deal damage to the PlayerHealth found under the hit object's root.
        if (hitTransform.CompareTag("Player"))
        {
            hitTransform.root.GetComponentInChildren<PlayerHealth>().TakeDamage(damageAmount);
        }
        else if (impactEffect)
        {
            Transform impactParticle = Instantiate(impactEffect);
            impactParticle.position = hitPoint;
            impactParticle.forward = hitNormal;
            // Nudges the particle 0.025 units off the surface along the normal.
            impactParticle.Translate((Vector3.forward) * 0.025f);
        }
        Destroy(gameObject);
    }
}
