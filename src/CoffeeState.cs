/*
 * Walks the NPC to the nearest coffee maker and plays a break animation there. It then refreshes
 * the NPC's coffee level and sends it to ToiletState if that machine has a laxative, or to
 * PatrolState otherwise. Sub-states advance in a fixed order: find a machine, walk to it, animate.
 * Seeing the player, or a player location that is already known, interrupts the break for
 * ChaseState.
 */
using UnityEngine;

public class CoffeeState : State
{
    public enum CoffeeSubState
    {
        GetCoffeeSpot,
        MoveToCoffeeSpot,
        PlayAnimation
    }
    
    public CoffeeSubState currentSubState;

    private bool animationStarted = false;
    
    private int currentPatrolPointIndex = 0;

    /// <summary>
    /// Set by GetCoffeeSpot and read again after the animation to choose the laxative branch, so it
    /// must stay set until then.
    /// </summary>
    private CoffeeMaker coffeeMaker = null;
    
    public override void StateStart(BaseNpcController controller)
    {
        currentSubState = CoffeeSubState.GetCoffeeSpot;
        // Both fields are cleared on every entry because the same instance can be entered again; a
        // stale true here would skip the animation trigger.
        animationStarted = false;
        coffeeMaker = null;
    }

    public override void StateTransition(BaseNpcController controller)
    {
        // If we are already chasing someone we are not starting a new one by investiating.
        if (AIDirector.instance.AlarmSystem.PlayerLocationKnown)
        {
            controller.ChangeState<ChaseState>();
            // Returning keeps the sight check below from asking for a second state change in the
            // same frame.
            return;
        }
        
        // Start the alarm if you see the player.
        if (controller.Sight.PlayerInSight)
        {
            AIDirector.instance.AlarmSystem.VerifyPlayerPosition();
            AIDirector.instance.AlarmSystem.Alert();
            controller.ChangeState<ChaseState>();
        }
    }

    public override void StateEnd(BaseNpcController controller)
    {
    }

    public override void StateUpdate(BaseNpcController controller)
    {
        switch (currentSubState)
        {
            case CoffeeSubState.GetCoffeeSpot:
                GetCoffeeSpot(controller);
                break;

            case CoffeeSubState.MoveToCoffeeSpot:
                MoveToCoffeeSpot(controller);
                break;

            case CoffeeSubState.PlayAnimation:
                PlayAnimation(controller);
                break;
        }
    }

    private void GetCoffeeSpot(BaseNpcController controller)
    {
        coffeeMaker = AIDirector.instance.ItemFinder.GetClosestCoffeeMaker(controller.transform.position);
        // When no coffee maker is found, the sub-state stays put, so the search repeats on the
        // next update.
        if (coffeeMaker != null) currentSubState = CoffeeSubState.MoveToCoffeeSpot;
    }

    private void MoveToCoffeeSpot(BaseNpcController controller)
    {
        if(controller.MoveToPosition(coffeeMaker.transform.position, 1.0f, MovementType.Walking))
        {
            controller.StopMovement();
            currentSubState = CoffeeSubState.PlayAnimation;
        }
    }
    
    private void PlayAnimation(BaseNpcController controller)
    {
        if (!animationStarted)
        {
            controller.Animator.SetTrigger(AnimationInfo.START_SMOKING);
            animationStarted = true;
        }
        else
        {
            AnimatorStateInfo stateInfo = controller.Animator.GetCurrentAnimatorStateInfo(0);

            // Layer 0 must be in END_SMOKING and at least 90 percent through; until then this
            // branch runs again each frame.
            if (stateInfo.normalizedTime >= 0.9f && stateInfo.shortNameHash == AnimationInfo.END_SMOKING)
            {
                controller.Status.RefreshCoffeeLevel();

                if (coffeeMaker.HasLaxative)
                {
                    controller.ChangeState<ToiletState>();
                }
                else
                {
                    controller.ChangeState<PatrolState>();
                }
            }
        }
    }
    
    public override void StateLateUpdate(BaseNpcController controller)
    {
    }
}
