/*
 * Cycles an NPC through the points of its working route. On each pass it walks to the point at
 * patrolIndex, turns to match that point's rotation, plays a think animation, waits two more
 * seconds, and moves on to the next index. The NPC is marked as a dynamic grid obstacle only while
 * standing at a point; GetWorkingPoint and StateEnd switch that off again. patrolIndex lives on
 * the controller, so the route resumes where it left off when the state is entered again.
 */
using Pathfinding;
using UnityEngine;

public class WorkState : State
{
	public enum WorkSubState
	{
		GetWorkingPoint,
		MoveToWorkingPoint,
		RotateTowardsWorkingPoint,
		Wait
	}
	public WorkSubState currentSubState;

	bool animationStarted;
	bool correctAnimPlaying;
	float timeWaited;

	public override void StateStart(BaseNpcController controller)
	{
		currentSubState = WorkSubState.GetWorkingPoint;
		animationStarted = false;
		correctAnimPlaying = false;
		timeWaited = 0.0f;
		// Work uses the controller's walking speed.
		controller.AiPath.maxSpeed = controller.walkingMovementSpeed;
	}
	
	public override void StateTransition(BaseNpcController controller)
	{

	}
	
	public override void StateEnd(BaseNpcController controller)
	{
		controller.SetDynamicGridObstacle(false);
	}
	
	public override void StateUpdate(BaseNpcController controller)
	{
		switch (currentSubState)
		{
			case WorkSubState.GetWorkingPoint:
				GetWorkingPoint(controller);
				break;
			case WorkSubState.MoveToWorkingPoint:
				MoveToWorkingPoint(controller);
				break;
			case WorkSubState.RotateTowardsWorkingPoint:
				RotateTowardsWorkingPoint(controller);
				break;
            case WorkSubState.Wait:
                Wait(controller);
                break;
		}	
	}

	void GetWorkingPoint(BaseNpcController controller)
	{
		controller.SetDynamicGridObstacle(false);

		// This is where the index actually wraps back to the first point.
		if (controller.patrolIndex >= controller.workingRoute.workingPoints.Count)
			controller.patrolIndex = 0;

		currentSubState = WorkSubState.MoveToWorkingPoint;
	}

	void MoveToWorkingPoint(BaseNpcController controller)
	{
        controller.ResumeMovement();
        if (controller.MoveToPosition(controller.workingRoute.workingPoints[controller.patrolIndex].transform.position, 0.25f, MovementType.Walking))
		{
			controller.StopMovement();
			// Switched on once the NPC has stopped at the point.
			controller.SetDynamicGridObstacle(true);
			currentSubState = WorkSubState.RotateTowardsWorkingPoint;
		}
	}

	void RotateTowardsWorkingPoint(BaseNpcController controller)
	{
		// Turns at 180 degrees per second toward the point's own rotation, until within 0.1°.
		controller.transform.rotation = Quaternion.RotateTowards(controller.transform.rotation, controller.workingRoute.workingPoints[controller.patrolIndex].transform.rotation, 180 * Time.deltaTime);

		if (Quaternion.Angle(controller.transform.rotation, controller.workingRoute.workingPoints[controller.patrolIndex].transform.rotation) < 0.1f)
		{
			currentSubState = WorkSubState.Wait;
		}
	}

	void Wait(BaseNpcController controller)
	{
		if (!animationStarted)
		{
			controller.Animator.SetTrigger(AnimationInfo.THINK);
			animationStarted = true;
		}
		else
		{
			AnimatorStateInfo currentAnimatorStateInfo = controller.Animator.GetCurrentAnimatorStateInfo(0);
			if (!correctAnimPlaying)
			{
				correctAnimPlaying = currentAnimatorStateInfo.shortNameHash == AnimationInfo.THINK;
			}
			else
			{
				if (currentAnimatorStateInfo.shortNameHash != AnimationInfo.THINK || !(currentAnimatorStateInfo.normalizedTime < 1.0f))
				{
					// The 2-second timer only starts after the think clip has finished.
					timeWaited += Time.deltaTime;
					if (timeWaited > 2.0f)
					{
						controller.patrolIndex++;
						// For 3 points, index 2 becomes 3, and 3 - 1 > 3 is false, so it stays 3
						// until GetWorkingPoint wraps it to 0.
						if (controller.patrolIndex - 1 > controller.workingRoute.workingPoints.Count)
							controller.patrolIndex = 0;

						timeWaited = 0.0f;
						animationStarted = false;
						correctAnimPlaying = false;
						currentSubState = WorkSubState.GetWorkingPoint;
					}
				}
			}
		}
	}

	public override void StateLateUpdate(BaseNpcController controller)
	{

	}
}
