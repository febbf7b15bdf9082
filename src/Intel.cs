using UnityEngine;

public class Intel : InteractableItem
{
    /// <summary>
    /// Reports the find and then hides itself, so each piece of intel is collected once.
    /// </summary>
    public override void Toggle()
    {
        base.Toggle();
        if (QuaternionManager.instance)
        {
            QuaternionManager.instance.CompleteSearchForIntel(false);
        }
        gameObject.SetActive(false);
    }
}
