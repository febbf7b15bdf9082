/*
 * Draws the NPC's weapon before a chase: it stops, plays the unholster clip, equips the weapon 60%
 * of the way through, and switches to ChaseState at 90%.
 */
using UnityEngine;
using Pathfinding;

public class UnholsterWeaponState : State
{
	public enum UnholsterWeaponSubState
	{
		UnholsterWeapon,
	}
	public UnholsterWeaponSubState currentSubState;

	bool animationStarted;

	public override void StateStart(BaseNpcController controller)
	{
		// An armed NPC goes straight to ChaseState, and the return skips the setup below.
		if (controller.WeaponManager.WeaponEquipped)
		{
			controller.ChangeState<ChaseState>();
			return;
		}

		currentSubState = UnholsterWeaponSubState.UnholsterWeapon;
		controller.StopMovement();
		animationStarted = false;
	}
	public override void StateTransition(BaseNpcController controller)
	{

	}
	public override void StateEnd(BaseNpcController controller)
	{
		// Clearing the trigger keeps an unconsumed unholster trigger from firing later.
		controller.Animator.ResetTrigger(AnimationInfo.UNHOLSTER);
    }
	public override void StateUpdate(BaseNpcController controller)
	{
		switch (currentSubState)
		{
			case UnholsterWeaponSubState.UnholsterWeapon:
				UnholsterWeapon(controller);
				break;
		}
	}
	void UnholsterWeapon(BaseNpcController controller)
	{
		if (!animationStarted)
		{
			controller.Animator.SetTrigger(AnimationInfo.UNHOLSTER);
			animationStarted = true;
		}
		else
		{
			// Unlike the other states here, this reads animator layer 1.
			AnimatorStateInfo currentInfo = controller.Animator.GetCurrentAnimatorStateInfo(1);
			// Checking WeaponEquipped stops EquipWeapon from running again on later frames past
			// 0.6.
			if (currentInfo.normalizedTime >= 0.6f && currentInfo.shortNameHash == AnimationInfo.UNHOLSTER && !controller.WeaponManager.WeaponEquipped)
				controller.EquipWeapon();
			// A frame at 0.65 only equips; a frame at 0.92 also leaves for the chase.
			if (currentInfo.normalizedTime >= 0.9f && currentInfo.shortNameHash == AnimationInfo.UNHOLSTER)
				controller.ChangeState<ChaseState>();
		}
	}

	public override void StateLateUpdate(BaseNpcController controller)
	{

	}
}
