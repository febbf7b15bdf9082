/*
 * Plays three clips in a row on animator layer 0 with movement stopped: shrink, get up, then
 * realization. Each clip starts from its trigger and is left once the animator is in that clip's
 * state and far enough through it. The shared animationStarted flag is reset between clips, so
 * each sub-state sets its own trigger once. After the last clip, the NPC's own position is written
 * as the alarm system's latest player position and the state changes to ShrinkPanicState.
 */
using UnityEngine;
using static BaseNpcController;

public class ShrinkState : State
{
    public enum ShrinkSubState {
        Shrink,
        GetUp,
        Realization
    }

    public ShrinkSubState currentSubState;
    private bool animationStarted;

    public override void StateStart(BaseNpcController controller)
    {
        currentSubState = ShrinkSubState.Shrink;
        // Movement stays stopped through all three clips; none of them resumes it.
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
        switch (currentSubState) {
            case ShrinkSubState.Shrink:
                Shrink(controller);
                break;
            case ShrinkSubState.GetUp:
                GetUp(controller);
                break;
            case ShrinkSubState.Realization:
                Realization(controller);
                break;
        }
    }

    

    private void Shrink(BaseNpcController controller)
    {
        if (!animationStarted)
        {
            controller.Animator.SetTrigger(AnimationInfo.SHRINK);
            animationStarted = true;
        }
        else
        {
            var currentAnimInfo = controller.Animator.GetCurrentAnimatorStateInfo(0);
            // The hash check keeps the previous clip from passing the time test in the frames
            // before the trigger takes effect; 0.9 lets the NPC move on just before the clip ends.
            if (currentAnimInfo.normalizedTime >= 0.9f && currentAnimInfo.shortNameHash == AnimationInfo.SHRINK)
            {
                animationStarted = false;
                currentSubState = ShrinkSubState.GetUp;
            }
        }
    }

    private void GetUp(BaseNpcController controller)
    {
        if (!animationStarted)
        {
            controller.Animator.SetTrigger(AnimationInfo.GET_UP_AFTER_SHRINK);
            animationStarted = true;
        }
        else
        {
            var currentAnimInfo = controller.Animator.GetCurrentAnimatorStateInfo(0);
            // Moves on once the clip is 95% through.
            if (currentAnimInfo.normalizedTime >= 0.95f && currentAnimInfo.shortNameHash == AnimationInfo.GET_UP_AFTER_SHRINK)
            {
                animationStarted = false;
                currentSubState = ShrinkSubState.Realization;
            }
        }
    }

    private void Realization(BaseNpcController controller)
    {
        if (!animationStarted)
        {
            controller.Animator.SetTrigger(AnimationInfo.SHRINK_REALIZATION);
            animationStarted = true;
        }
        else
        {
            var currentAnimInfo = controller.Animator.GetCurrentAnimatorStateInfo(0);
            // Like GetUp, this waits until the clip is 95% through.
            if (currentAnimInfo.normalizedTime >= 0.95f  && currentAnimInfo.shortNameHash == AnimationInfo.SHRINK_REALIZATION)
            {
                animationStarted = false;
                AIDirector.instance.AlarmSystem.latestPlayerPosition = controller.transform.position;
                controller.ChangeState<ShrinkPanicState>();
            }
        }
    }

    public override void StateLateUpdate(BaseNpcController controller)
    {
    }
}
