/*
 * Derives from BehaviourBase and overrides OnReactivate with an empty body.
 */
using UnityEngine;
using RootMotion.Dynamics;
using RootMotion.FinalIK;
using Sirenix.OdinInspector;
using Facepunch.Steamworks;

public class ForceRagdollBehaviour : BehaviourBase
{

    public override void OnReactivate()
    {
    }
}
