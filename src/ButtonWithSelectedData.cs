/*
 * A Unity UI button that records in isSelected whether it currently holds selection, updating the
 * flag before passing each select or deselect event on to the base button.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonWithSelectedData : Button
{
    public bool isSelected { get; private set; }

    public override void OnSelect(BaseEventData eventData)
    {
        isSelected = true;
        base.OnSelect(eventData);
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        isSelected = false;
        base.OnDeselect(eventData);
    }
}
