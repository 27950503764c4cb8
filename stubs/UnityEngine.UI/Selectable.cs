// Stand-in for Unity UI's Selectable: the base of the controls (buttons, toggles, sliders, input fields). It holds
// whether it is interactable and its target graphic; Select hands it to the event system, which calls OnSelect.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        Graphic m_TargetGraphic;
        bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>
        /// On a blank placeholder the target is the control's own Image, as a prefab would wire it.
        /// </summary>
        public Graphic targetGraphic
        {
            get
            {
                if (m_TargetGraphic == null && gameObject.IsPlaceholder)
                {
                    m_TargetGraphic = GetComponent<Image>();
                }
                return m_TargetGraphic;
            }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
        }

        /// <summary>
        /// Interactable when its own flag is set and no CanvasGroup above it turns interaction off.
        /// </summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }

            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.gameObject.FindComponent(typeof(CanvasGroup)) as CanvasGroup;
                if (group != null && group.enabled)
                {
                    if (!group.interactable)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        break;
                    }
                }
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }
}
