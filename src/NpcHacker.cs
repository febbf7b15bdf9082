/*
 * Non-hostile NPC that only turns its head toward a visible player; it does no spotting of its
 * own. Being hit with the shrink ray reports the shrink objective after the base handling.
 */
using UnityEngine;

public class NpcHacker : BaseNpcController
{
    public static NpcHacker instance;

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

        if (Sight.PlayerInSight)
        {
            HeadLookAtIk(Player.instance.headTransform);
        }
        else
        {
            ResetHeadLookAtIk();
        }
    }

    public override void OnWasHitWithShrinkRay()
    {
        base.OnWasHitWithShrinkRay();
        if (QuaternionManager.instance)
        {
            QuaternionManager.instance.CompleteShrinkHacker();
        }
    }
}
