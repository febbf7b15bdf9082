/*
 * Shrunken hacker: activation runs only the base setup, starting no state.
 */
using UnityEngine;

public class ShrunkenNpcHacker : BaseNpcController
{
    public override void Activate()
    {
        base.Activate();
    }
}
