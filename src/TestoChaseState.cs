/*
 * Chase state that runs the enemy toward the player each frame and switches to TestoAttackState
 * once it is close.
 */
using Pathfinding;
using UnityEngine;

public class TestoChaseState : State
{
	public enum TestoChaseSubState
	{
		MoveToAttackRange,
	}
	public TestoChaseSubState currentSubState;

	public override void StateStart(BaseNpcController controller)
	{
		currentSubState = TestoChaseSubState.MoveToAttackRange;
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
			case TestoChaseSubState.MoveToAttackRange:
				MoveToAttackRange(controller);
				break;
		}
	}

	public override void StateLateUpdate(BaseNpcController controller)
	{
        controller.HeadLookAtIk(Player.instance.headTransform);
    }

	void MoveToAttackRange(BaseNpcController controller)
	{
        // Movement is resumed every frame because the attack state stops it.
        controller.ResumeMovement();
        // MoveToPosition is given 1.5, and the 1.6 check leaves 0.1 of slack, so an NPC halted at
        // about 1.5 still counts as in range.
        if (controller.MoveToPosition(Player.instance.transform.position, 1.5f, MovementType.Running))
        {
            if (controller.DistanceToPlayer < 1.6f)
            {
                controller.ChangeState<TestoAttackState>();
            }
        }
    }
}
