using UnityEngine;

public class Intel : InteractableItem
{
    /// <summary>
    /// Reports the find and then hides itself, so each piece of intel is collected once; locked
    /// intel (not interactable) is left alone.
    /// </summary>
    public override void Toggle()
    {
        if (!interactable) return;
        base.Toggle();
        if (QuaternionManager.instance)
        {
            QuaternionManager.instance.CompleteSearchForIntel(false);
        }
        gameObject.SetActive(false);
    }
}
