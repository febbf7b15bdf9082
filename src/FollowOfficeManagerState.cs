/*
 * Keeps the NPC within a few units of the office manager singleton by switching between walking
 * toward it and standing still. It never changes state by itself. Seeing the player only marks the
 * player's location as known on the alarm system.
 */
using UnityEngine;

public class FollowOfficeManagerState : State
{
    public enum FollowOfficeManagerSubState
    {
        MoveNearOfficeManager,
        Idle,
    }
    
    public FollowOfficeManagerSubState currentSubState;
    
    public override void StateStart(BaseNpcController controller)
    {
        currentSubState = FollowOfficeManagerSubState.MoveNearOfficeManager;
        controller.ResumeMovement();
    }

    public override void StateTransition(BaseNpcController controller)
    {
        // Make sure the AI can become alerted if they can see the player.
        if (controller.Sight.PlayerInSight)
        {
            AIDirector.instance.AlarmSystem.PlayerLocationKnown = true;
        }
    }

    public override void StateEnd(BaseNpcController controller)
    {
        // Clears the alarm trigger so one still pending is not carried into the next state.
        controller.Animator.ResetTrigger(AnimationInfo.ACTIVATE_ALARM);
    }

    public override void StateUpdate(BaseNpcController controller)
    {
        switch (currentSubState)
        {
            case FollowOfficeManagerSubState.MoveNearOfficeManager:
                MoveNearOfficeManager(controller);
                break;
            
            case FollowOfficeManagerSubState.Idle:
                Idle(controller);
                break;
        }
    }

    private void MoveNearOfficeManager(BaseNpcController controller)
    {
        // Walking stops within 3 units, while Idle only starts it again beyond 4 units. The 1 unit
        // gap keeps the NPC from toggling at the boundary; for example, at 3.5 units it stays in
        // whichever sub-state it is in.
        if (Vector3.Distance(controller.transform.position, NpcOfficeManager.instance.transform.position) > 3f)
        {
            controller.MoveToPosition(NpcOfficeManager.instance.transform.position, 2f, MovementType.Walking);
        }
        else
        {
            currentSubState = FollowOfficeManagerSubState.Idle;
        }
    }

    private void Idle(BaseNpcController controller)
    {
        controller.StopMovement();

        if (Vector3.Distance(controller.transform.position, NpcOfficeManager.instance.transform.position) > 4f)
        {
            currentSubState = FollowOfficeManagerSubState.MoveNearOfficeManager;
        }
    }

    public override void StateLateUpdate(BaseNpcController controller)
    {
    }
}
