/*
 * Scientist behaviour that mirrors the guard's head-look, indicator and spotting loop, but reacts
 * to being spotted by panicking instead of raising an alarm. Proximity alerts are handled as
 * sightings, while ShrunkenAlert goes straight to the alarm state.
 */
using UnityEngine;

public class NpcHeadScientist : BaseNpcController
{
    public override void Activate()
    {
        base.Activate();

        // Start the state machine
        if (currentState != null)
            currentState.StateStart(this);
        else if (StartingState != StateName.None)
            ChangeToStartingState();
    }

    protected override void Update()
    {
        base.Update();
        if (!IsInCombat)
        {
            // Out of combat, the head tracks the player and the indicator shows while the player
            // is seen or spotting is under way.
            if (Sight.PlayerInSight || Spotting.IsSpotting) // Look at player if spotting or spots player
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
        }
        else // In Combat
        {
            ResetHeadLookAtIk();
            if (enemyStatusIndicator)
            {
                enemyStatusIndicator.gameObject.SetActive(false);
                enemyStatusIndicator.UpdateIconProgress(Spotting.verifyPercentage);
            }
        }

        // Only attemp to spot player if the current state allows it
        if (!IsRagdoll && currentState.GetType() != typeof(ConfusedState))
            if (Spotting && Sight)
                Spotting.MyUpdate(IsAlerted, Sight.PlayerInSight);
    }

    public bool ShrunkenAlert()
    {
        ChangeState<InitiateAlarmState>();
        return true;
    }

    public override void PlayerSpotted()
    {
        if (IsRagdoll || currentState.GetType() == typeof(ConfusedState) || IsInTakeDownAnimation)
            return;

        // Panics without calling the alarm system.
        ChangeState<CivilianPanicState>();
    }

    public override void ProximityAlert()
    {
        PlayerSpotted();
    }
}
