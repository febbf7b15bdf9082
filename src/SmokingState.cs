/*
 * Takes an NPC on a smoking break: it reserves a free position in the closest smoking area, walks
 * there and plays the smoking animation. Once the animator is 90% through the end-smoking state,
 * it refreshes the smoking level and goes back to PatrolState. StateTransition cuts the break
 * short for ChaseState when the player's location is already known, or when the NPC sees the
 * player, in which case it first verifies the position and raises the alert. StateEnd clears the
 * reservation on any exit, including these interruptions.
 */
using UnityEngine;
using static BaseNpcController;

public class SmokingState : State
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
        // A known location takes priority, so sight is checked only while the location is not yet
        // known.
        if (AIDirector.instance.AlarmSystem.PlayerLocationKnown) {
            controller.ChangeState<ChaseState>();
        }
        else
        {
            if (controller.Sight.PlayerInSight) {
                AIDirector.instance.AlarmSystem.VerifyPlayerPosition();
                AIDirector.instance.AlarmSystem.Alert();
                controller.ChangeState<ChaseState>();
            }
        }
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
        // With no empty position the sub-state stays, and the query repeats on each update.
        pos =  smokingArea.GetEmptyNpcPosition();

        if (pos != null) {
            pos.reserved = true;
            currentSubState = SmokingSubState.MoveToSmokingSpot;
        }
    }

    private void MoveToSmokingSpot(BaseNpcController controller) {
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
            // Only the start trigger is set here; the hash check waits until the animator has
            // reached the end-smoking state on its own before leaving.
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
