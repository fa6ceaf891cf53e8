// Stands in for Unity's UnityEngine.UI Selectable and Button: a click that reaches an active,
// interactable button invokes onClick.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public enum Transition
        {
            None,
            ColorTint
        }

        public Transition transition = Transition.ColorTint;
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Unlike Unity's Button, the pointer button and a parent CanvasGroup's interactable
            // flag are not checked.
            if (enabled && gameObject.activeInHierarchy && interactable)
            {
                m_OnClick.Invoke();
            }
        }
    }
}
