/*
 * Walks an NPC along its patrol route point by point, with controller.patrolIndex as the shared
 * cursor into patrolRoute.patrolPoints. On reaching a point, that point's idle action may hand off
 * to the toilet, smoking, coffee or Testo search state, start a timed wait, or simply advance the
 * index. StateTransition reacts to an active alarm by chasing, using a separate chase state for
 * the Testo type and making no change for the office manager type.
 */
using System;
using UnityEngine;
using static BaseNpcController;

public class PatrolState : State
{
    public enum PatrolSubState {
        MoveToPatrolPoint,
        WaitAtPatrolPoint
    }

    public PatrolSubState currentSubState;

    private float timeWaited;

    public override void StateStart(BaseNpcController controller)
    {
        controller.AiPath.maxSpeed = controller.walkingMovementSpeed;
        currentSubState = PatrolSubState.MoveToPatrolPoint;
        controller.ResumeMovement();
    }

    public override void StateTransition(BaseNpcController controller)
    {
        if (AIDirector.instance.AlarmSystem.AlarmActive) {
            if (controller.npcType == NpcType.Testo) {
                controller.ChangeState<TestoChaseState>();
            }
            else if (controller.npcType == NpcType.OfficeManager) {
                // Office managers stay on patrol even with the alarm active.
                return;
            }
            else {
                controller.ChangeState<ChaseState>();
            }
        }
    }

    public override void StateEnd(BaseNpcController controller)
    {
    }

    public override void StateUpdate(BaseNpcController controller)
    {
        switch (currentSubState) {
            case PatrolSubState.MoveToPatrolPoint:
                MoveToPatrolPoint(controller);
                break;
            case PatrolSubState.WaitAtPatrolPoint:
                WaitAtPatrolPoint(controller);
                break;
        }
    }

    private void MoveToPatrolPoint(BaseNpcController controller) {
        // Without a route the NPC stays in this sub-state and no index is read.
        if (controller.patrolRoute == null) {
            return;
        }
        // Arrival means within 0.5 units of the current point; only then is that point's idle
        // action checked.
        if (controller.MoveToPosition(controller.patrolRoute.patrolPoints[controller.patrolIndex].transform.position, 0.5f, MovementType.Walking)) {
            switch(controller.patrolRoute.patrolPoints[controller.patrolIndex].npcIdleAction)
            {
                case IdleAction.GoToilet:
                    // When the need is absent, the break leads to the shared idle line and the
                    // normal advance after the switch.
                    if (!controller.Status.NeedsToilet) break;
                    controller.ChangeState<ToiletState>();
                    controller.patrolIndex++;
                    if (controller.patrolIndex > controller.patrolRoute.patrolPoints.Count-1) {
                        controller.patrolIndex = 0;
                    }
                    return;
                case IdleAction.GoSmoke:
                    // Unlike the toilet case, the index is not advanced here, so when patrol
                    // resumes the NPC heads back to this same point.
                    if (controller.Status.NeedsToSmoke)
                    {
                        controller.ChangeState<SmokingState>();
                        return;
                    }
                    break;
                case IdleAction.GoOrderCoffee:
                    if (controller.Status.NeedsCoffee){
                            controller.ChangeState<CoffeeState>();
                            return;
                    }
                    break;
                case IdleAction.TestoSearch:
                    controller.ChangeState<TestoSearchState>();
                    // As in the toilet case, the index advances after ChangeState and wraps at the
                    // end.
                    controller.patrolIndex++;
                    if (controller.patrolIndex > controller.patrolRoute.patrolPoints.Count-1) {
                        controller.patrolIndex = 0;
                    }
                    return;
                case IdleAction.None:
                    // A zero or negative wait skips waiting and advances at once.
                    if (controller.patrolRoute.patrolPoints[controller.patrolIndex].waitTime > 0) {
                        timeWaited = 0;
                        currentSubState = PatrolSubState.WaitAtPatrolPoint;
                        return;
                    }
                    break;   
            }

            // Reached by every case that breaks rather than returns.
            controller.EnemyDialogueManager.PlayAudioClipForEvent("Idle", false);
            NextPatrolPoint(controller);
        }
    }

    private void WaitAtPatrolPoint(BaseNpcController controller) {
        timeWaited += Time.deltaTime;
        // Strict greater-than: with waitTime 2 the NPC leaves on the first frame after 2 seconds
        // have built up; the idle clip is not played on this path.
        if (timeWaited > controller.patrolRoute.patrolPoints[controller.patrolIndex].waitTime) {
            NextPatrolPoint(controller);
            currentSubState = PatrolSubState.MoveToPatrolPoint;
        }
    }

    private void NextPatrolPoint(BaseNpcController controller) {
        controller.patrolIndex += 1;
        
        // Wraps to the start: with 3 points, index 2 becomes 3, which equals Count, so it resets
        // to 0.
        if (controller.patrolIndex >= controller.patrolRoute.patrolPoints.Count)
        {
            controller.patrolIndex = 0;
        }
    }

    public override void StateLateUpdate(BaseNpcController controller)
    {
    }
}
