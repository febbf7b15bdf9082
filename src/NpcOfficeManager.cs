/*
 * Office-manager NPC that registers itself as the static instance on activation. It turns its head
 * toward the player while its sight reports them, and starts the alarm on a shrunken alert unless
 * the alarm is already active.
 */
using UnityEngine;

public class NpcOfficeManager : BaseNpcController
{
    public static NpcOfficeManager instance;
    
    public override void Activate()
    {
        // Set before base activation, so the static holds the most recently activated office
        // manager.
        instance = this;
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

    public override void PlayerSpotted()
    {
    }

    public void ShrunkenAlert()
    {
        if (AIDirector.instance.AlarmSystem.AlarmActive)
            return;

        ChangeState<InitiateAlarmState>();
    }

    public override void ProximityAlert()
    {
    }
}
