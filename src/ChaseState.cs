using UnityEngine;

public class ChaseState : State
{
    public enum ChaseSubState
    {
        MoveToLatestPlayerPosition,
    }
    
    public ChaseSubState currentSubState;
    
    /// <summary>
    /// Without an equipped weapon the sub state keeps whatever value it had before.
    /// </summary>
    public override void StateStart(BaseNpcController controller)
    {
        // We should only chase if we have a weapon equipped.
        if (controller.WeaponManager.WeaponEquipped)
        {
            currentSubState = ChaseSubState.MoveToLatestPlayerPosition;
        }
    }

    public override void StateTransition(BaseNpcController controller)
    {
        if (!AIDirector.instance.AlarmSystem.AlarmActive)
        {
            controller.ChangeToDefaultState();
            return;
        }
        
        // If we can see the player and the distance is close we should attack the player.
        if (controller.DistanceToLatestPlayerPosition < 15f && AIDirector.instance.AlarmSystem.PlayerLocationKnown)
        {
            controller.ChangeState<CombatState>();
        }
    }

    public override void StateEnd(BaseNpcController controller)
    {
        
    }

    public override void StateUpdate(BaseNpcController controller)
    {
        switch (currentSubState)
        {
            case ChaseSubState.MoveToLatestPlayerPosition:
                MoveToLatestPlayerPosition(controller);
                break;
        }
    }

    private void MoveToLatestPlayerPosition(BaseNpcController controller)
    {
        controller.ResumeMovement();
        
        MovementType movementType;

        // If we are close to the player position we walk, otherwise we run.
        if (controller.DistanceToLatestPlayerPosition < 10.0f)
        {
            movementType = MovementType.Walking;
        }
        else
        {
            movementType = MovementType.Running;
        }

        // Reaching within 2 units of the last known position with nobody found hands over to
        // searching.
        if (controller.MoveToPosition(AIDirector.instance.AlarmSystem.latestPlayerPosition, 2f, movementType))
        {
            controller.ChangeState<SearchState>();
        }
    }
    
    public override void StateLateUpdate(BaseNpcController controller)
    {
    }
}
