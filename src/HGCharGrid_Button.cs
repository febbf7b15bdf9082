/*
 * Links a grid button to its HGCharGrid. Initialize stores the button's index and its grid, a
 * click forwards that index, and the event system's select and deselect callbacks keep isSelected
 * up to date.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HGCharGrid_Button : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    public int id;
    public Button button;
    private HGCharGrid hgCharGrid;
    public bool isSelected;

    public void Initialize(int _id, HGCharGrid _hgCharGrid)
    {
        id = _id;
        hgCharGrid = _hgCharGrid;
    }

    public void OnClick()
    {
        // hgCharGrid is only set by Initialize, so Initialize has to run before the first click.
        hgCharGrid.ButtonClick(id);
    }
    
    public void OnSelect(BaseEventData eventData)
    {
        isSelected = true;
    }

    public void OnDeselect(BaseEventData eventData)
    {
        isSelected = false;
    }
}
