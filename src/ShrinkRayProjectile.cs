using UnityEngine;

/// <summary>
/// Shrinks anything shrinkable under the hit root, then always destroys itself.
/// </summary>
public class ShrinkRayProjectile : Projectile
{
	protected override void OnImpact(Transform hitTransform, Vector3 hitPoint, Vector3 hitNormal)
	{
		// The lookup goes through root, so hitting any child collider still finds the NPC.
		IShrinkable shrinkable = hitTransform.root.GetComponentInChildren<IShrinkable>();

		if (shrinkable != null)
		{
			shrinkable.OnWasHitWithShrinkRay();
		}

        if (impactEffect != null)
		{
            Transform impactParticle = Instantiate(impactEffect);
            impactParticle.position = hitPoint;
            impactParticle.forward = hitNormal;
        }

		Destroy(gameObject);
	}
}
