/*
 * Drives an NPC through raising the alarm: StateStart resets the flags and voices the event, then
 * each StateUpdate runs the current sub-state method, which moves currentSubState forward once its
 * step is done. The NPC finds the nearest alarm box, runs to the box's npcPosition and turns to
 * match its rotation. It then plays the activate-alarm animation on animator layer 1 and only
 * after that calls InitiateAlarm on the box. StateTransition leaves for ChaseState once the alarm
 * system reports the alarm active, and marks the player's location known whenever the NPC sees
 * them.
 */
using System;
using UnityEngine;
using static BaseNpcController;

public class InitiateAlarmState : State
{
    public enum InitiateAlarmSubState {
        FindClosestAlarmBox,
        MoveToAlarmBox,
        RotateTowardsAlarmBox,
        InitiateAlarm,
        AlarmInitiated,
    }

    public InitiateAlarmSubState currentSubState;

    private AlarmBox targetAlarmBox;

    private bool animationStarted;
    /// <summary>
    /// Without this gate, the end test in InitiateAlarm would pass at once on the clip that was
    /// playing before the trigger, since that clip's hash differs.
    /// </summary>
    private bool correctAnimPlaying;

    public override void StateStart(BaseNpcController controller)
    {
        currentSubState = InitiateAlarmSubState.FindClosestAlarmBox;
        controller.EnemyDialogueManager.PlayAudioClipForEvent("InitiateAlarm", true);
        targetAlarmBox = null;
        animationStarted = false;
        correctAnimPlaying = false;
        controller.ResumeMovement();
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
        controller.Animator.ResetTrigger(AnimationInfo.ACTIVATE_ALARM);
    }

    public override void StateUpdate(BaseNpcController controller)
    {
        switch (currentSubState) {
            case InitiateAlarmSubState.FindClosestAlarmBox:
                FindClosestAlarmBox(controller);
                break;
            case InitiateAlarmSubState.MoveToAlarmBox:
                MoveToAlarmBox(controller);
                break;
            case InitiateAlarmSubState.RotateTowardsAlarmBox:
                RotateTowardsAlarmBox(controller);
                break;
            case InitiateAlarmSubState.InitiateAlarm:
                InitiateAlarm(controller);
                break;
            // Final sub-state: nothing runs here, and only StateTransition moves the NPC on.
            case InitiateAlarmSubState.AlarmInitiated:
                    
                break;
        }
    }

    private void FindClosestAlarmBox(BaseNpcController controller) {
        var newBox = AIDirector.instance.ItemFinder.GetClosestAlarmBox(controller.transform.position);
        if (newBox != null) {
            targetAlarmBox = newBox;
            currentSubState = InitiateAlarmSubState.MoveToAlarmBox;
        }
        else
        {
            // With no alarm box to be found, the NPC goes to HolsterWeaponState on its first
            // update.
            controller.ChangeState<HolsterWeaponState>();
        }
    }

    private void MoveToAlarmBox(BaseNpcController controller) {
        controller.ResumeMovement();
        // True means the NPC is within 0.2 units of the box's stand point; until then it keeps
        // running and this check repeats next update.
        if (controller.MoveToPosition(targetAlarmBox.npcPosition.position, 0.2f, MovementType.Running)) {
            controller.StopMovement();
            currentSubState = InitiateAlarmSubState.RotateTowardsAlarmBox;
        }
    }

    private void RotateTowardsAlarmBox(BaseNpcController controller) {
        // Turns at most 180 degrees per second, so a 90 degree turn takes about half a second; the
        // step ends once within 0.1 degrees of the stand point's rotation.
        controller.transform.rotation = Quaternion.RotateTowards(controller.transform.rotation, targetAlarmBox.npcPosition.rotation, 180 * Time.deltaTime);
        if (Quaternion.Angle(controller.transform.rotation, targetAlarmBox.npcPosition.rotation) < 0.1f) {
            currentSubState = InitiateAlarmSubState.InitiateAlarm;
        }
    }

    private void InitiateAlarm(BaseNpcController controller) {
        var currentAnimInfo = controller.Animator.GetCurrentAnimatorStateInfo(1);
        // Takes several updates: the first sets the trigger and returns, and the next ones wait
        // for layer 1 to report a state whose short name hash equals the same AnimationInfo value
        // before the end test below runs.
        if (!animationStarted) {
            controller.Animator.SetTrigger(AnimationInfo.ACTIVATE_ALARM);
            animationStarted = true;
            return;
        }
        if (!correctAnimPlaying) {
            correctAnimPlaying = currentAnimInfo.shortNameHash == AnimationInfo.ACTIVATE_ALARM;
            return;
        }

        // Waits while the alarm clip is short of one full play; once normalizedTime reaches 1, or
        // the animator leaves that state, the box's alarm is raised.
        if (currentAnimInfo.shortNameHash == AnimationInfo.ACTIVATE_ALARM && currentAnimInfo.normalizedTime < 1) {
            return;
        }
        
        targetAlarmBox.InitiateAlarm();
        currentSubState = InitiateAlarmSubState.AlarmInitiated;
    }

    public override void StateLateUpdate(BaseNpcController controller)
    {
    }

    /// <summary>
    /// Reports PatrolState, so anything that saves by this type records the NPC as patrolling
    /// rather than mid-alarm.
    /// </summary>
    public override Type TypeForSave()
    {
        return typeof(PatrolState);
    }
}
