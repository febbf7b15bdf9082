/*
 * Holds the NPC in an eating animation. The eating flag is raised on entry and lowered on exit,
 * nothing happens in between, and nothing here leaves the state.
 */
using UnityEngine;

public class EatInTrainState : State
{
    public override void StateStart(BaseNpcController controller)
    {
        controller.Animator.SetBool(AnimationInfo.BOOL_EATING, true);
    }

    public override void StateTransition(BaseNpcController controller)
    {
        
    }

    public override void StateEnd(BaseNpcController controller)
    {
        controller.Animator.SetBool(AnimationInfo.BOOL_EATING, false);
    }
    
    public override void StateUpdate(BaseNpcController controller)
    {

    }
    
    public override void StateLateUpdate(BaseNpcController controller)
    {

    }
}
