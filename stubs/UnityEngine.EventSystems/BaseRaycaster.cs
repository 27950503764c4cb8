// Stand-in for Unity's UnityEngine.EventSystems.BaseRaycaster: a raycaster registers itself while enabled, and the
// event system asks every registered one for the objects under a screen point.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Raycasters.Contains(this))
            {
                s_Raycasters.Add(this);
            }
        }

        protected override void OnDisable()
        {
            s_Raycasters.Remove(this);
            base.OnDisable();
        }
    }
}
