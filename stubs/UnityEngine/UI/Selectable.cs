// Stand-in for Unity's UI Selectable, Navigation and Button: selection through the EventSystem, interactability
// (own flag and parent CanvasGroups), and Button's onClick on submit or click.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation
    {
        [Flags]
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        [SerializeField] Mode m_Mode;
        [SerializeField] Selectable m_SelectOnUp;
        [SerializeField] Selectable m_SelectOnDown;
        [SerializeField] Selectable m_SelectOnLeft;
        [SerializeField] Selectable m_SelectOnRight;

        public Mode mode { get => m_Mode; set => m_Mode = value; }
        public Selectable selectOnUp { get => m_SelectOnUp; set => m_SelectOnUp = value; }
        public Selectable selectOnDown { get => m_SelectOnDown; set => m_SelectOnDown = value; }
        public Selectable selectOnLeft { get => m_SelectOnLeft; set => m_SelectOnLeft = value; }
        public Selectable selectOnRight { get => m_SelectOnRight; set => m_SelectOnRight = value; }

        public static Navigation defaultNavigation => new Navigation { m_Mode = Mode.Automatic };
    }

    /// <summary>
    /// Navigation is only stored here: this Selectable has no OnMove, so arrow keys or a gamepad
    /// never move the selection to selectOnUp and the like, unlike Unity's Selectable, which
    /// implements IMoveHandler; here only Mode.None has an effect, in OnPointerDown.
    /// </summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler,
        IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] bool m_Interactable = true;

        public Navigation navigation { get => m_Navigation; set => m_Navigation = value; }

        /// <summary>Making the selected object non-interactable clears the selection, as in Unity.</summary>
        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
            }
        }

        /// <summary>Interactable unless its own flag is off or an enabled CanvasGroup above it (up to one that
        /// ignores parent groups) is not interactable.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable) return false;
                    if (group.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        // Unity changes only the look (colour transitions) on these; nothing is drawn here.
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }

        /// <summary>Pressing on a selectable selects it.</summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && m_Navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }
}
