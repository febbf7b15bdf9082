/*
 * Base for HUD panels whose Show property hides or shows them by setting the CanvasGroup alpha to
 * 0 or 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDBase : MonoBehaviour
{
    [System.NonSerialized]
    public CanvasGroup canvasGroup;
    bool show = true;

    protected virtual void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public bool Show
    {
        get
        {
            return show;
        }
        set
        {
            // Without a CanvasGroup the set is ignored and Show keeps its old value.
            if(!canvasGroup)
            {
                return;
            }

            canvasGroup.alpha = (value ? 1 : 0);

            show = value;
        }
    }
}
