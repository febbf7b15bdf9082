/*
 * Shrunken conductor: activation enters ShrinkPanicState and then ragdolls without applying force.
 */
using UnityEngine;

public class ShrunkenNpcConductor : BaseNpcController
{
    public override void Activate()
    {
        base.Activate();

        // Start the state machine
        ChangeState<ShrinkPanicState>();
        RagdollWithoutForce();
    }
}
