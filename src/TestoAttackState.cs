/*
 * Attack state for the enemy: it stops, turns to the player and plays an attack clip. It deals 150
 * damage once the clip passes its midpoint, and returns to TestoChaseState when the clip ends. The
 * smash clip is chosen when the player is shrunken, the punch clip otherwise.
 */
using UnityEngine;
using Pathfinding;

public class TestoAttackState : State
{
	public enum TestoAttackSubState
	{
		Attack,

	}
	public TestoAttackSubState currentSubState;

	bool animationStarted;
	bool correctAnimPlaying;
	int attackAnimType;
	bool damageDealt;

	public override void StateStart(BaseNpcController controller)
	{
		currentSubState = TestoAttackSubState.Attack;
		animationStarted = false;
		correctAnimPlaying = false;
		controller.StopMovement();
        // The clip is chosen once at state start, so a change in the player's size mid-attack
        // doesn't swap it.
        if (Player.instance.isShrunken)
            attackAnimType = AnimationInfo.TESTO_SMASH;
        else
            attackAnimType = AnimationInfo.TESTO_PUNCH;
        damageDealt = false;

    }
	public override void StateTransition(BaseNpcController controller)
	{

	}
	public override void StateEnd(BaseNpcController controller)
	{
		controller.Animator.ResetTrigger(attackAnimType);
    }
	public override void StateUpdate(BaseNpcController controller)
	{
		switch (currentSubState)
		{
			case TestoAttackSubState.Attack:
				Attack(controller);
				break;
		}
	}

	public override void StateLateUpdate(BaseNpcController controller)
	{
        controller.HeadLookAtIk(Player.instance.headTransform);
    }

	void Attack(BaseNpcController controller)
	{
        // Rotation is snapped toward the player every frame, including during the swing.
        controller.SnapRotationToPlayer(10f);
        AnimatorStateInfo currentAnimatorStateInfo = controller.Animator.GetCurrentAnimatorStateInfo(0);
        if (!animationStarted)
		{
			controller.EnemyDialogueManager.PlayAudioClipForEvent("Attack");
			controller.Animator.SetTrigger(attackAnimType);
			animationStarted = true;
		}
		else
		{
            // A trigger takes effect on a later frame, so the end check waits until base layer 0
            // has entered the attack state. Without this wait, the previous state would read as
            // "not attacking" and end the attack at once.
            if (!correctAnimPlaying)
            {
                correctAnimPlaying = currentAnimatorStateInfo.shortNameHash == attackAnimType;
            }
			else
			{
                // damageDealt limits the hit to one per attack: at normalizedTime 0.51 the player
                // takes 150, and later frames skip it.
                if (!damageDealt && currentAnimatorStateInfo.shortNameHash == attackAnimType && currentAnimatorStateInfo.normalizedTime > 0.5f)
                {
                    if (Player.instance)
                    {
                        Player.instance.playerHealth.TakeDamage(150f);
                    }
                    damageDealt = true;
                }

                // Leaving the attack state, or reaching normalizedTime 1, counts as finished.
                if (currentAnimatorStateInfo.shortNameHash != attackAnimType || !(currentAnimatorStateInfo.normalizedTime < 1.0f))
				{
                    controller.ChangeState<TestoChaseState>();
				}
			}
		}
	}
}
