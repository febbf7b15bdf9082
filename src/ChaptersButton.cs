/*
 * A menu button that reports to a shared ChaptersMenuScroll: selecting it passes its id to
 * ButtonSelected, and hovering or pressing it sets the scroll's useMouse flag. Both id and
 * chaptersMenuScroll must be set before the first select or pointer event, because those overrides
 * use the scroll.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChaptersButton : Button
{
    public int id { get; set; }
    public ChaptersMenuScroll chaptersMenuScroll { get; set; }
    public bool isSelected { get; private set; }

    public override void OnSelect(BaseEventData eventData)
    {
        isSelected = true;
        chaptersMenuScroll.ButtonSelected(id);
        base.OnSelect(eventData);
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        isSelected = false;
        base.OnDeselect(eventData);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        // Hovering switches the scroll to mouse mode before the base hover handling runs.
        chaptersMenuScroll.useMouse = true;
        base.OnPointerEnter(eventData);
    }


    public override void OnPointerDown(PointerEventData eventData)
    {
        // After the base press, whose selection turns mouse mode off in OnSelect.
        base.OnPointerDown(eventData);
        chaptersMenuScroll.useMouse = true;
    }
}
