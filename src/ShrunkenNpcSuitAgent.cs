/*
 * On activation, goes straight into shrink panic, then ragdolls without force.
 */
using UnityEngine;
public class ShrunkenNpcSuitAgent : BaseNpcController
{
   public override void Activate()
   {
      base.Activate();

      // Go straight to alert 
      ChangeState<ShrinkPanicState>();

      RagdollWithoutForce();
   }
}
