// Stand-in for Unity UI's LayoutUtility: the preferred size of an object from its components: the largest of its
// texts' preferred sizes and its LayoutElement's minimum, a LayoutElement's preferred height taking over.
using TMPro;

namespace UnityEngine.UI
{
    public static class LayoutUtility
    {
        /// <summary>
        /// Unity also asks images and layout groups, where a group gives the size of its children.
        /// This stub counts only texts and a LayoutElement, so an image or a group alone gives 0
        /// here.
        /// </summary>
        public static float GetPreferredWidth(RectTransform rect)
        {
            float width = 0f;
            foreach (Text text in rect.GetComponents<Text>())
            {
                if (text.isActiveAndEnabled)
                {
                    width = Mathf.Max(width, text.preferredWidth);
                }
            }
            foreach (TMP_Text text in rect.GetComponents<TMP_Text>())
            {
                if (text.isActiveAndEnabled)
                {
                    width = Mathf.Max(width, text.preferredWidth);
                }
            }
            LayoutElement element = rect.gameObject.FindComponent(typeof(LayoutElement)) as LayoutElement;
            if (element != null && element.isActiveAndEnabled)
            {
                width = Mathf.Max(width, element.minWidth);
            }
            return width;
        }

        public static float GetPreferredHeight(RectTransform rect)
        {
            float height = 0f;
            foreach (Text text in rect.GetComponents<Text>())
            {
                if (text.isActiveAndEnabled)
                {
                    height = Mathf.Max(height, text.preferredHeight);
                }
            }
            foreach (TMP_Text text in rect.GetComponents<TMP_Text>())
            {
                if (text.isActiveAndEnabled)
                {
                    height = Mathf.Max(height, text.preferredHeight);
                }
            }
            LayoutElement element = rect.gameObject.FindComponent(typeof(LayoutElement)) as LayoutElement;
            if (element != null && element.isActiveAndEnabled)
            {
                if (element.preferredHeight >= 0f)
                {
                    height = element.preferredHeight;
                }
                height = Mathf.Max(height, element.minHeight);
            }
            return height;
        }
    }
}
