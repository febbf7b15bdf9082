/*
 * Base for switchable scene objects. Toggle flips isOn and fires interactEvent only while
 * interactable is set, and the two ToggleInteractable overloads change that flag.
 */
using UnityEngine;
using UnityEngine.Events;

public class InteractableItem : MonoBehaviour
{
    public bool isOn;
    [SerializeField] public bool interactable = true;
    public InteractState interactState = InteractState.Both;

    public UnityEvent interactEvent;

    public string objectIdForSave;

    public void ToggleInteractable()
    {
        interactable = !interactable;
    }

    public void ToggleInteractable(bool state)
    {
        interactable = state;
    }

    public virtual void Toggle()
    {
        if (!interactable) return;
        isOn = !isOn;
        interactEvent.Invoke();
    }
}
