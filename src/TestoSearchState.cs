/*
 * Search state that halts the enemy, plays its "Search" voice line and animation once, and returns
 * to PatrolState when the animation ends.
 */
using UnityEngine;

public class TestoSearchState : State
{
	public enum TestoSearchSubState
	{
		PlayAnimation,
	}
	public TestoSearchSubState currentSubState;

	bool animationStarted;
	bool correctAnimPlaying;

	public override void StateStart(BaseNpcController controller)
	{
		currentSubState = TestoSearchSubState.PlayAnimation;
		animationStarted = false;
		correctAnimPlaying = false;
		controller.StopMovement();
	}
	public override void StateTransition(BaseNpcController controller)
	{

	}
	public override void StateEnd(BaseNpcController controller)
	{
		// Clearing the trigger keeps an unconsumed search trigger from replaying later.
		controller.Animator.ResetTrigger(AnimationInfo.TESTO_SEARCH);
	}
	public override void StateUpdate(BaseNpcController controller)
	{
		switch (currentSubState)
		{
			case TestoSearchSubState.PlayAnimation:
				PlayAnimation(controller);
				break;
		}
	}
	public override void StateLateUpdate(BaseNpcController controller)
	{

	}
	void PlayAnimation(BaseNpcController controller)
	{
		AnimatorStateInfo currentAnimatorStateInfo = controller.Animator.GetCurrentAnimatorStateInfo(0);
		if (!animationStarted)
		{
			controller.EnemyDialogueManager.PlayAudioClipForEvent("Search");
			controller.Animator.SetTrigger(AnimationInfo.TESTO_SEARCH);
			animationStarted = true;
		}
		else
		{
			// The trigger is applied on a later frame, so this waits for the animator to actually
			// enter the search state before checking for its end.
			if (!correctAnimPlaying)
			{
				correctAnimPlaying = currentAnimatorStateInfo.shortNameHash == AnimationInfo.TESTO_SEARCH;
			}
			else
			{
				// Finished means base layer 0 has left the search state or reached normalizedTime
				// 1.
				if (currentAnimatorStateInfo.shortNameHash != AnimationInfo.TESTO_SEARCH || !(currentAnimatorStateInfo.normalizedTime < 1.0f))
				{
					controller.ChangeState<PatrolState>();
				}
			}
		}
	}
}
