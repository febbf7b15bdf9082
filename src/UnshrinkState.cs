/*
 * Plays the shrink clip and then the realization clip in sequence. It then stores the NPC's own
 * position as the alarm system's latest player position and moves to InitiateAlarmState.
 */
using UnityEngine;
using Rewired;
using Bitgem.VFX.StylisedWater;
using Pathfinding;

public class UnshrinkState : State
{
	public enum UnshrinkSubState
	{
		Unshrink,
		Realization
	}
	public UnshrinkSubState currentSubState;

	bool animationStarted;

	public override void StateStart(BaseNpcController controller)
	{
		currentSubState = UnshrinkSubState.Unshrink;
		// The NPC stands still through both clips.
		controller.StopMovement();
		animationStarted = false;
	}
	
	public override void StateTransition(BaseNpcController controller)
	{

	}
	
	public override void StateEnd(BaseNpcController controller)
	{
	}
	
	public override void StateUpdate(BaseNpcController controller)
	{
		switch (currentSubState)
		{
			case UnshrinkSubState.Unshrink:
				Unshrink(controller);
				break;
			case UnshrinkSubState.Realization:
				Realization(controller);
				break;
		}
	}

	void Unshrink(BaseNpcController controller)
	{
		if (!animationStarted)
		{
			controller.Animator.SetTrigger(AnimationInfo.SHRINK);
			animationStarted = true;
		}
		else
		{
			AnimatorStateInfo currentInfo = controller.Animator.GetCurrentAnimatorStateInfo(0);
			// Advances at 90% of the shrink clip on base layer 0. The state hash is also checked
			// because, right after the trigger, the previous state can still be playing.
			if (currentInfo.normalizedTime >= 0.9f && currentInfo.shortNameHash == AnimationInfo.SHRINK)
			{
				// Cleared so that Realization fires its own trigger on the next update.
				animationStarted = false;
				currentSubState = UnshrinkSubState.Realization;
			}

		}
	}

	void Realization(BaseNpcController controller)
	{
		if (!animationStarted)
		{
			controller.Animator.SetTrigger(AnimationInfo.SHRINK_REALIZATION);
			animationStarted = true;
		}
		else
		{
			AnimatorStateInfo currentInfo = controller.Animator.GetCurrentAnimatorStateInfo(0);
			// Fires once the realization state is 99% through.
			if (currentInfo.normalizedTime >= 0.99f && currentInfo.shortNameHash == AnimationInfo.SHRINK_REALIZATION)
			{
                animationStarted = false;
                // The alarm is given this NPC's position as the latest player position.
                AIDirector.instance.AlarmSystem.latestPlayerPosition = controller.transform.position;
				controller.ChangeState<InitiateAlarmState>();
			}

		}
	}

	public override void StateLateUpdate(BaseNpcController controller)
	{

	}
}
