/// <summary>
/// Freezes the NPC and, on its first update, sets the panic animation flag and calls ShrunkenAlert
/// on the controller's closestAgent. It then switches to an idle sub-state that clears the flag on
/// every later update, so the alert fires once per StateStart and the flag stays true for a single
/// update. Nothing here leaves the state, and for saving it reports PatrolState's type, so a saved
/// NPC in this state is stored as patrolling.
/// </summary>
public class AlertGuardState : State
{
    public enum AlertGuardSubState
    {
        AlertGuard,
        Idle
    }
    
    public AlertGuardSubState currentSubState;

    private bool animationStarted;
    private float animationElapsed;
    
    public override void StateStart(BaseNpcController controller)
    {
        currentSubState = AlertGuardSubState.AlertGuard;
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
            case AlertGuardSubState.AlertGuard:
                AlertGuard(controller);
                break;
            
            case AlertGuardSubState.Idle:
                Idle(controller);
                break;
        }
    }

    private void AlertGuard(BaseNpcController controller)
    {
        controller.Animator.SetBool(AnimationInfo.BOOL_GRABBED_PANIC, true);

        controller.closestAgent.ShrunkenAlert();
        currentSubState = AlertGuardSubState.Idle;
    }
    
    private void Idle(BaseNpcController controller)
    {
        controller.Animator.SetBool(AnimationInfo.BOOL_GRABBED_PANIC, false);
    }

    public override void StateLateUpdate(BaseNpcController controller)
    {
    }

    public override System.Type TypeForSave()
    {
        return typeof(PatrolState);
    }
}
