/*
 * On activation, goes straight into shrink panic, then ragdolls without force.
 */
using UnityEngine;

public class ShrunkenNpcOfficeManager : BaseNpcController
{
   public override void Activate()
   {
      base.Activate();

      // Go straight to alert 
      ChangeState<ShrinkPanicState>();

      RagdollWithoutForce();
   }
}
