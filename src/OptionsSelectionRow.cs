/*
 * Tells the options menu which row, by optionID, has just been selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OptionsSelectionRow : MonoBehaviour, ISelectHandler
{
    public int optionID;

    public void OnSelect(BaseEventData eventData)
    {
        Menu<OptionsTabbedMenu>.Instance.OptionSelected(optionID);
    }
}
