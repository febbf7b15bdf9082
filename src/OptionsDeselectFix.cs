/*
 * When this object is selected it reports option -1 to the OptionsTabbedMenu found at Start, and
 * does nothing if none was found.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OptionsDeselectFix : MonoBehaviour, ISelectHandler
{
    OptionsTabbedMenu optionsTabbedMenu;

    private void Start()
    {
        optionsTabbedMenu = FindObjectOfType<OptionsTabbedMenu>();
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (optionsTabbedMenu)
        {
            optionsTabbedMenu.OptionSelected(-1);
        }
    }
}
