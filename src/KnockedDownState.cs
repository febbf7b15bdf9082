/*
 * Plays a slip animation on animator layer 0 with movement stopped, then switches to ragdoll
 * halfway through the clip. StateStart resets the two animation flags, PlayKnockedDownAnimation
 * sets the trigger and waits for the animator to enter the matching state, and GoRagdoll then
 * calls RagdollWithoutForce on every update. No transitions are defined here.
 */
using UnityEngine;

public class KnockedDownState : State
{
    public enum KnockedDownSubState {
        PlayKnockedDownAnimation,
        GoRagdoll,
    }

    public KnockedDownSubState currentSubState;

    private bool animationStarted;
    private bool correctAnimPlaying;

    public override void StateStart(BaseNpcController controller)
    {
        currentSubState = KnockedDownSubState.PlayKnockedDownAnimation;
        controller.StopMovement();

        animationStarted = false;
        correctAnimPlaying = false;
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
            case KnockedDownSubState.PlayKnockedDownAnimation:
                PlayKnockedDownAnimation(controller);
                break;
            case KnockedDownSubState.GoRagdoll:
                GoRagdoll(controller);
                break;
        }
    }

    private void PlayKnockedDownAnimation(BaseNpcController controller) {
        var currentAnimInfo = controller.Animator.GetCurrentAnimatorStateInfo(0);
        if (!animationStarted) {
            controller.Animator.SetTrigger(AnimationInfo.BANANA_SLIP);
            animationStarted = true;
            return;
        }
        // Waiting for the hash to match keeps the halfway check below from passing on the clip
        // that was playing before the trigger.
        if (!correctAnimPlaying) {
            correctAnimPlaying = currentAnimInfo.shortNameHash == AnimationInfo.BANANA_SLIP;
            return;
        }

        // 0.5 is halfway through the slip clip; if the animator has already left that state, the
        // switch to GoRagdoll happens at once.
        if (currentAnimInfo.shortNameHash == AnimationInfo.BANANA_SLIP && currentAnimInfo.normalizedTime < 0.5f) {
            return;
        }

        currentSubState = KnockedDownSubState.GoRagdoll;
        
    }

    private void GoRagdoll(BaseNpcController controller) {
        
        
        controller.RagdollWithoutForce();
    }

    public override void StateLateUpdate(BaseNpcController controller)
    {
    }
}
