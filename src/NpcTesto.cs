/*
 * Testo NPC for which spotting, proximity and shrink-ray hits all lead to pursuit or detection.
 * Each frame, outside combat, it turns toward a player it sees or is spotting and drives the
 * status icon, then advances spotting. Once spotted, it signals detection to the alarm system. In
 * the tutorial it sends the player back to a checkpoint instead of chasing.
 */
using UnityEngine;

public class NpcTesto : BaseNpcController
{
    public override void Activate()
    {
        base.Activate();
        
        // Start from what ever state it was configured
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

        if (!IsRagdoll && currentState.GetType() != typeof(ConfusedState) && Spotting && Sight)
        {
            Spotting.MyUpdate(IsAlerted, Sight.PlayerInSight);
        }
    }
    
    public override void PlayerSpotted()
    {
        // If (in ragdoll), (confused), or (in TakeDown), return
        if(IsRagdoll || currentState.GetType() == typeof(ConfusedState) || IsInTakeDownAnimation)
            return;
        
        // This runs before the tutorial branch, so detection is signalled even when the toilet
        // state then returns early.
        AIDirector.instance.AlarmSystem.Detected();

        if (isTutorial)
        {
            // Dont get detected in first instance for tutorial
            if (currentState.GetType() == typeof(ToiletState))
                return;

            if (TrainManager.instance)
            {
                TrainManager.instance.BackToCheckpoint();
                // Clearing verifyPercentage after the reset keeps spotting from resuming at its
                // old progress.
                Spotting.verifyPercentage = 0;
            }
            
        }
        else
        {
            ChangeState<TestoChaseState>();
            AIDirector.instance.AlarmSystem.VerifyPlayerPosition();
        }
        
    }

    /// <summary>
    /// Skips the ragdoll, confused and takedown guards of PlayerSpotted and goes straight to the
    /// chase.
    /// </summary>
    public override void OnWasHitWithShrinkRay()
    {
        // Shrunken agent went down detected
        ChangeState<TestoChaseState>();
    }

    public override void ProximityAlert()
    {
        // Proximity takes the same path as being spotted, guards included.
        PlayerSpotted();
    }
    
}
