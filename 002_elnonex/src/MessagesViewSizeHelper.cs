using UnityEngine;

/// <summary>
/// Sits on a chat's scrolled messages content and keeps its height: the messages' total height,
/// but never less than minHeight (the visible area), and moves the content as rows are added.
/// </summary>
public class MessagesViewSizeHelper : MonoBehaviour
{
    public int minHeight;

    private float m_contentHeight;

    private RectTransform RectTransform
    {
        get { return (RectTransform)transform; }
    }

    /// <summary>
    /// Back to no messages: minimum height, at the top.
    /// </summary>
    public void Reset()
    {
        m_contentHeight = 0f;
        RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x, minHeight);
        RectTransform.anchoredPosition = new Vector2(RectTransform.anchoredPosition.x, 0f);
    }

    public void AddContentHeight(float height)
    {
        m_contentHeight += height;
        RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x, Mathf.Max(minHeight, m_contentHeight));
    }

    /// <summary>
    /// True while the messages still fit in the minimum height.
    /// </summary>
    public bool IsMinHeight()
    {
        return m_contentHeight <= minHeight;
    }

    public void AddPosY(float y)
    {
        RectTransform.anchoredPosition = new Vector2(RectTransform.anchoredPosition.x, RectTransform.anchoredPosition.y + y);
    }
}
