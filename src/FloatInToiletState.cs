/// <summary>
/// Fixes the NPC in one pose. On entry, and again on every update, movement is stopped, the panic
/// animation flag is set and PuppetMaster is put in kinematic mode with full pin and muscle weight,
/// so the body follows the animation rather than physics. Nothing here leaves the state or clears
/// the flag.
/// </summary>
public class FloatInToiletState : State
{
    public enum FloatInToiletSubState
    {
        FloatInToilet,
    }
    
    public FloatInToiletSubState currentSubState;

    public override void StateStart(BaseNpcController controller)
    {
        currentSubState = FloatInToiletSubState.FloatInToilet;
        controller.StopMovement();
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
            case FloatInToiletSubState.FloatInToilet:
                FloatInToilet(controller);
                break;
        }
    }
    
    private void FloatInToilet(BaseNpcController controller)
    {
        controller.Animator.SetBool(AnimationInfo.BOOL_GRABBED_PANIC, true);
        controller.StopMovement();
        
        controller.PuppetMaster.mode = RootMotion.Dynamics.PuppetMaster.Mode.Kinematic;
        controller.PuppetMaster.pinWeight = 1f;
        controller.PuppetMaster.muscleWeight = 1f;
    }

    public override void StateLateUpdate(BaseNpcController controller)
    {
    }
}
