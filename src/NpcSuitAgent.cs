/*
 * Suit-agent NPC that looks at the player while it sees them, and starts the alarm when a shrunken
 * agent or proximity alerts it.
 */
using UnityEngine;

public class NpcSuitAgent : BaseNpcController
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

        if (Sight.PlayerInSight)
        {
            HeadLookAtIk(Player.instance.headTransform);
        }
        else
        {
            ResetHeadLookAtIk();
        }
    }
    public void ShrunkenAlert()
    {
        // While the alarm is active, no second alarm state is started.
        if (AIDirector.instance.AlarmSystem.AlarmActive)
            return;

        ChangeState<InitiateAlarmState>();
    }

    public override void ProximityAlert()
    {
        // An agent that is already alerted or in a takedown ignores proximity, so it cannot
        // restart the alarm state.
        if(IsAlerted || IsInTakeDownAnimation)
            return;
        
        ChangeState<InitiateAlarmState>();
    }
}
