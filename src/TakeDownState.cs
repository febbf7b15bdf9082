/*
 * NPC state that halts pathing, plays the shrink-realization animation, and ragdolls the NPC for
 * ten seconds near the clip's end. SnapToPosition only hands over to the animation step on the
 * next update.
 */
using UnityEngine;
using Pathfinding;
using Rewired;

public class TakeDownState : State
{
	public enum TakeDownSubState
	{
		SnapToPosition,
		PlayTakeDownAnimation
	}
	public TakeDownSubState currentSubState;

	bool animationStarted;

	public override void StateStart(BaseNpcController controller)
	{
		currentSubState = TakeDownSubState.SnapToPosition;
		animationStarted = false;
		// Stopping AiPath keeps the NPC in place while the clip plays.
		controller.AiPath.isStopped = true;
	}
	public override void StateTransition(BaseNpcController controller)
	{

	}
	public override void StateEnd(BaseNpcController controller)
	{
		// Clearing the trigger stops an unconsumed SetTrigger from firing the animation after the
		// state has been left.
		controller.Animator.ResetTrigger(AnimationInfo.SHRINK_REALIZATION);
	}
	public override void StateUpdate(BaseNpcController controller)
	{
		switch (currentSubState)
		{
			case TakeDownSubState.SnapToPosition:
				SnapToPosition(controller);
				break;
			case TakeDownSubState.PlayTakeDownAnimation:
				PlayTakeDownAnimation(controller);
				break;
		}
	}

	void SnapToPosition(BaseNpcController controller)
	{
		currentSubState = TakeDownSubState.PlayTakeDownAnimation;
	}

	void PlayTakeDownAnimation(BaseNpcController controller)
	{
		if (!animationStarted)
		{
			controller.Animator.SetTrigger(AnimationInfo.SHRINK_REALIZATION);
			animationStarted = true;
		}
		else
		{
			AnimatorStateInfo currentInfo = controller.Animator.GetCurrentAnimatorStateInfo(0);
			// The same int serves as the trigger id and is compared with the state's short name
			// hash, so the trigger and the animator state must share a name. 0.9 means 90% of the
			// clip on base layer 0.
			if (currentInfo.normalizedTime >= 0.9f && currentInfo.shortNameHash == AnimationInfo.SHRINK_REALIZATION)
			{
				controller.ragdollDuration = 10f;
				controller.RagdollWithoutForce();
			}

		}
	}

	public override void StateLateUpdate(BaseNpcController controller)
	{

	}
}
