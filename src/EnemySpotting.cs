/*
 * Builds a suspicion value from 0 to 1 while the player is seen, and lets it decay while the
 * player is not. MyUpdate runs each frame with the alert state and the sight result, and zeroes
 * the value while the NPC is alerted. Seeing the player raises the value at a rate set by
 * distance, running and difficulty. The value is shown on the controller's indicator, and a spot
 * is reported at 0.99. While the value is above 0.01 the NPC pauses and may play a Spot line.
 */
using System;
using UnityEngine;

public class EnemySpotting : MonoBehaviour
{
	public bool IsSpotting => verifyPercentage > 0.01f;
	public float verifyDurationMax = 5f;
	public float verifyDurationMin = 0.50f;

	private float verifyDurationAverage;
	private float distanceToPlayer;
	private BaseNpcController controller;
	
	// 0 is unaware, 1 is fully spotted
	[NonSerialized]
	public float verifyPercentage;

	public void Init(BaseNpcController baseNpcController)
	{
		controller = baseNpcController;
		controller.spotStatusIndicator.SetStatusPercentage(0);
		verifyPercentage = 0;
		// Decay uses the midpoint duration: with the defaults 5 and 0.5 this is 2.75 s, so a full
		// value falls to 0 in 2.75 s.
		verifyDurationAverage = (verifyDurationMax + verifyDurationMin) / 2f;
	}

	public void MyUpdate(bool isAlerted, bool playerInSight)
	{
		if (isAlerted)
		{
			verifyPercentage = 0;
			return;
		}
		
		if (playerInSight)
		{
			PlayerInSight();
		}
		else
		{
			PlayerNotInSight();
		}
		
		if (IsSpotting)
		{
			if (controller.EnemyDialogueManager) controller.EnemyDialogueManager.PlayAudioClipForEvent("Spot", false);
			controller.PauseMovement();
		}
		else
		{
			controller.ResumeMovement();
		}
	}

	private void PlayerInSight()
	{
		distanceToPlayer = controller.DistanceToPlayer;

		// Closer means faster: at distance 0 the duration is 0.5 s, and at full vision distance it
		// is 5 s. Lerp clamps values beyond that range.
		float duration = Mathf.Lerp(verifyDurationMin, verifyDurationMax, distanceToPlayer / controller.CurrentVisionDistance);

		// Much quicker if the player is running
		float speedMultiplier = 1f;
		if (Player.instance && Player.instance.playerMovement.running && Player.instance.playerMovement.moving) speedMultiplier = 3f;
		
		
		// If theres a difficulty setting it effects the rate.
		if (GameManager.instance)
		{
			// Example: with a duration of 2 s, a running player (x3) and a multiplier of 1, the
			// value rises 1.5 per second and reaches 0.99 in about 0.66 s.
			verifyPercentage += (Time.deltaTime / duration * speedMultiplier) / GameManager.instance.DifficultySetting.detectionTimeMultiplier;
		}
		else
		{
			verifyPercentage += Time.deltaTime / duration * speedMultiplier;
		}
		
		controller.spotStatusIndicator.SetStatusPercentage(verifyPercentage);
		
		// The rise is not clamped, so PlayerSpotted is called on every frame this branch runs with
		// the value at or above 0.99.
		if (verifyPercentage >= 0.99f)
		{
			controller.PlayerSpotted();
		}
	}
	
	private void PlayerNotInSight()
	{
		verifyPercentage = Mathf.Clamp01(verifyPercentage - Time.deltaTime / verifyDurationAverage);
		controller.spotStatusIndicator.SetStatusPercentage(verifyPercentage);
	}
}
