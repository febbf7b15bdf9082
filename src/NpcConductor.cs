/*
 * Conductor behaviour: patrols from activation, turns its head toward a visible player, and feeds
 * Spotting every frame. A completed spot resets the tutorial to a checkpoint, or raises an alarm
 * outside it.
 */
using UnityEngine;

public class NpcConductor : BaseNpcController
{
    public override void Activate()
    {
        base.Activate();

        ChangeState<PatrolState>();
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

        if (Spotting && Sight)
            Spotting.MyUpdate(IsAlerted, Sight.PlayerInSight);
    }

    public override void PlayerSpotted()
    {
        if (isTutorial)
        {
            if (currentState.GetType() == typeof(ToiletState))
                return;
            if (TrainManager.instance)
            {
                TrainManager.instance.BackToCheckpoint();
                Spotting.verifyPercentage = 0f;
            }
        }
        else
        {
            ChangeState<InitiateAlarmState>();
        }
    }

    /// <summary>
    /// Always enters the alarm state and returns true.
    /// </summary>
    public bool ShrunkenAlert()
    {
        ChangeState<InitiateAlarmState>();
        return true;
    }
}
