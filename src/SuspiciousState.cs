/*
 * Makes an NPC react to something suspicious at controller.suspiciousTargetPosition: it either
 * walks there or stays put, turns toward it, and waits 1.5 seconds with a think animation at the
 * halfway mark. Then it returns to its previous state, and if it stayed put, it first turns back
 * to the rotation saved in StateStart. StateTransition leaves for ChaseState on an active alarm
 * and marks the player's location known on sight.
 */
using UnityEngine;

public class SuspiciousState : State
{
    public enum SuspiciousSubState
    {
        PlayInitialSoundEffect,
        GoToPosition,
        RotateTowardsTarget,
        Wait,
        RotateBackToOriginal
    }

    public SuspiciousSubState currentSubState;

    private Quaternion startRot;

    private float timeWaited;

    private float waitDuration = 1.5f;

    private bool waitAnimationStarted;
    
    public override void StateStart(BaseNpcController controller)
    {
        startRot = controller.transform.rotation;
        currentSubState = SuspiciousSubState.PlayInitialSoundEffect;
        timeWaited = 0;

        // The approach flag picks the path here and again in PlayInitialSoundEffect: resume to
        // walk to the target, or pause to turn in place.
        if (controller.approachSuspiciousTargetPosition) {
            controller.ResumeMovement();
        }
        else {
            controller.PauseMovement();
        }
    }

    public override void StateTransition(BaseNpcController controller)
    {
        if (AIDirector.instance.AlarmSystem.AlarmActive) {
            controller.ChangeState<ChaseState>();
        }

        if (controller.Sight.PlayerInSight) {
            AIDirector.instance.AlarmSystem.PlayerLocationKnown = true;
        }
    }

    public override void StateEnd(BaseNpcController controller)
    {
        controller.ResumeMovement();
        // waitAnimationStarted is reset only here and not in StateStart.
        waitAnimationStarted = false;
        timeWaited = 0;
    }

    public override void StateUpdate(BaseNpcController controller)
    {
        switch (currentSubState)
        {
            case SuspiciousSubState.PlayInitialSoundEffect:
                PlayInitialSoundEffect(controller);
                break;
            case SuspiciousSubState.GoToPosition:
                GoToPosition(controller);
                break;
            case SuspiciousSubState.RotateTowardsTarget:
                RotateTowardsTarget(controller);
                break;
            case SuspiciousSubState.Wait:
                Wait(controller);
                break;
            case SuspiciousSubState.RotateBackToOriginal:
                RotateBackToOriginal(controller);
                break;
        }
    }

    /// <summary>
    /// Sets no sound itself; it only picks the first active sub-state from the approach flag.
    /// </summary>
    private void PlayInitialSoundEffect(BaseNpcController controller)
    {
        if (controller.approachSuspiciousTargetPosition) {
            currentSubState = SuspiciousSubState.GoToPosition;
        }
        else {
            currentSubState = SuspiciousSubState.RotateTowardsTarget;
        }
    }

    private void GoToPosition(BaseNpcController controller) {
        
        controller.ResumeMovement();
        
        if (controller.MoveToPosition(controller.suspiciousTargetPosition, 1, MovementType.Walking)) {
            controller.StopMovement();
            currentSubState = SuspiciousSubState.RotateTowardsTarget;
        }
    }

    private void RotateTowardsTarget(BaseNpcController controller)
    {
        var direction = controller.suspiciousTargetPosition - controller.transform.position;
        // Flattening y keeps the turn to yaw, so a target above or below does not tilt the NPC.
        direction.y = 0;
        var targetRot = Quaternion.LookRotation(direction, Vector3.up);
        // Turns at most 180 degrees per second and finishes within 0.1 degrees of facing the
        // target.
        controller.transform.rotation = Quaternion.RotateTowards(controller.transform.rotation, targetRot, 180 * Time.deltaTime);
        if (Quaternion.Angle(controller.transform.rotation, targetRot) < 0.1f) {
            currentSubState = SuspiciousSubState.Wait;
        }
    }

    private void Wait(BaseNpcController controller)
    {
        timeWaited += Time.deltaTime;
        // With a 1.5 second wait, the think trigger fires once, after 0.75 seconds.
        if (timeWaited > (waitDuration / 2) && !waitAnimationStarted)
        {
            controller.Animator.SetTrigger(AnimationInfo.THINK);
            waitAnimationStarted = true;
        }
        

        if (timeWaited > waitDuration) {
            controller.EnemyDialogueManager.PlayAudioClipForEvent("SuspiciousNothing", true);
            // An NPC that walked to the target returns to its previous state directly, without
            // turning back to startRot.
            if (controller.approachSuspiciousTargetPosition) {
                controller.ChangeToPreviousState();
            }
            else {
                currentSubState = SuspiciousSubState.RotateBackToOriginal;
            }
        }
    }

    private void RotateBackToOriginal(BaseNpcController controller)
    {
        // Only reached when the NPC stayed put, so startRot is the facing it had on entering.
        controller.transform.rotation = Quaternion.RotateTowards(controller.transform.rotation, startRot, 180 * Time.deltaTime);
        if (Quaternion.Angle(controller.transform.rotation, startRot) < 0.1f) {
            controller.ChangeToPreviousState();
        }
    }

    public override void StateLateUpdate(BaseNpcController controller)
    {
    }
}
