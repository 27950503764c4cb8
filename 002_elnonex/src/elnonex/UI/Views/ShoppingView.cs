/*
 * Shows the shop screen, whose contents are filled by a caller: it creates, places and clears item
 * views but keeps no shop data of its own. Products are cloned from a template straight into the
 * grid. Chest and daily-deal offer items are cloned without a parent, and the caller then moves
 * them in with the matching SetTo…Parent method. Visibility goes through MainUiManager. Preload
 * hides the screen at once, and Close deactivates the GameObject instead.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Chest;
using ELNONEX.Utils;

namespace ELNONEX.UI.Views
{
	/// <summary>
	/// The shop screen: tab toggles (daily deal, chests, purchase, exchange), the product grid with
	/// its Facebook-login and invite-code items, the chest page with its info panel and the daily
	/// deal page with its promotion and offer slots.
	/// </summary>
	public class ShoppingView : MonoBehaviour, IView
	{
		[Header("Tabs")]
		[SerializeField]
		private Toggle[] m_tabToggles;

		[Header("Products")]
		[SerializeField]
		private Transform m_productGrid;
		[SerializeField]
		private ShoppingProductView m_productTemplate;
		[SerializeField]
		private GameObject m_fbLoginObj;
		[SerializeField]
		private Text m_fbLoginBonusText;
		[SerializeField]
		private GameObject m_inviteCodeObj;

		[Header("Chests")]
		[SerializeField]
		private GameObject m_gachaPage;
		[SerializeField]
		private ShopChestItemView m_gachaItemTemplate;
		[SerializeField]
		private RectTransform m_gachaItemParent;
		[SerializeField]
		private GameObject m_chestItemsInfoPanel;
		[SerializeField]
		private Text m_infoChestNameText;
		[SerializeField]
		private Image m_infoChestImage;
		[SerializeField]
		private Text m_infoSoftCurrencyAmountText;
		[SerializeField]
		private Text m_infoCardAmountText;
		[SerializeField]
		private Text m_infoContainAtLeastText;
		[SerializeField]
		private Text m_infoUnlockTimeText;

		[Header("Daily Deal")]
		[SerializeField]
		private GameObject m_dailyDealPage;
		[SerializeField]
		private DailyDealPromoItemView m_dailyDealPromoItem;
		[SerializeField]
		private DailyDealOfferItemView m_dailyDealOfferItemTemplate;
		[SerializeField]
		private Transform m_dailyDealOfferItemParent;
		[SerializeField]
		private GameObject m_offerInfoButton;
		[SerializeField]
		private GameObject m_refreshButton;
		[SerializeField]
		private Text m_refreshCostText;
		[SerializeField]
		private Text m_refreshTimeText;

		/// <summary>
		/// Starts hidden.
		/// </summary>
		public void Preload(IViewDelegates.OnPreloaded callback = null)
		{
			// The screen is hidden without a callback; then the caller's own callback runs, so
			// loading is reported done while the screen stays hidden.
			TransitionOut(null);

			if (callback != null)
				callback();
		}

		public void Close()
		{
			// Unlike TransitionOut, this does not go through MainUiManager.
			gameObject.SetActive(false);
		}

		public void Destroy()
		{
			if (null != gameObject)
			{
				// Called with an argument, this is UnityEngine.Object.Destroy and not this class's
				// Destroy. The object goes at the end of the frame.
				Destroy(gameObject);
			}
		}

		public void TransitionIn(IViewDelegates.TransitionDone callback)
		{
			// The callback runs as soon as ShowUI returns; nothing here waits for an animation.
			MainUiManager.Instance.ShowUI(transform);

			if (callback != null)
				callback();
		}

		public void TransitionOut(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.HideUI(transform);

			if (callback != null)
				callback();
		}

		public void TransitionBackIn(IViewDelegates.TransitionDone callback)
		{
			TransitionIn(callback);
		}

		public void TransitionBackOut(IViewDelegates.TransitionDone callback)
		{
			TransitionOut(callback);
		}

		/// <summary>
		/// Turns on the tab toggle at index: 0 daily deal, 1 chests, 2 purchase, 3 exchange.
		/// </summary>
		public void SetDefaultTab(int index)
		{
			// An index out of range or a missing toggle is ignored. Setting isOn raises the
			// toggle's onValueChanged only if it was off.
			if (m_tabToggles != null && index >= 0 && index < m_tabToggles.Length && m_tabToggles[index] != null)
			{
				m_tabToggles[index].isOn = true;
			}
		}

		#region Products
		public ShoppingProductView CreateProductObj()
		{
			// The clone keeps the template's local values under the grid, and its scale is then
			// forced to one whatever the template's is.
			ShoppingProductView view = Instantiate(m_productTemplate, m_productGrid);
			view.transform.localScale = Vector3.one;
			return view;
		}

		/// <summary>
		/// Removes every product from the grid; the template and the Facebook-login and
		/// invite-code items stay.
		/// </summary>
		public void ClearGridChilds()
		{
			// Destroy takes effect at the end of the frame, so products made in the same frame
			// right after this still sit beside the old ones until then.
			for (int i = m_productGrid.childCount - 1; i >= 0; --i)
			{
				GameObject child = m_productGrid.GetChild(i).gameObject;
				// The template lives inside the grid; destroying it would leave CreateProductObj
				// nothing to clone.
				if (child == m_productTemplate.gameObject || child == m_fbLoginObj || child == m_inviteCodeObj)
					continue;

				Destroy(child);
			}
		}

		public void ShowFBLoginObj(bool show)
		{
			m_fbLoginObj.SetActive(show);
		}

		public void SetFBLoginBonus(string text)
		{
			m_fbLoginBonusText.text = text;
		}

		public void ShowInviteCodeObj(bool show)
		{
			m_inviteCodeObj.SetActive(show);
		}
		#endregion

		#region Chests
		public void ShowGachaPage(bool show)
		{
			m_gachaPage.SetActive(show);
		}

		public ShopChestItemView CreateGachaItemView()
		{
			// Comes back with no parent; SetToGachaItemParent places it afterwards.
			return Instantiate(m_gachaItemTemplate);
		}

		public void SetToGachaItemParent(Transform item)
		{
			// worldPositionStays false keeps the clone's local position and scale, so it lays out
			// like the template.
			item.SetParent(m_gachaItemParent, false);
		}

		/// <summary>
		/// Widens the chest grid to hold count items side by side.
		/// </summary>
		public void SetChestItemGridWidth(int count)
		{
			GridLayoutGroup grid = m_gachaItemParent.GetComponent<GridLayoutGroup>();
			if (null == grid)
				return;

			// With padding 10 and 10, cell width 200 and spacing 20, three items give 20 + 600 +
			// 40 = 660. Zero items give the padding alone, as Max keeps the spacing term from
			// going negative. The height is left as it was.
			float width = grid.padding.left + grid.padding.right + count * grid.cellSize.x + Mathf.Max(0, count - 1) * grid.spacing.x;
			m_gachaItemParent.sizeDelta = new Vector2(width, m_gachaItemParent.sizeDelta.y);
		}

		public void SetChestItemsInfoPanelActive(bool active)
		{
			m_chestItemsInfoPanel.SetActive(active);
		}

		/// <summary>
		/// Fills the info panel with what the chest of this sku holds and how long it takes to
		/// unlock.
		/// </summary>
		public void InitialChestItemsInfoPanel(string sku)
		{
			ChestService chestService = Services.Get<ChestService>();

			m_infoChestNameText.text = chestService.GetChestName(sku);
			Services.Get<ResourceManager>().LoadSprite(chestService.GetChestImageName(sku), "ChestAtlas", m_infoChestImage, "ui_lobby", false);
			m_infoSoftCurrencyAmountText.text = chestService.GetChestSoftCurrencyAmount(sku).ToString();
			m_infoCardAmountText.text = chestService.GetChestCardAmount(sku).ToString();
			// The "chest_ftue" sku shows no contain-at-least line.
			m_infoContainAtLeastText.text = sku == "chest_ftue" ? string.Empty : chestService.GetContainAtLeastString(sku);
			m_infoUnlockTimeText.text = chestService.GetChestCountdownText(sku);
		}
		#endregion

		#region Daily Deal
		public void ShowDailyDealPage(bool show)
		{
			m_dailyDealPage.SetActive(show);
		}

		public DailyDealPromoItemView GetDailyDealPromoItem()
		{
			return m_dailyDealPromoItem;
		}

		public void SetPromotionActive(bool active)
		{
			// The single promo item is only shown or hidden, never recreated;
			// GetDailyDealPromoItem returns the same instance.
			m_dailyDealPromoItem.gameObject.SetActive(active);
		}

		public DailyDealOfferItemView CreateDailyDealOfferItem()
		{
			// Like the chest items, this is cloned without a parent and placed with
			// SetToDailyDealOfferItemParent.
			return Instantiate(m_dailyDealOfferItemTemplate);
		}

		public void SetToDailyDealOfferItemParent(Transform item)
		{
			item.SetParent(m_dailyDealOfferItemParent, false);
		}

		public void SetOfferInfoButtonActive(bool active)
		{
			m_offerInfoButton.SetActive(active);
		}

		public void SetRefreshButtonActive(bool active)
		{
			m_refreshButton.SetActive(active);
		}

		public void SetRefreshCost(string text)
		{
			m_refreshCostText.text = text;
		}

		public void SetRefreshTime(string text)
		{
			m_refreshTimeText.text = text;
		}
		#endregion
	}
}
