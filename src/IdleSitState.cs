/*
 * Leaves the NPC as it is. Every lifecycle hook is empty, so movement and animation stay as the
 * previous state left them, and nothing here leaves the state.
 */
using UnityEngine;

public class IdleSitState : State
{
    public override void StateStart(BaseNpcController controller)
    {
        
    }

    public override void StateTransition(BaseNpcController controller)
    {
        
    }

    public override void StateEnd(BaseNpcController controller)
    {
    }
    
    public override void StateUpdate(BaseNpcController controller)
    {

    }
    
    public override void StateLateUpdate(BaseNpcController controller)
    {

    }
}
