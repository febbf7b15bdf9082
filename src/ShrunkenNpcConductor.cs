using UnityEngine;

/// <summary>
/// Calls no base Activate before panicking and going limp.
/// </summary>
public class ShrunkenNpcConductor : BaseNpcController
{
    public override void Activate()
    {
        // Start the state machine
        ChangeState<ShrinkPanicState>();
        RagdollWithoutForce();
    }
}
