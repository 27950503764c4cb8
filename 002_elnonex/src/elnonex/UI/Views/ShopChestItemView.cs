/*
 * Fills one chest card of the shop from outside; the view holds no chest data itself and only
 * passes each value to its UI element. The buy and info buttons both get the same sku as event
 * data, so a click says which chest it was for. The two images are loaded by sprite name through
 * ResourceManager from different atlases in the "ui_lobby" bundle. Only the two buttons and the
 * contain-at-least panel are checked for null; every other setter expects its field to be assigned
 * in the prefab.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;
using TextColor = ELNONEX.RB.Consts.TextColor;

namespace ELNONEX.UI.Views
{
	/// <summary>
	/// One chest for sale on the shop's chest page: name, image, contents and price; its buy and
	/// info buttons carry the chest sku.
	/// </summary>
	public class ShopChestItemView : MonoBehaviour
	{
		[SerializeField]
		private Text m_chestNameText;
		[SerializeField]
		private Image m_chestImage;
		[SerializeField]
		private RIButtonAction m_buyButtonAction;
		[SerializeField]
		private RIButtonAction m_infoButtonAction;

		[Header("Soft Currency")]
		[SerializeField]
		private Text m_softCurrencyAmountText;

		[Header("Card")]
		[SerializeField]
		private Text m_cardAmountText;

		[Header("Contain At Least")]
		[SerializeField]
		private GameObject m_containAtLeastCardPanel;
		[SerializeField]
		private Image m_containAtLeastCardImage;
		[SerializeField]
		private Text m_containAtLeastAmountText;

		[Header("Cost")]
		[SerializeField]
		private IconWithText m_costIconWithText;

		public void SetChestSku(string sku)
		{
			// A button missing from the prefab is skipped, so the sku still reaches the other one.
			if (m_buyButtonAction != null)
			{
				m_buyButtonAction.EventData = sku;
			}
			if (m_infoButtonAction != null)
			{
				m_infoButtonAction.EventData = sku;
			}
		}

		public void SetChestNameText(string text)
		{
			m_chestNameText.text = text;
		}

		/// <summary>
		/// None keeps the prefab's colour.
		/// </summary>
		public void SetChestNameColor(RiTextColor color)
		{
			// Any value without a case, not only None, leaves the current colour, which may be one
			// set by an earlier call rather than the prefab's.
			switch (color)
			{
				case RiTextColor.White:
					m_chestNameText.color = Color.white;
					break;
				case RiTextColor.Chest_Gold:
					m_chestNameText.color = TextColor.CHEST_GOLD_COLOR;
					break;
				case RiTextColor.Chest_Platium:
					m_chestNameText.color = TextColor.CHEST_PLATIUM_COLOR;
					break;
				case RiTextColor.Chest_Diamond:
					m_chestNameText.color = TextColor.CHEST_DIAMOND_COLOR;
					break;
			}
		}

		public void SetChestImage(string imageName)
		{
			// Uses the same atlas and bundle as the chest image of the info panel in ShoppingView,
			// so both can show the same picture for a given name.
			Services.Get<ResourceManager>().LoadSprite(imageName, "ChestAtlas", m_chestImage, "ui_lobby", false);
		}

		public void SetSoftCurrencyAmountText(string text)
		{
			m_softCurrencyAmountText.text = text;
		}

		public void SetCardAmountText(string text)
		{
			m_cardAmountText.text = text;
		}

		public void SetCaontainAtLeastPanelActive(bool active)
		{
			// Only this panel is treated as optional; the image and text setters for it below use
			// their fields without a check.
			if (null != m_containAtLeastCardPanel)
			{
				m_containAtLeastCardPanel.SetActive(active);
			}
		}

		public void SetContainAtLeastCardImage(string imageName)
		{
			// This sprite comes from "UnlockChestAtlas", not from the chest atlas used for the
			// chest image.
			Services.Get<ResourceManager>().LoadSprite(imageName, "UnlockChestAtlas", m_containAtLeastCardImage, "ui_lobby", false);
		}

		public void SetContainAtLeastAmountColor(Color color)
		{
			m_containAtLeastAmountText.color = color;
		}

		public void SetContainAtLeastAmountText(string text)
		{
			m_containAtLeastAmountText.text = text;
		}

		public void SetCostCurrencyText(string text)
		{
			m_costIconWithText.SetText(text);
		}
	}
}
