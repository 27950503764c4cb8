/*
 * Shows the price of the next garage slot on a button, using a cost table fetched through
 * GetGarageSlotCost.Send. OnEnable requests the table only while none is cached, and the callback
 * stores it, refreshes the display and hides the loading text. UpdatePriceInfo looks up the entry
 * for the player's garage_slots plus one and shows either the bills or the coins group, depending
 * on its currency. It records the currency that GetCurrencyType reports and broadcasts the cost,
 * or null, through UI_Garage_AddGarageCost.
 */
using UnityEngine;
using System.Collections.Generic;
using ELNONEX.HTTPRequests;
using ELNONEX.Event;
using ELNONEX.UI;

public class GarageAddSlotBtn : MonoBehaviour 
{	
	[SerializeField]
	RiText				m_loadingText;
	[SerializeField]
	GameObject			m_billsGo;
	[SerializeField]
	GameObject			m_coinsGo;
	[SerializeField]
	RiText				m_billPriceText;
	[SerializeField]
	RiText				m_coinPriceText;

	/// <summary>
	/// Starts false and changes only when the next slot's currency is hard or soft, so an unknown
	/// currency leaves the previous value, and GetCurrencyType reports soft until a hard price is
	/// seen.
	/// </summary>
	bool						m_useHardCurrency;
	Dictionary<int, GarageSlotCost>		m_data;
	public string GetCurrencyType()
	{
		return m_useHardCurrency == true ? "hard_currency" : "soft_currency";
	}
	public Dictionary<int, GarageSlotCost> m_SlotCostData
	{
		get{ return m_data; }
	}
	void OnEnable()
	{
		if( m_data == null )
		{
			m_loadingText.gameObject.SetActive( true );
			UpdateSlotPrice();
		}
	}

	public void UpdateSlotPrice()
	{
		GetGarageSlotCost.Send(OnGetSlotPriceDataComplete);
	}

	void OnGetSlotPriceDataComplete(Dictionary<int, GarageSlotCost> p_data)
	{
		m_data = p_data;

		UpdatePriceInfo();

		if( m_loadingText != null )
		{
			m_loadingText.gameObject.SetActive( false );
		}
	}

	public void UpdatePriceInfo()
	{
		LocalPlayerCtrl localPlayer = ELNONEX.Utils.Services.Get<ELNONEX.PlayerManager>().GetLocalPlayer(false);
		if(localPlayer != null && m_billsGo != null && m_coinsGo != null && m_billPriceText != null && m_coinPriceText != null)
		{
			// The lookup key is one past the profile's count: with garage_slots = 3, the entry
			// under key 4 is shown.
			int nextSlot = localPlayer.GetProfile().data.garage_slots + 1;
			if( m_data.ContainsKey(nextSlot) == true)
			{
				GarageSlotCost slotCost = m_data[nextSlot];
				if( slotCost.currency == "hard_currency")
				{
					m_billPriceText.text = slotCost.price.ToString("N0");
					m_billsGo.SetActive(true);
					m_coinsGo.SetActive(false);
					m_useHardCurrency = true;
				}	
				else if( slotCost.currency == "soft_currency")
				{
					m_coinPriceText.text = slotCost.price.ToString("N0");				
					m_billsGo.SetActive(false);
					m_coinsGo.SetActive(true);
					m_useHardCurrency = false;
				}
				else
				{
					m_billPriceText.text = string.Empty;
					m_coinPriceText.text = string.Empty;
					m_billsGo.SetActive(false);
					m_coinsGo.SetActive(false);
				}

				ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_Garage_AddGarageCost, slotCost);
			}
			else
			{
				// When the table has no entry for that key, both prices are blanked and both
				// groups are hidden, so listeners receive null instead of a cost.
				m_billPriceText.text = string.Empty;
				m_coinPriceText.text = string.Empty;

				m_billsGo.SetActive(false);
				m_coinsGo.SetActive(false);

				ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_Garage_AddGarageCost, null);
			}
		}
	}
}
