using UnityEngine;
using UnityEngine.UI;
using ELNONEX.RB.Data;
using ELNONEX.Utils;

namespace ELNONEX.UI.Views
{
	/// <summary>
	/// One product card of the shop grid: amount, cost icon with price, background and the buy
	/// button, whose action carries the product's setting id.
	/// </summary>
	public class ShoppingProductView : MonoBehaviour
	{
		[SerializeField]
		private Text m_amountText;
		[SerializeField]
		private IconWithText m_bottomIconWithText;
		[SerializeField]
		private Image m_imageBackground;
		[SerializeField]
		private RIButtonAction m_buyButtonAction;

		public void SetBuyButtonActionData(int id)
		{
			if (m_buyButtonAction != null)
			{
				m_buyButtonAction.EventData = id;
			}
		}

		public void SetName(string name)
		{
			gameObject.name = name;
		}

		/// <summary>
		/// Loads the setting's background sprite from its atlas; a setting without one keeps the
		/// prefab's background.
		/// </summary>
		public void SetBackground(IAPSettings.Setting setting)
		{
			if (string.IsNullOrEmpty(setting.imageBackground) || m_imageBackground == null)
				return;

			Services.Get<ResourceManager>().LoadSprite(setting.imageBackground, setting.imageAtlas, m_imageBackground);
		}

		public void SetAmountText(string text)
		{
			m_amountText.text = text;
		}

		public void SetBottomIconSprite(IAPSettings.EItemType itemType)
		{
			m_bottomIconWithText.SetIconSprite(itemType);
		}

		public void SetBottomIconText(string text)
		{
			m_bottomIconWithText.SetText(text);
		}
	}
}
