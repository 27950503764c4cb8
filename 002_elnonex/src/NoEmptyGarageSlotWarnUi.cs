/*
 * Shows the price in the garage-slot warning popup and picks which currency icon goes beside it.
 * The currency key decides the icon; an unrecognised key logs an error and hides both icons and
 * the price text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NoEmptyGarageSlotWarnUi : TwoBtnDialoguePopup
{
    [SerializeField]
    Image m_billIcon;

    [SerializeField]
    Image m_coinIcon;

    [SerializeField]
    TextMeshProUGUI m_price;

    public NoEmptyGarageSlotWarnUi()
    {

    }

    public void SetCurrencyAndPrice(string p_currency, int p_price)
    {
        m_price.text = p_price.ToString();

        // With the literal on the left, a null key matches neither branch and falls through to the
        // error case.
        if ("hard_currency" == p_currency)
        {
            m_billIcon.gameObject.SetActive(true);
            m_coinIcon.gameObject.SetActive(false);
        }
        else if ("soft_currency" == p_currency)
        {
            m_billIcon.gameObject.SetActive(false);
            m_coinIcon.gameObject.SetActive(true);
        }
		else 
		{
			RiDebug.LogError(string.Format("Unknown currency: {0}", p_currency));
			m_billIcon.gameObject.SetActive (false);
			m_coinIcon.gameObject.SetActive (false);
            m_price.text = string.Empty;
		}
    }
}
