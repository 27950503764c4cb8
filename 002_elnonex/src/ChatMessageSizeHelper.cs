/*
 * On enable, resizes the TextTitle child to a fixed width of 2048 and to the height reported by
 * the ChatMessageUiView on the same object. If the child or the view is missing, nothing changes.
 */
using UnityEngine;
using ELNONEX.Utils;
using ELNONEX.UI;

public class ChatMessageSizeHelper : MonoBehaviour
{
    private RectTransform m_rectTrans;
    private RiText m_textMesh;


    private void Awake()
    {
        // Get components
        m_rectTrans = GameObjectUtils.GetChildComponentByPath<RectTransform>(gameObject, "TextTitle");
        m_textMesh = GameObjectUtils.GetChildComponentByPath<RiText>(gameObject, "TextTitle");
    }

    private void OnEnable()
    {
        CorrectSize();
    }

    public void CorrectSize()
    {
        if (m_rectTrans != null && m_textMesh != null)
        {
            ChatMessageUiView charUI = GetComponent<ChatMessageUiView>();
            if (charUI != null)
            {
                m_rectTrans.sizeDelta = new Vector2(2048.0f, charUI.GetHeight());
            }
        }
    }
}
