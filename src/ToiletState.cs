/*
 * Runs an NPC's toilet routine as a chain of sub-states driven from StateUpdate. The NPC reserves
 * the nearest free toilet, walks to its spot, turns to face its rotation, sits down, waits, stands
 * up, and then returns to PatrolState. The reservation is held on both sides, in the toilet's
 * Reserver and the controller's ReservedToilet. StateEnd clears both, along with the censor box
 * and magazine, so leaving the state at any step releases the toilet. Each animation step waits
 * for the animator to enter its clip before checking for the clip's end.
 */
using UnityEngine;
using Pathfinding;

public class ToiletState : State
{
	public enum ToiletSubState
	{
		ReserveToilet,
		MoveToToiletSpot,
        RotateToToiletSpot,
        PlaySitDownAnimation,
		PlayGetUpAnimation,
		Sitting
	}
	public ToiletSubState currentSubState;

	/// <summary>
	/// Shared by the sit-down and get-up steps; each resets it before moving on so the next step
	/// starts its own clip.
	/// </summary>
	bool animationStarted;
	int currentPatrolPointIndex;
	bool correctAnimPlaying;
    float elapsed = 0f;
    float sitDuration = 15f;

	public override void StateStart(BaseNpcController controller)
	{
        // A tutorial NPC effectively never stands up on its own: 999999 s is over eleven days.
        if (controller.isTutorial)
        {
            sitDuration = 999999f;
        }
		currentSubState = ToiletSubState.ReserveToilet;
		animationStarted = false;
        elapsed = 0f;
	}
	
	public override void StateTransition(BaseNpcController controller)
	{

	}
	
	public override void StateEnd(BaseNpcController controller)
	{
		// Clearing the bool releases the sitting animation even when the state is left partway
		// through.
		controller.Animator.SetBool(AnimationInfo.BOOL_TOILET_SITTING, false);
		// ReservedToilet is still null if the state ended before a toilet was found.
		if (controller.ReservedToilet != null)
		{
			controller.ReservedToilet.censorBox.SetActive(false);
			controller.ReservedToilet.Reserver = null;
		}
		controller.SittingOnToilet = false;
		controller.ReservedToilet = null;
        controller.MagazineManager.HideMagazine();
    }
	
	public override void StateUpdate(BaseNpcController controller)
	{
		switch (currentSubState)
		{
			case ToiletSubState.ReserveToilet:
				ReserveToilet(controller);
				break;
			case ToiletSubState.MoveToToiletSpot:
				MoveToToiletSpot(controller);
				break;
            case ToiletSubState.RotateToToiletSpot:
                RotateToToiletSpot(controller);
                break;
			case ToiletSubState.PlaySitDownAnimation:
				PlaySitDownAnimation(controller);
				break;
			case ToiletSubState.PlayGetUpAnimation:
				PlayGetUpAnimation(controller);
				break;
            case ToiletSubState.Sitting:
                Sitting(controller);
                break;
		}
	}

	void ReserveToilet(BaseNpcController controller)
	{
        // With no free toilet the sub-state stays the same, so the search repeats next frame.
        Toilet newToilet = AIDirector.instance.ItemFinder.GetClosestAvailableToilet(controller.transform.position);
        if (newToilet != null)
        {
            controller.ReservedToilet = newToilet;
            newToilet.Reserver = controller;

            // A door is optional; ToggleDoor(true) is called only when one is assigned.
            if (controller.ReservedToilet.door)
                controller.ReservedToilet.door.ToggleDoor(true);

            currentSubState = ToiletSubState.MoveToToiletSpot;
        }
	}
	void MoveToToiletSpot(BaseNpcController controller)
	{
		// 0.2 is the arrival distance passed to MoveToPosition; movement stops once it reports
		// arrival.
		if(controller.MoveToPosition(controller.ReservedToilet.NpcPosition, 0.2f, MovementType.Walking))
		{			
			controller.StopMovement();
			currentSubState = ToiletSubState.RotateToToiletSpot;
		}
	}
    void RotateToToiletSpot(BaseNpcController controller)
    {
        // Turns at 180 degrees per second, so facing 90° away takes about 0.5 s.
        controller.transform.rotation = Quaternion.RotateTowards(controller.transform.rotation, controller.ReservedToilet.NpcRotation, 180 * Time.deltaTime);

        // The turn ends within 0.1° of the toilet's rotation.
        if (Quaternion.Angle(controller.transform.rotation, controller.ReservedToilet.NpcRotation) < 0.1f)
        {
            currentSubState = ToiletSubState.PlaySitDownAnimation;
        }
    }
	void PlaySitDownAnimation(BaseNpcController controller)
	{
		// Set on every frame of this step, not just the first.
		controller.SittingOnToilet = true;

		AnimatorStateInfo currentAnimatorStateInfo = controller.Animator.GetCurrentAnimatorStateInfo(0);
		if (!animationStarted)
		{
            controller.ReservedToilet.censorBox.SetActive(true);
            controller.MagazineManager.ShowMagazine();
			controller.Animator.SetTrigger(AnimationInfo.TOILET_SIT_DOWN);
			controller.Animator.SetBool(AnimationInfo.BOOL_TOILET_SITTING, true);
			animationStarted = true;
		}
		else
		{
			if (!correctAnimPlaying)
			{
				correctAnimPlaying = currentAnimatorStateInfo.shortNameHash == AnimationInfo.TOILET_SIT_DOWN;
			}
			else
			{
				// Finished means base layer 0 has left the sit-down state or reached
				// normalizedTime 1.
				if (currentAnimatorStateInfo.shortNameHash != AnimationInfo.TOILET_SIT_DOWN || !(currentAnimatorStateInfo.normalizedTime < 1.0f))
				{
					animationStarted = false;
					correctAnimPlaying = false;
					// Sitting then counts elapsed time toward sitDuration.
					currentSubState = ToiletSubState.Sitting;
				}
			}
		}
	}
	void PlayGetUpAnimation(BaseNpcController controller)
	{
		AnimatorStateInfo currentAnimatorStateInfo = controller.Animator.GetCurrentAnimatorStateInfo(0);
		if (!animationStarted)
		{
			controller.Animator.SetTrigger(AnimationInfo.TOILET_GET_UP);
			animationStarted = true;
		}
		else
		{
			if (!correctAnimPlaying)
			{
				correctAnimPlaying = currentAnimatorStateInfo.shortNameHash == AnimationInfo.TOILET_GET_UP;
			}
			else
			{
				if (currentAnimatorStateInfo.shortNameHash != AnimationInfo.TOILET_GET_UP || !(currentAnimatorStateInfo.normalizedTime < 1.0f))
				{
					// Undoes what sitting set up: flushes, calls RefreshToiletLevel, hides the
					// magazine and censor box, and calls ToggleDoor(false) when there is a door.
					controller.SittingOnToilet = false;
					controller.ReservedToilet.Flush();
					animationStarted = false;
					correctAnimPlaying = false;
					controller.Status.RefreshToiletLevel();
                    controller.MagazineManager.HideMagazine();
					controller.ReservedToilet.censorBox.SetActive(false);
                    if (controller.ReservedToilet.door)
						controller.ReservedToilet.door.ToggleDoor(false);
					controller.ChangeState<PatrolState>();
				}
			}
		}
	}
	
	void Sitting(BaseNpcController controller)
	{
        elapsed += Time.deltaTime;
        // With the default 15 s at 60 fps, about 900 frames pass before the get-up step starts.
        if (elapsed > sitDuration)
        {
            currentSubState = ToiletSubState.PlayGetUpAnimation;
        }
    }

	public override void StateLateUpdate(BaseNpcController controller)
	{

	}
}
