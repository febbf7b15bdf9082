/*
 * Sends the NPC to the closest smoking area, reserves a free position there, walks to it and sets
 * the start-smoking trigger. Once the animator is 90% through the end-smoking state, it refreshes
 * the smoking level and returns to PatrolState. StateEnd releases the reserved position on any
 * exit, and StateTransition is empty, so nothing here interrupts the sequence.
 */
using UnityEngine;
using static BaseNpcController;

public class RunAroundInPanicState : State
{
    public enum SmokingSubState
    {
        GetSmokingSpot,
        MoveToSmokingSpot,
        Smoke
    }

    public SmokingSubState currentSubState;
    private bool animationStarted;
    
    private int currentPatrolPointIndex;

    private NpcPosition pos;

    public override void StateStart(BaseNpcController controller)
    {
        currentSubState = SmokingSubState.GetSmokingSpot;
        animationStarted = false;
    }

    public override void StateTransition(BaseNpcController controller)
    {
    }

    public override void StateEnd(BaseNpcController controller)
    {
        if (pos != null) {
            pos.reserved = false;
        }
    }

    public override void StateUpdate(BaseNpcController controller)
    {
        switch (currentSubState) {
            case SmokingSubState.GetSmokingSpot:
                GetSmokingSpot(controller);
                break;
            case SmokingSubState.MoveToSmokingSpot:
                MoveToSmokingSpot(controller);
                break;
            case SmokingSubState.Smoke:
                Smoke(controller);
                break;
        }
    }

    private void GetSmokingSpot(BaseNpcController controller) {
        var smokingArea = AIDirector.instance.ItemFinder.GetClosestSmokingArea(controller.transform.position);
        // A null position leaves the sub-state unchanged, so the search repeats on each update
        // until a position is found.
        pos =  smokingArea.GetEmptyNpcPosition();

        if (pos != null) {
            pos.reserved = true;
            currentSubState = SmokingSubState.MoveToSmokingSpot;
        }
    }

    private void MoveToSmokingSpot(BaseNpcController controller) {
        // Arrival means within 1 unit of the reserved position.
        if (controller.MoveToPosition(pos.transform.position, 1, MovementType.Walking)) {
            controller.StopMovement();
            currentSubState = SmokingSubState.Smoke;
        }
    }

    private void Smoke(BaseNpcController controller) {
        if (!animationStarted) {
            controller.Animator.SetTrigger(AnimationInfo.START_SMOKING);
            animationStarted = true;
        }
        else {
            var currentAnimInfo = controller.Animator.GetCurrentAnimatorStateInfo(0);
            // Both tests are needed: the hash confirms the animator has reached the end-smoking
            // state, and 0.9 lets the NPC leave just before that clip finishes.
            if (currentAnimInfo.normalizedTime >= 0.9f && currentAnimInfo.shortNameHash == AnimationInfo.END_SMOKING) {
                controller.Status.RefreshSmokingLevel();
                controller.ChangeState<PatrolState>();
            }
        }
    }

    public override void StateLateUpdate(BaseNpcController controller)
    {
    }
}
