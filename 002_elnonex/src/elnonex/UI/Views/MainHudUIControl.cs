using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;

namespace ELNONEX.UI.Views
{
	/// <summary>
	/// Counting animation of the HUD's currency amounts: a component beside MainHudView on the HUD
	/// prefab. AnimAmount counts the text of one currency up (or down) by an amount.
	/// </summary>
	public class MainHudUIControl : MonoBehaviour
	{
		private const float ANIM_DURATION = 1.0f;
		private const float ANIM_STEP = 0.03f;

		[SerializeField]
		private Text m_softCurrencyText;
		[SerializeField]
		private Text m_hardCurrencyText;
		[SerializeField]
		private Text m_partCurrencyText;

		/// <summary>
		/// data is a GameInventoryServices.CurrencyData: the currency ("soft_currency",
		/// "hard_currency" or "parts_currency") and the amount added to what its text shows.
		/// </summary>
		public void AnimAmount(object data)
		{
			GameInventoryServices.CurrencyData currency = data as GameInventoryServices.CurrencyData;
			if (currency == null)
			{
				return;
			}

			Text text;
			switch (currency.CurrencyType)
			{
				case "hard_currency":
					text = m_hardCurrencyText;
					break;
				case "parts_currency":
					text = m_partCurrencyText;
					break;
				default:
					text = m_softCurrencyText;
					break;
			}

			int shown;
			int.TryParse(text.text, NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out shown);
			new RiLinearTweener(shown, shown + currency.Amount, ANIM_DURATION, 0f, (float value) =>
			{
				text.text = Mathf.RoundToInt(value).ToString("N0");
			}, ANIM_STEP);
		}
	}
}
