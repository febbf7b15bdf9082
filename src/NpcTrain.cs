/*
 * Training NPC for which spotting, proximity and shrink-ray hits all route through PlayerSpotted.
 * When a TrainManager exists, that only sends the player back to the last checkpoint; otherwise
 * the NPC panics like a civilian. Its per-frame head turn, status icon and spotting update follow
 * the same rules as the scientist's.
 */
using UnityEngine;

public class NpcTrain : BaseNpcController
{
    public override void Activate()
    {
        base.Activate();
        
        if (currentState != null)
        {
            currentState.StateStart(this);
        }
        else if (StartingState != StateName.None)
        {
            ChangeToStartingState();
        }
    }

    protected override void Update()
    {
        base.Update();
        
        if (!IsInCombat && (Sight.PlayerInSight || Spotting.IsSpotting))
        {
            HeadLookAtIk(Player.instance.headTransform);

            if (enemyStatusIndicator)
            {
               enemyStatusIndicator.gameObject.SetActive(true);
               enemyStatusIndicator.UpdateIconProgress(Spotting.verifyPercentage);
            }
        }
        else
        {
            ResetHeadLookAtIk();

            if (enemyStatusIndicator)
            {
                enemyStatusIndicator.gameObject.SetActive(false);
                enemyStatusIndicator.UpdateIconProgress(Spotting.verifyPercentage);
            }
        }

        // Spotting is paused while ragdolled or confused.
        if (!IsRagdoll && currentState.GetType() != typeof(ConfusedState) && Spotting && Sight)
        {
            Spotting.MyUpdate(IsAlerted, Sight.PlayerInSight);
        }
    }

    public bool ShrunkenAlert()
    {
        ChangeState<InitiateAlarmState>();
        // Always returns true after starting the alarm state.
        return true;
    }
    public override void PlayerSpotted()
    {
        // Alert the Train Manager so it could go back to the last checkpoint
        if (TrainManager.instance)
        {
            // Returns before the ragdoll, confused and takedown guard, so the checkpoint reset
            // happens in any of those states.
            TrainManager.instance.BackToCheckpoint();
            return;
        }
        
        // If (in ragdoll), (confused), or (in TakeDown), return
        if(IsRagdoll || currentState.GetType() == typeof(ConfusedState) || IsInTakeDownAnimation)
            return;
        
        // Start Panic State
        ChangeState<CivilianPanicState>();
    }
    
    public override void ProximityAlert()
    {
        PlayerSpotted();
    }

    public override void OnWasHitWithShrinkRay()
    {
        // A shrink-ray hit counts as being spotted.
        PlayerSpotted();
    }
}
