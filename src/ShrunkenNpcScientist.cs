/*
 * On activation, goes straight into shrink panic, then ragdolls without force.
 */
using UnityEngine;

public class ShrunkenNpcScientist : BaseNpcController
{
   public override void Activate()
   {
      base.Activate();

      // Go straight to alert 
      ChangeState<ShrinkPanicState>();

      RagdollWithoutForce();
   }
}
