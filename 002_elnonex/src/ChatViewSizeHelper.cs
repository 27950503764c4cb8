/*
 * Sets a TextMeshPro element's RectTransform height to the text's preferred height, never below
 * minHeight, when the object is enabled or CorrectSize is called.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ChatViewSizeHelper : MonoBehaviour
{
    public int minHeight;

    private RectTransform m_rectTrans;
    private TextMeshProUGUI m_textMesh;
    private void Awake()
    {
        m_rectTrans = GetComponent<RectTransform> ();
        m_textMesh = GetComponent<TextMeshProUGUI> ();
    }
	
	// Update is called once per frame
	void Update () {
	    
	}

    void OnEnable()
    {
        CorrectSize ();
    }

    public void CorrectSize()
    {
        if (m_rectTrans != null && m_textMesh != null) {
            Vector2 newSize = m_rectTrans.sizeDelta;
            newSize.y = m_textMesh.GetPreferredValues ().y;
            // Clamps from below, so a preferred height of 12 with minHeight 40 gives 40.
            newSize.y = newSize.y >= minHeight ? newSize.y : minHeight;
            m_rectTrans.sizeDelta = newSize;
        }
    }
}
