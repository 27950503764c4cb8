/*
 * Exposes setters that write sprites, text, size and position straight into the serialized Image
 * and RiText references of one card view. Setting the name image also turns on the name parent
 * object, which no other setter does, so the name area stays hidden until a name sprite is given.
 */
using ELNONEX.UI;
using UnityEngine;
using UnityEngine.UI;

public class BaseCardView : MonoBehaviour {
    [SerializeField] private Image m_rarityImage = null;
    [SerializeField] private Image m_cardImage = null;

    [SerializeField] GameObject m_cardNameParent = null;
    [SerializeField] Image m_cardNameImage = null;
    [SerializeField] RiText m_cardNameText = null;

    public void SetRarityImage(Sprite sprite)
    {
        m_rarityImage.sprite = sprite;
    }

    public void SetCardImage(Sprite sprite)
    {
        m_cardImage.sprite = sprite;
    }

    public void SetCardImageSize(Vector2 size)
    {
        m_cardImage.rectTransform.sizeDelta = size;
    }

    public void SetCardImagePosition(Vector3 position)
    {
        m_cardImage.rectTransform.localPosition = position;
    }

    public void SetCardNameImage(Sprite sprite)
    {
        m_cardNameParent.SetActive(true);
        m_cardNameImage.sprite = sprite;
    }

    public void SetCardNameText(string text)
    {
        m_cardNameText.text = text;
    }

}
