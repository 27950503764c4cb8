/*
 * Displays the local player's coin and bill counts and opens the shop from them. Show and Hide
 * toggle the bar and both currency objects, and Show refreshes the counts from PlayerManager. A
 * click on either currency plays a sound. If the network check passes it opens the shopping popup
 * in Exchange or Purchase mode; otherwise it shows a dialog box.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ri;
using ELNONEX;
using ELNONEX.Utils;
using ELNONEX.RB.Data;

public class PlayerStatusBar : CommonUiBase 
{
    #region Vars

    /// <summary>
    /// Scene references assigned in the inspector. Show, Hide and UpdateCurrencies use them without
    /// null checks, except for the two text fields.
    /// </summary>
    [SerializeField]
	private GameObject     m_softCurrencyGo;
	[SerializeField]
	private GameObject     m_hardCurrencyGo;
	[SerializeField]
	private TextMeshProUGUI    m_softCurrencyText;
	[SerializeField]
	private TextMeshProUGUI    m_hardCurrencyText;
	
	[SerializeField]
	private Transform      m_bottomBarTrans;
	[SerializeField]
	private LobbyController m_lobbyManager;

	private ELNONEX.Event.GameEventListener m_eventListener;
	/// <summary>
	/// Not referenced by the shown methods.
	/// </summary>
	private GameObject m_buttonQuick1v1;

	#endregion Vars


	#region Properties

	public GameObject SoftCurrencyGo
	{
		get { return m_softCurrencyGo; }
	}

	#endregion Properties


	#region Unity

	private void Awake()
	{
	}

	#endregion Unity
	
	#region CommonUiBase
	
	public override void Show()
	{
		// Activates the root and both currency objects, then refreshes their texts, so the
		// displayed numbers are current each time the bar is shown.
		this.gameObject.SetActive(true);
		m_softCurrencyGo.SetActive(true);
		m_hardCurrencyGo.SetActive(true);
		//Refresh currency result
		UpdateCurrencies();
	}
	
	public override void Hide()
	{
		this.gameObject.SetActive(false);
		m_softCurrencyGo.SetActive(false);
		m_hardCurrencyGo.SetActive(false);
	}
	
	public override void Clear() {}
	#endregion
	#region Methods

	/// <summary>
	/// Called when [soft currency click].
	/// </summary>
	public void OnSoftCurrencyClick()
	{
        ManagerComponent<SoundManager>.Instance.PlaySfx(47);
        // Both currency handlers call GetGarageObj on the lobby controller before the network
        // check, whether or not the shop opens.
        m_lobbyManager.GetGarageObj();

		// With a network connection, the shop opens in Exchange mode and a purchase start is
		// recorded. Without one, a dialog box with localized title, body and button text and no
		// button callback is shown, then moved to the last sibling so it draws on top.
		if(Tools.Network.CheckNetwork())
		{
			ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<ShoppingUi>("Assets/Bundles/UIPrefabs/Popup/ShoppingUi.prefab",
				(ShoppingUi p_popup) =>
				{
					p_popup.SetType(IAPSettings.EProductType.Exchange);
					p_popup.Show();
				});
		    Services.Get<AnalyticsManager>().RecordPurchaseStart(1);
		}
	    else
	    {
	        ManagerComponent<PopupManager>.Instance.LoadDialogBox(p_popup => {
	            p_popup.SetTitle(LocalizationManager.Localize(110));
	            p_popup.SetBodyText(LocalizationManager.Localize(111));
	            p_popup.SetBtnText(LocalizationManager.Localize(13));
	            p_popup.SetBtnCb(null);
	            p_popup.transform.SetAsLastSibling();
	        },true);
	    }
			
	}

	/// <summary>
	/// Called when [hard currency click].
	/// </summary>
	public void OnHardCurrencyClick()
	{        
        ManagerComponent<SoundManager>.Instance.PlaySfx(45);
        m_lobbyManager.GetGarageObj();

		if(Tools.Network.CheckNetwork())
		{
            // Same flow as the soft-currency click, but the shop opens in Purchase mode and
            // analytics records the bill purchase before the popup loads.
            Services.Get<AnalyticsManager>().OnPurchaseBill();
		    ManagerComponent<PopupManager>.Instance.LoadFromResThenShowWindow<ShoppingUi>("Assets/Bundles/UIPrefabs/Popup/ShoppingUi.prefab",
				(ShoppingUi p_popup) =>
				{
					p_popup.SetType(IAPSettings.EProductType.Purchase);
					p_popup.Show();
				});
		}
	    else
	    {
	        ManagerComponent<PopupManager>.Instance.LoadDialogBox(p_popup => {
	                p_popup.SetTitle(LocalizationManager.Localize(110));
	                p_popup.SetBodyText(LocalizationManager.Localize(111));
	                p_popup.SetBtnText(LocalizationManager.Localize(13));
	                p_popup.SetBtnCb(null);
	            p_popup.transform.SetAsLastSibling();
	        },true);
	    }
	}

	/// <summary>
	/// Update currency display after buy item etc.
	/// </summary>
	public void UpdateCurrencies()
	{
        LocalPlayerCtrl lplayer = Services.Get<PlayerManager>().GetLocalPlayer();

		// Each text is written only if it is assigned: Coin goes to the soft-currency text and
		// Bill to the hard-currency text.
		if (null != m_softCurrencyText)
		{
		    m_softCurrencyText.text = lplayer.Coin.ToString();
		}

		if (null != m_hardCurrencyText)
		{
		    m_hardCurrencyText.text = lplayer.Bill.ToString();
		}
	}

	public void IncreaseCoinsAnimation(float from, float to)
	{
		// Tweens the soft-currency text from `from` to `to` over 1 s with no delay, truncating
		// each step to an int. For example, 100 to 150 shows values such as 100, 112, 137 and then
		// 150. The hard-currency text is not touched.
		new RiLinearTweener(from, to, 1f, 0f, p_val =>
		{
			m_softCurrencyText.text = ((int)p_val).ToString();
		});
	}

	#endregion Methods
}
