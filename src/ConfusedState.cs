/*
 * Stops the NPC, plays a confused animation once and then returns it to the state it was in
 * before. Right after SetTrigger the animator can still report the old state, so the code first
 * waits for layer 1 to show CONFUSED and only then waits for that animation to finish.
 */
using UnityEngine;

public class ConfusedState : State
{
    public enum ConfusedSubState
    {
        PlayConfusedAnimation,
    }
    
    public ConfusedSubState currentSubState;

    private bool animationStarted;
    private bool correctAnimPlaying;
    
    public override void StateStart(BaseNpcController controller)
    {
        currentSubState = ConfusedSubState.PlayConfusedAnimation;
        controller.StopMovement();
        
        animationStarted = false;

        // The trigger below needs an enabled animator, so it is switched on at entry.
        controller.Animator.enabled = true;
        correctAnimPlaying= false;
    }

    public override void StateTransition(BaseNpcController controller)
    {
        
    }

    public override void StateEnd(BaseNpcController controller)
    {
        // Clearing the trigger keeps one still pending at exit from starting the animation later.
        controller.Animator.ResetTrigger(AnimationInfo.CONFUSED);
    }

    public override void StateUpdate(BaseNpcController controller)
    {
        switch (currentSubState)
        {
            case ConfusedSubState.PlayConfusedAnimation:
                PlayConfusedAnimation(controller);
                break;
        }
    }
    
    private void PlayConfusedAnimation(BaseNpcController controller)
    {
        AnimatorStateInfo stateInfo = controller.Animator.GetCurrentAnimatorStateInfo(1);
        
        if (!animationStarted)
        {
            controller.Animator.SetTrigger(AnimationInfo.CONFUSED);
            animationStarted = true;
        }
        else
        {
            // Make sure the animation will start before we go back to orignal state.
            if (!correctAnimPlaying)
            {
                correctAnimPlaying = stateInfo.shortNameHash == AnimationInfo.CONFUSED;
            } 
            else
            {
                // Waits while layer 1 is still in CONFUSED and below 100 percent; leaving that
                // animation state earlier also counts as finished.
                if (stateInfo.shortNameHash == AnimationInfo.CONFUSED && stateInfo.normalizedTime < 1f)
                {
                    return;
                }
                
                controller.ChangeToPreviousState();
            }
        }        
    }
    
    public override void StateLateUpdate(BaseNpcController controller)
    {
    }
}
