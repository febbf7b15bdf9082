/*
 * After shrinking, the NPC looks for the closest available agent and runs to it in panic, ending
 * in AlertGuardState on arrival. If the alarm is already active or no agent is found, it goes
 * straight to CivilianPanicState. The chosen agent is kept in controller.closestAgent, which
 * StateStart clears and which outlives this state.
 */
using UnityEngine;

public class ShrinkPanicState : State
{
    public enum ShrinkPanicSubState {
        FindClosestAgent,
        RunToClosestAgent,
        StandInPanic,
    }

    public ShrinkPanicSubState currentSubState;

    private float timeWaited;

    private Vector3 randomPoint;
    private bool animationStarted;

    public override void StateStart(BaseNpcController controller) {
        currentSubState = ShrinkPanicSubState.FindClosestAgent;
        controller.closestAgent = null;
    }

    public override void StateTransition(BaseNpcController controller) {
    }

    public override void StateEnd(BaseNpcController controller) {
    }

    public override void StateUpdate(BaseNpcController controller) {
        switch (currentSubState) {
            case ShrinkPanicSubState.FindClosestAgent:
                FindClosestAgent(controller);
                break;
            case ShrinkPanicSubState.RunToClosestAgent:
                RunToClosestAgent(controller);
                break;
            case ShrinkPanicSubState.StandInPanic:
                StandInPanic(controller);
                break;
        }
    }

    
    private void FindClosestAgent(BaseNpcController controller) {
        // Checked before each search and each move, so an alarm raised mid-run drops the run to
        // the agent.
        if (AIDirector.instance.AlarmSystem.AlarmActive) {
            currentSubState = ShrinkPanicSubState.StandInPanic;
            return;
        }
        
        controller.closestAgent = AIDirector.instance.GetClosestAvailableAgent(controller, controller.transform.position);
        if (controller.closestAgent != null) {
            currentSubState = ShrinkPanicSubState.RunToClosestAgent;
        }
        else {
            currentSubState = ShrinkPanicSubState.StandInPanic;
        }
    }

    private void RunToClosestAgent(BaseNpcController controller) {
        if (AIDirector.instance.AlarmSystem.AlarmActive) {
            currentSubState = ShrinkPanicSubState.StandInPanic;
            return;
        }
        // An agent that is knocked out, dead or inactive is dropped, and a new search runs on the
        // next update.
        if (controller.closestAgent.IsKnockedOut || controller.closestAgent.IsDead || !controller.closestAgent.gameObject.activeInHierarchy) {
            currentSubState = ShrinkPanicSubState.FindClosestAgent;
            return;
        }
        
        controller.ResumeMovement();
        // Arrival means within 3 units of the agent's current position, which is read again on
        // each update as the agent moves.
        if (controller.MoveToPosition(controller.closestAgent.transform.position, 3f, MovementType.RunningPanic)) {
            controller.ChangeState<AlertGuardState>();
        }
    }

    /// <summary>
    /// Passes straight through in one update; no waiting happens here.
    /// </summary>
    private void StandInPanic(BaseNpcController controller) {
        controller.ChangeState<CivilianPanicState>();
    }

    public override void StateLateUpdate(BaseNpcController controller) {
    }
}
