using UnityEngine;

/// <summary>
/// Handles checks for NPC line of site upon the player
/// </summary>
public class EnemySight : MonoBehaviour
{
	public bool PlayerInSight { get; set; }
	
	private BaseNpcController baseNpcController;
	
	public LayerMask raycastLayers;

	public void Init(BaseNpcController baseNpcController)
	{
		this.baseNpcController = baseNpcController;
	}

	public void MyUpdate(bool isAlerted)
	{
		if (Player.instance == null) return;
		
		// Check to see if they see the player
		if (PlayerInRangeAndFov()) CheckForObstacles();
		else PlayerInSight = false;
		
		// spotted and verifying position to shout to allies
		if (PlayerInSight && AIDirector.instance.AlarmSystem.AlarmActive)
		{
			AIDirector.instance.AlarmSystem.VerifyPlayerPosition();
		}
	}

	private bool PlayerInRangeAndFov()
	{
		// Skip if it already sees player
		if (baseNpcController.IsChasing || baseNpcController.IsInCombat) return true;
		
		// Y diff cull first
		float heightDiff = Mathf.Abs(baseNpcController.transform.position.y - Player.instance.centerOfBodyTransform.position.y);
		// More than 3 units of height apart means the player is on another level.
		if (heightDiff > 3) return false;
		
		// Distance and FoV cull first
		Vector3 directionToTarget = Player.instance.centerOfBodyTransform.position - transform.position;
		float sqrMagnitude = directionToTarget.sqrMagnitude;
		
		// Squared distances avoid a square root, e.g. a vision distance of 10 compares against
		// 100.
		if (sqrMagnitude < baseNpcController.CurrentVisionDistance * baseNpcController.CurrentVisionDistance || baseNpcController.IsChasing)
		{
			float angleBetweenGuardAndPlayer = Vector3.Angle(directionToTarget, transform.forward);
			// The cone is measured from forward, so a 90 degree FOV accepts angles under 45
			// degrees; an active spot keeps the check passing whatever the angle.
			return baseNpcController.Spotting 
				? baseNpcController.Spotting.IsSpotting || baseNpcController.IsInCombat || baseNpcController.IsChasing || angleBetweenGuardAndPlayer < baseNpcController.CurrentFov / 2f 
				: baseNpcController.IsInCombat || baseNpcController.IsChasing || angleBetweenGuardAndPlayer < baseNpcController.CurrentFov / 2f;
		}
		
		return false;
	}
	
	private void CheckForObstacles()
	{
		// Opted for multi raycast to allow a more tolerant raycast sight check
		foreach (Transform detectionTransform in Player.instance.DetectionTransforms)
		{
			Vector3 directionToTarget = detectionTransform.position - transform.position;
			if (Physics.Raycast(transform.position, directionToTarget, out RaycastHit hit, 100f, raycastLayers, QueryTriggerInteraction.Ignore))
			{
				// Try and get an NPC Controller
				BaseNpcController hitController = hit.collider.transform.root.GetComponentInChildren<BaseNpcController>();
					
				// If we didn't hit a base npc controller, then it's something else
				if (hitController == null || hitController != baseNpcController)
				{
					// If the thing we hit is the player, then update the player in sight status
					if (hit.collider.transform.root.CompareTag("Player"))
					{
						PlayerInSight = true;
						return;
					}
					else
					{
						// Hit something else
						PlayerInSight = false;
					}
				}
			}
		}
	}
}
