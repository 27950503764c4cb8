// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the first enabled one is EventSystem.current; it runs
// raycasts through the enabled raycasters and keeps the selected object, telling a Selectable when it is selected
// or deselected. It reads no input and sends no pointer events by itself.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        GameObject m_CurrentSelected;

        /// <summary>
        /// The first of the enabled event systems, so a new one made before the old one is destroyed takes over.
        /// </summary>
        public static EventSystem current
        {
            get { return s_EventSystems.Count > 0 ? s_EventSystems[0] : null; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            s_EventSystems.Remove(this);
            base.OnDisable();
        }

        /// <summary>
        /// Fills raycastResults with the objects under eventData.position, from every enabled raycaster.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (BaseRaycaster raycaster in BaseRaycaster.s_Raycasters.ToArray())
            {
                if (raycaster != null && raycaster.IsActive())
                {
                    raycaster.Raycast(eventData, raycastResults);
                }
            }
        }

        /// <summary>
        /// Deselects the object selected before and selects this one, calling OnDeselect/OnSelect on their Selectables.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_CurrentSelected == selected)
            {
                return;
            }

            GameObject previous = m_CurrentSelected;
            m_CurrentSelected = selected;

            if (previous != null)
            {
                Selectable previousSelectable = previous.FindComponent(typeof(Selectable)) as Selectable;
                if (previousSelectable != null)
                {
                    previousSelectable.OnDeselect(new BaseEventData(this));
                }
            }

            if (selected != null)
            {
                Selectable selectable = selected.FindComponent(typeof(Selectable)) as Selectable;
                if (selectable != null)
                {
                    selectable.OnSelect(new BaseEventData(this));
                }
            }
        }
    }
}
