/*
 * Passive view for a daily-deal promo card: each setter writes one text field or toggles one
 * element, and the caller supplies already formatted strings.
 */
using UnityEngine.UI;
using UnityEngine;

public class DailyDealPromoItemView : MonoBehaviour
{
    [SerializeField]
    private Text m_titleName;
    [SerializeField]
    private Button m_buyButton;
    [SerializeField]
    private Text m_price;
    [SerializeField]
    private Text m_soldOut;
    [SerializeField]
    private Text m_leftCurrencyAmount;
    [SerializeField]
    private Text m_rightCurrencyAmount;
    [SerializeField]
    private Text m_expiredTime;
    [SerializeField]
    private Image m_carIcon;
    [SerializeField]
    private Image m_leftCurrencyIcon;
    [SerializeField]
    private Image m_rightCurrencyIcon;
    [SerializeField]
    private Button m_infoButton;

    public void SetTitleName(string text)
    {
        m_titleName.text = text;
    }

    public void SetIapPrice(string text)
    {
        m_price.text = text;
    }

    public void SetLeftCurrencyAmount(string text)
    {
        m_leftCurrencyAmount.text = text;
    }

    public void SetRightCurrencyAmount(string text)
    {
        m_rightCurrencyAmount.text = text;
    }

    public void SetExpiredTime(string text)
    {
        m_expiredTime.text = text;
    }

    public void SetSoldOutButton(bool active)
    {
        // A sold-out card keeps the buy button visible but not clickable, and swaps the price text
        // for the sold-out label.
        m_buyButton.interactable = !active;
        m_price.gameObject.SetActive(!active);
        m_soldOut.gameObject.SetActive(active);
    }

    public void SetInfoButtonActive(bool active)
    {
        // Only visibility changes here; no click handler is attached in this class.
        m_infoButton.gameObject.SetActive(active);
    }
}
