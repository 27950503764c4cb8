/*
 * Holds a result card's serialized references, hands out its base card view, and lets callers set
 * the award amount text and its color.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.UI;

public class ResultCardView : MonoBehaviour
{
    [SerializeField]
    private BaseCardView m_baseCardView;
    [SerializeField]
    private RiText m_awardAmountText;
    
    public BaseCardView GetBaseCardView()
    {
        return m_baseCardView;

    }

    public void SetAwardAmountText(string text)
    {
        m_awardAmountText.text = text;
    }

    public void SetAwardAmountTextColor(Color color)
    {
        m_awardAmountText.color = color;
    }

}
