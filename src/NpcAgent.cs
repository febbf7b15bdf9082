/*
 * Guard behaviour on top of BaseNpcController. Each frame it turns the head toward the player and
 * shows the spotting progress while out of combat, and feeds Spotting unless ragdolled or
 * confused. A completed spot raises the alarm, or in the tutorial sends the player back to a
 * checkpoint. ProximityAlert and ShrunkenAlert route into the same alarm path.
 */
using UnityEngine;

public class NpcAgent : BaseNpcController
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
            if (Sight.PlayerInSight || Spotting.IsSpotting) // Look at player if spotting or spots player
            {
                HeadLookAtIk(Player.instance.headTransform);
                if (enemyStatusIndicator)
                {
                    enemyStatusIndicator.gameObject.SetActive(true);
                    // Progress is also pushed while the indicator is hidden, so it is current the
                    // moment it shows again.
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

    public override void PlayerSpotted()
    {
        // Ragdolled, confused or takedown-animating agents ignore sightings entirely.
        if (IsRagdoll || currentState.GetType() == typeof(ConfusedState) || IsInTakeDownAnimation)
            return;

        // If in Combat, verify position
        if (IsInCombat)
        {
            AIDirector.instance.AlarmSystem.VerifyPlayerPosition();
            return;
        }

        // Detection is raised before the tutorial branch, so it also fires in the tutorial, even
        // in ToiletState.
        AIDirector.instance.AlarmSystem.Detected();

        if (isTutorial)
        {
            if (currentState.GetType() == typeof(ToiletState))
                return;
            if (TrainManager.instance)
            {
                TrainManager.instance.BackToCheckpoint();
                // Zeroing the meter stops the same sighting from triggering another reset right
                // after the checkpoint load.
                Spotting.verifyPercentage = 0f;
            }
            return;
        }

        ChangeState<InitiateAlarmState>();
        AIDirector.instance.AlarmSystem.VerifyPlayerPosition();
    }

    public void ShrunkenAlert()
    {
        // An active alarm makes this a no-op, unlike PlayerSpotted.
        if (AIDirector.instance.AlarmSystem.AlarmActive)
            return;

        if (IsRagdoll || currentState.GetType() == typeof(ConfusedState) || IsInTakeDownAnimation)
            return;

        ChangeState<InitiateAlarmState>();
    }

    public override void ProximityAlert()
    {
        PlayerSpotted();
    }
}
