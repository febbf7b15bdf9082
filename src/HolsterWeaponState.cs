/*
 * Plays the holster animation for an armed NPC, removes the weapon part-way through it and then
 * sends the NPC to PatrolState. An unarmed NPC is redirected to PatrolState at once. After the
 * trigger is set, progress is read from animator layer 0 each frame.
 */
using UnityEngine;

public class HolsterWeaponState : State
{
    public enum HolsterWeaponSubState
    {
        HolsterWeapon
    }
    
    public HolsterWeaponSubState currentSubState;
    
    private bool animationStarted = false;
    
    private int currentPatrolPointIndex = 0;

    public override void StateStart(BaseNpcController controller)
    {
        // This makes no sense since you can't holster a weapon if you don't have one.
        if (!controller.WeaponManager.WeaponEquipped)
        {
            controller.ChangeState<PatrolState>();
            // Returning skips the sub-state setup, since the state change has already been
            // requested.
            return;
        }
        
        currentSubState = HolsterWeaponSubState.HolsterWeapon;
        controller.StopMovement();
        animationStarted = false;
    }

    public override void StateTransition(BaseNpcController controller)
    {
    }

    public override void StateEnd(BaseNpcController controller)
    {
        // Clears the trigger so it cannot fire again after the NPC leaves.
        controller.Animator.ResetTrigger(AnimationInfo.HOLSTER);
    }

    public override void StateUpdate(BaseNpcController controller)
    {
        switch (currentSubState)
        {
            case HolsterWeaponSubState.HolsterWeapon:
                HolsterWeapon(controller);
                break;
        }
    }
    
    private void HolsterWeapon(BaseNpcController controller)
    {
        if (!animationStarted)
        {
            controller.Animator.SetTrigger(AnimationInfo.HOLSTER);
            animationStarted = true;
        }
        else
        {
            AnimatorStateInfo stateInfo = controller.Animator.GetCurrentAnimatorStateInfo(0);

            // Unequips at 60 percent of the clip. The WeaponEquipped check makes this happen once,
            // although the timing condition holds on every later frame. At 0.95 both this and the
            // patrol change below can run in the same frame.
            if (stateInfo.normalizedTime >= 0.6f && stateInfo.shortNameHash == AnimationInfo.HOLSTER && controller.WeaponManager.WeaponEquipped)
            {
                controller.UnequipWeapon();
            }
            if (stateInfo.normalizedTime >= 0.9f && stateInfo.shortNameHash == AnimationInfo.HOLSTER)
            {
                controller.ChangeState<PatrolState>();
            }
        }
    }
    
    public override void StateLateUpdate(BaseNpcController controller)
    {

    }
}
