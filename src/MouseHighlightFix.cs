/*
 * Pointing at this object makes it the EventSystem's selected object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MouseHighlightFix : MonoBehaviour, IPointerEnterHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        EventSystem.current.SetSelectedGameObject(gameObject);
    }
}
