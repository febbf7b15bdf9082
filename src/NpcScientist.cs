/*
 * Scientist NPC that, each frame after the base update, looks at the player and shows a status
 * icon while it sees them or is mid-spotting, unless it is in combat. It then feeds its sight into
 * the spotting check. When it spots the player it panics instead of raising the alarm.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class NpcScientist : BaseNpcController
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

        // Combat overrides both sight and spotting, so the head turn and icon are switched off.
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

        // Spotting progress pauses while ragdolled or confused, and is skipped when either
        // component is missing.
        if (!IsRagdoll && currentState.GetType() != typeof(ConfusedState) && Spotting && Sight)
        {
            Spotting.MyUpdate(IsAlerted, Sight.PlayerInSight);
        }
    }

    public bool ShrunkenAlert()
    {
        ChangeState<InitiateAlarmState>();
        // Always returns true, with no check of whether the alarm is already active.
        return true;
    }

    public override void PlayerSpotted()
    {
        // If (in ragdoll), (confused), or (in TakeDown), return
        if(IsRagdoll || currentState.GetType() == typeof(ConfusedState) || IsInTakeDownAnimation)
            return;
        
        // Start Panic State
        ChangeState<CivilianPanicState>();
    }

    public override void ProximityAlert()
    {
    }
}
