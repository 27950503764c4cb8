// Stand-in for Unity UI's LayoutGroup: the base of the layout groups; holds the padding around the children. No
// layout pass runs, so the children keep the places they are given.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        RectOffset m_Padding = new RectOffset();

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }
    }
}
