// Stand-in for Unity UI's GraphicRaycaster: finds the graphics under a screen point among the canvas's children:
// the active ones that take raycasts and whose rect, placed as their transforms place it, holds the point. The
// canvas is taken as screen space, with world x/y as screen pixels; the topmost (last drawn) comes first.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects
        {
            None
        }

        bool m_IgnoreReversedGraphics = true;
        BlockingObjects m_BlockingObjects = BlockingObjects.None;

        public bool ignoreReversedGraphics
        {
            get { return m_IgnoreReversedGraphics; }
            set { m_IgnoreReversedGraphics = value; }
        }

        public BlockingObjects blockingObjects
        {
            get { return m_BlockingObjects; }
            set { m_BlockingObjects = value; }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            Vector3[] corners = new Vector3[4];
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                Graphic graphic = graphics[i];
                if (!graphic.raycastTarget || !graphic.IsActive() || graphic.rectTransform == null)
                {
                    continue;
                }

                graphic.rectTransform.GetWorldCorners(corners);
                Vector2 point = eventData.position;
                if (point.x >= Mathf.Min(corners[0].x, corners[2].x) && point.x <= Mathf.Max(corners[0].x, corners[2].x)
                    && point.y >= Mathf.Min(corners[0].y, corners[2].y) && point.y <= Mathf.Max(corners[0].y, corners[2].y))
                {
                    RaycastResult result = new RaycastResult();
                    result.gameObject = graphic.gameObject;
                    resultAppendList.Add(result);
                }
            }
        }
    }
}
