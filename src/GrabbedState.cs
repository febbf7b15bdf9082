/*
 * Turns the NPC into a loose physics ragdoll while it is held. Every update disables the animator,
 * stops movement and sets PuppetMaster active with zero pin weight, so the body is not pulled
 * toward the animation. Leaving only clears the panic animation flag; the animator stays off.
 */
using UnityEngine;

public class GrabbedState : State
{
    public enum GrabbedSubState
    {
        Grabbed,
    }
    
    public GrabbedSubState currentSubState;

    private bool animationStarted;

    public override void StateStart(BaseNpcController controller)
    {
        currentSubState = GrabbedSubState.Grabbed;
    }

    public override void StateTransition(BaseNpcController controller)
    {

    }

    public override void StateEnd(BaseNpcController controller)
    {
        controller.Animator.SetBool(AnimationInfo.BOOL_GRABBED_PANIC, false);
    }
    
    public override void StateUpdate(BaseNpcController controller)
    {
        switch (currentSubState)
        {
            case GrabbedSubState.Grabbed:
                Grabbed(controller);
                break;
        }
    }
    
    private void Grabbed(BaseNpcController controller)
    {
        controller.Animator.enabled = false;
        controller.StopMovement();
        controller.PuppetMaster.mode = RootMotion.Dynamics.PuppetMaster.Mode.Active;
        controller.PuppetMaster.pinWeight = 0f;
    }

    public override void StateLateUpdate(BaseNpcController controller)
    {
    }
}
