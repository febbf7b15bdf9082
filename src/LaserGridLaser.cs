/*
 * Casts a ray of laserLength along the forward axis whenever the grid calls MyUpdate, draws the
 * line to the hit point or to full length, and places a hit particle effect at any hit. A hit
 * whose root object is tagged Player kills the player.
 */
using UnityEngine;

public class LaserGridLaser : MonoBehaviour
{
	public LayerMask collisionlayers;
	
	public Transform hitParticleEffectPrefab;
	private Transform hitParticleEffect;
	
	private LineRenderer lineRenderer;
	private Vector3 lineRendererEndPosition;
	public float laserLength = 5f;
	
	private void Awake()
	{
		lineRenderer = GetComponentInChildren<LineRenderer>();
		// The effect is spawned without a parent, so it stays where it is placed instead of moving
		// with the laser.
		hitParticleEffect = Instantiate(hitParticleEffectPrefab, transform.position, transform.rotation);
		hitParticleEffect.gameObject.SetActive(false);
	}
	
	public void MyUpdate()
	{
		if (Physics.Raycast(transform.position, transform.forward, out var hit, laserLength, collisionlayers))
		{
			lineRendererEndPosition = hit.point;
			if (hit.transform.root.CompareTag("Player"))
			{
				GameManager.instance.PlayerDied();
			}
			hitParticleEffect.gameObject.SetActive(true);
			hitParticleEffect.position = hit.point;
		}
		else
		{
			lineRendererEndPosition = transform.position + transform.forward * laserLength;
			hitParticleEffect.gameObject.SetActive(false);
		}
		lineRenderer.SetPosition(0, transform.position);
		lineRenderer.SetPosition(1, lineRendererEndPosition);
	}
	
	/// <summary>
	/// The effect is not a child of the laser, so it has to be hidden here when the laser is
	/// switched off.
	/// </summary>
	private void OnDisable()
	{
		if (hitParticleEffect)
		{
			hitParticleEffect.gameObject.SetActive(false);
		}
	}
	
	private void OnDrawGizmos() 
	{
		Gizmos.DrawSphere(transform.position, 0.1f);
	}
}
