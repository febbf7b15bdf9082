/*
 * Turns the NPC into a physics ragdoll through PuppetMaster and keeps it limp for ragdollDuration
 * seconds. It then moves the root to where the hip landed and blends the puppet back to full pin
 * and muscle weight over two seconds before switching to ConfusedState. A pending
 * controller.ExplosionForce is applied to every muscle while limp. One that arrives during the
 * snap or get-up steps sends the NPC back to the limp sub-state and restarts the timer.
 */
using System;
using UnityEngine;
using static BaseNpcController;
using RootMotion.Dynamics;
using Random = UnityEngine.Random;

public class RagdollState : State
{
    public enum RagdollSubState {
        Ragdoll,
        SnapToPos,
        GetUpFromRagdoll
    }

    public RagdollSubState currentSubState;

    /// <summary>
    /// Seconds spent limp in Ragdoll; during get-up, a blend fraction from 0 to 1.
    /// </summary>
    private float t;
    private bool ragdollInitiated;
    private float getUpDuration = 2;
    private Vector3 hipPosition;

    public override void StateStart(BaseNpcController controller)
    {
        currentSubState = RagdollSubState.Ragdoll;

        // Shrunken NPCs and those without a dialogue manager ragdoll silently.
        if (!controller.isShrunkenVersion && controller.EnemyDialogueManager) {
            controller.EnemyDialogueManager.PlayAudioClipForEvent("Ragdoll", true);
        }
        ragdollInitiated = false;
        t = 0;
    }

    public override void StateTransition(BaseNpcController controller)
    {
    }

    public override void StateEnd(BaseNpcController controller)
    {
        // Runs on every exit, so leaving early still restores kinematic mode, the animator and
        // collisions.
        controller.PuppetMaster.mode = PuppetMaster.Mode.Kinematic;
        controller.Animator.enabled = true;
        controller.CharacterController.detectCollisions = true;
    }

    public override void StateUpdate(BaseNpcController controller)
    {

        switch (currentSubState) {
            case RagdollSubState.Ragdoll:
                Ragdoll(controller);
                break;
            case RagdollSubState.SnapToPos:
                SnapToPos(controller);
                break;
            case RagdollSubState.GetUpFromRagdoll:
                GetUpFromRagdoll(controller);
                break;
        }
    }

    public override void StateLateUpdate(BaseNpcController controller)
    {
    }

    private void Ragdoll(BaseNpcController controller) {
        // First call only: zero pin weight and the dead muscle weight make the body go limp, and
        // the character controller stops detecting collisions while the ragdoll moves.
        if (!ragdollInitiated) {
            controller.StopMovement();

            controller.CharacterController.detectCollisions = false;
            controller.PuppetMaster.mode = PuppetMaster.Mode.Active;
            controller.PuppetMaster.pinWeight = 0;
            controller.PuppetMaster.muscleWeight = controller.PuppetMaster.stateSettings.deadMuscleWeight;
            controller.PuppetMaster.internalCollisions = true;
            controller.PuppetMaster.angularLimits = true;
            
            ragdollInitiated = true;
            t = 0;
        } else {
            // Applied once per value set: ExplosionForce is cleared afterwards and the limp timer
            // restarts, so each new hit lengthens the time on the floor.
            if (controller.ExplosionForce != null && controller.PuppetMaster.mode == PuppetMaster.Mode.Active) {
                for (int i = 0; i < controller.PuppetMaster.muscles.Length; i++) {
                    Muscle muscle = controller.PuppetMaster.muscles[i];
                    muscle.rigidbody.AddExplosionForce(controller.ExplosionForce.amount, controller.ExplosionForce.position, controller.ExplosionForce.radius, controller.ExplosionForce.upwardsForce);
                }
                t = 0;
                controller.ExplosionForce = null;
            }
            
            t += Time.deltaTime;
            if (t > controller.ragdollDuration) {
                currentSubState = RagdollSubState.SnapToPos;
                // Cleared so that a later return to Ragdoll, on a fresh explosion, runs the full
                // setup again and applies the force on the update after.
                ragdollInitiated = false;
                t = 0;
            }
        }
    }
    
    private void SnapToPos(BaseNpcController controller) {
        if (controller.ExplosionForce != null) {
            currentSubState = RagdollSubState.Ragdoll;
            t = 0;
            return;
        }
        
        hipPosition = controller.puppetMasterHip.transform.position;
        
        // Moving the root to the hip keeps the NPC where the body came to rest instead of where it
        // fell from.
        controller.transform.position = hipPosition;
        
        currentSubState = RagdollSubState.GetUpFromRagdoll;
    }

    private void GetUpFromRagdoll(BaseNpcController controller) {

        
        if (controller.ExplosionForce != null) {
            currentSubState = RagdollSubState.Ragdoll;
            t = 0;
            return;
        }
        
        // t grows by deltaTime over getUpDuration; after 1 second of 2, t is 0.5, giving a pin
        // weight of 0.5 and a muscle weight halfway from the dead value to 1.
        t += (Time.deltaTime / getUpDuration);
        if (t < 1) {
            controller.PuppetMaster.mode = PuppetMaster.Mode.Active;
            controller.PuppetMaster.pinWeight = Mathf.Lerp(0, 1, t);
            controller.PuppetMaster.muscleWeight = Mathf.Lerp(controller.PuppetMaster.stateSettings.deadMuscleWeight, 1, t);
        } else {
            controller.PuppetMaster.mode = PuppetMaster.Mode.Kinematic;
            controller.CharacterController.detectCollisions = true;
            // Collisions are restored before the state changes; StateEnd restores them too, on any
            // exit.
            controller.ChangeState<ConfusedState>();
        }
    }
}
