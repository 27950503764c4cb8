/*
 * Lays out an icon and a text side by side, centred as a pair, by moving both along x. Each setter
 * changes the content or the icon's visibility, then calls UpdatePosition to recompute both
 * positions.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.RB.Data;

public class IconWithText : MonoBehaviour
{
    [SerializeField] Image _icon;
    [SerializeField] Text _text;
    [SerializeField] Sprite[] m_iconSprites;
    [SerializeField] bool m_frontIcon = true;
    [SerializeField] float m_iconScale = 1.0f;

    float m_spaceRatio = 0.25f;
    Vector3 m_tempPosition;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            UpdatePosition();
        }
    }

    // 設定文字
    public void SetText(string value)
    {
        _text.text = value;
        UpdatePosition();
    }

    // 設定是否顯示 icon
    public void SetIcon(bool enable)
    {
        _icon.gameObject.SetActive(enable);

        UpdatePosition();
    }

    // 設定 icon sprite
    public void SetIconSprite(IAPSettings.EItemType p_itemType)
    {
        // The item type's enum value indexes the sprite array; a value past the end hides the icon
        // instead.
        if ((int)p_itemType < m_iconSprites.Length)
        {
            _icon.sprite = m_iconSprites[(int)p_itemType];
            _icon.gameObject.SetActive(true);
            // Native size is applied before scaling, so the width used in UpdatePosition is the
            // sprite width times m_iconScale.
            _icon.SetNativeSize();
            _icon.transform.localScale = Vector3.one * m_iconScale;
        }
        else { _icon.gameObject.SetActive(false); }

        UpdatePosition();
    }

    void UpdatePosition()
    {
        // 如果 icon 沒顯示
        if (!_icon.gameObject.activeSelf)
        {
            // 位置設為0
            m_tempPosition = _text.transform.localPosition;
            m_tempPosition.x = 0;

            _text.transform.localPosition = m_tempPosition;

            return;
        }

        // Text width is estimated as character count times 0.40625 of the font size, not measured.
        // Example: font 32, text "100", icon 40 wide at scale 1 gives 13 per character and a width
        // of 39. The offset is (39+40)/2 + 13*0.25 = 42.75, so icon x = -22.75 and text x = 20.
        float m_fontSize = _text.fontSize * 0.40625f;
        // text 寬度
        float m_textWidth = _text.text.Length * m_fontSize;
        // icon 寬度
        float m_iconWidth = _icon.rectTransform.rect.width * _icon.transform.localScale.x;
        // offset  
        float m_offset = ((m_textWidth + m_iconWidth) / 2.0f) + (m_fontSize * m_spaceRatio);

        float m_iconPosX = -m_offset + (m_iconWidth / 2.0f);
        float m_textPosX = m_iconWidth / 2.0f;

        // With the icon placed after the text, both positions are mirrored.
        if (!m_frontIcon)
        {
            m_iconPosX = m_offset - (m_iconWidth / 2.0f);
            m_textPosX *= -1;
        }

        // Icon localPosition 設置
        m_tempPosition = _icon.transform.localPosition;
        m_tempPosition.x = m_iconPosX;

        _icon.transform.localPosition = m_tempPosition;

        // Text localPosition 設置        
        m_tempPosition = _text.transform.localPosition;
        m_tempPosition.x = m_textPosX;

        _text.transform.localPosition = m_tempPosition;
    }
}
