/*
 * Brings a ragdolled NPC back to its feet. First the controller's root is moved to the centre of
 * the ragdoll. Then, over getUpDuration seconds and with the animator on, the PuppetMaster pin and
 * muscle weights rise to 1. After that the NPC goes to ConfusedState, and StateEnd leaves
 * PuppetMaster in active mode.
 */
using UnityEngine;

public class GetUpFromRagdollState : State
{
    public enum GetUpFromRagdollSubState
    {
        SnapPos,
        GetUpFromRagdoll
    }
    
    public GetUpFromRagdollSubState currentSubState;

    /// <summary>
    /// Normalised progress of the get-up blend, from 0 to 1. With getUpDuration at 2, t is 0.25
    /// half a second in.
    /// </summary>
    private float t = 0f;
    private float getUpDuration = 2f;

    private Vector3 puppetMasterAveragePosition;
    
    public override void StateStart(BaseNpcController controller)
    {
        currentSubState = GetUpFromRagdollSubState.SnapPos;
        t = 0f;
        controller.StopMovement();
    }

    public override void StateTransition(BaseNpcController controller)
    {
    }

    public override void StateEnd(BaseNpcController controller)
    {
        controller.PuppetMaster.mode = RootMotion.Dynamics.PuppetMaster.Mode.Active;
    }
    
    public override void StateUpdate(BaseNpcController controller)
    {
        switch (currentSubState)
        {
            case GetUpFromRagdollSubState.SnapPos:
                SnapPos(controller);
                break;
            
            case GetUpFromRagdollSubState.GetUpFromRagdoll:
                GetUpFromRagdoll(controller);
                break;
        }
    }
    
    /// <summary>
    /// Moves the root onto the ragdoll, then goes on to getting up.
    /// </summary>
    private void SnapPos(BaseNpcController controller)
    {
        // Calculate average position from puppet master muscles.
        int count = 0;
        puppetMasterAveragePosition = Vector3.zero;
        foreach (var muscle in controller.PuppetMaster.muscles)
        {
            puppetMasterAveragePosition += muscle.rigidbody.position;
            ++count;
        }
        // Mean of all muscle rigidbody positions; for example, two muscles at y 0 and y 2 give y
        // 1. The root is moved there so the animated body rises where the ragdoll lies.
        puppetMasterAveragePosition = puppetMasterAveragePosition / count;
        
        controller.transform.position = puppetMasterAveragePosition;
        // Resets the first muscle's local offset so it sits on the moved root.
        controller.PuppetMaster.muscles[0].transform.localPosition = Vector3.zero;
        currentSubState = GetUpFromRagdollSubState.GetUpFromRagdoll;
    }
    
    private void GetUpFromRagdoll(BaseNpcController controller)
    {
        t += Time.deltaTime / getUpDuration;

        if (t < 1f)
        {
            controller.Animator.enabled = true;
            controller.PuppetMaster.mode = RootMotion.Dynamics.PuppetMaster.Mode.Active;
            // At t = 0.5 the pin weight is 0.5 and the muscle weight is halfway from
            // deadMuscleWeight to 1, so control returns to the animation gradually.
            controller.PuppetMaster.pinWeight = Mathf.Lerp(0f, 1f, t);
            controller.PuppetMaster.muscleWeight = Mathf.Lerp(controller.PuppetMaster.stateSettings.deadMuscleWeight, 1f, t);
        }
        else
        {
            controller.PuppetMaster.mode = RootMotion.Dynamics.PuppetMaster.Mode.Active;
            controller.ChangeState<ConfusedState>();
        }
    }
    
    public override void StateLateUpdate(BaseNpcController controller)
    {
    }
}
