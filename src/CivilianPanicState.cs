/*
 * Makes a civilian cower in place. On entry, movement stops and the squatting flag is set; each
 * update then requests the panic voice line and turns the body toward the player, and the squat is
 * cleared only when the state ends.
 */
using UnityEngine;

public class CivilianPanicState : State
{
    public override void StateStart(BaseNpcController controller)
    {
        // This would be nicer as a triggered sub state.
        controller.StopMovement();
        controller.Animator.SetBool(AnimationInfo.BOOL_SQUATTING, true);
    }

    public override void StateTransition(BaseNpcController controller)
    {
        
    }

    public override void StateEnd(BaseNpcController controller)
    {
        controller.Animator.SetBool(AnimationInfo.BOOL_SQUATTING, false);
    }

    public override void StateUpdate(BaseNpcController controller)
    {
        if(controller.EnemyDialogueManager) controller.EnemyDialogueManager.PlayAudioClipForEvent("Panic", false);

        if(Player.instance)
        {
            controller.RotateTowardsPlayer(10f);
        }
    }
    
    public override void StateLateUpdate(BaseNpcController controller)
    {

    }
}
