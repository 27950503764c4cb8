using UnityEngine;
using ELNONEX.Utils;

namespace ELNONEX.UI.Views
{
	/// <summary>
	/// The invite code screen: the player's invite code and its QR code, the scan button, the
	/// invite rewards and today's invite progress, shown on the prefab's ShareCodeUIElements.
	/// </summary>
	public class ShareCodeView : MonoBehaviour, IView
	{
		[SerializeField]
		private ShareCodeUIElements m_uiElements;

		/// <summary>
		/// Starts hidden.
		/// </summary>
		public void Preload(IViewDelegates.OnPreloaded callback = null)
		{
			TransitionOut(null);

			if (callback != null)
				callback();
		}

		public void Close()
		{
			gameObject.SetActive(false);
		}

		public void Destroy()
		{
			if (null != gameObject)
			{
				Destroy(gameObject);
			}
		}

		public void TransitionIn(IViewDelegates.TransitionDone callback)
		{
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
		/// Everything referrals have paid out over all referral levels.
		/// </summary>
		public void SetTextTotalReward()
		{
			m_uiElements.TextTotalReward.text = Services.Get<InviteRewardService>().GetTotalReferralReward().ToString("N0");
		}

		/// <summary>
		/// What one invite pays.
		/// </summary>
		public void SetTextReceiveReward()
		{
			m_uiElements.TextReceiveReward.text = Services.Get<InviteRewardService>().GetInviteReward().ToString("N0");
		}

		/// <summary>
		/// The bonus for reaching today's invite limit.
		/// </summary>
		public void SetTextDailyInviteReward()
		{
			m_uiElements.TextDailyInviteReward.text = Services.Get<InviteRewardService>().GetInviteDailyLimitReward().ToString("N0");
		}

		/// <summary>
		/// Marks of the progress bar: none, half and all of today's invite limit.
		/// </summary>
		public void SetTextProcess()
		{
			int limit = Services.Get<InviteRewardService>().GetInviteDailyLimit();
			m_uiElements.TextProcessMin.text = "0";
			m_uiElements.TextProcessMid.text = (limit / 2).ToString();
			m_uiElements.TextProcessMax.text = limit.ToString();
		}

		public void SetTextInviteCode(string code)
		{
			m_uiElements.TextInviteCode.text = code;
		}

		public Vector2 GetRawImageQRCodeSize()
		{
			return m_uiElements.RawImageQRCode.rectTransform.sizeDelta;
		}

		public void SetRawImageQRCode(Texture2D qrCode)
		{
			m_uiElements.RawImageQRCode.texture = qrCode;
		}

		public void ShowButtonScan(bool show)
		{
			m_uiElements.GoButtonScan.SetActive(show);
		}

		/// <summary>
		/// Fills the progress bar to the given share (0 to 1) of its background's width.
		/// </summary>
		public void SetDailyInviteProcess(float process)
		{
			RectTransform bar = m_uiElements.TransDailyInviteProcess;
			bar.sizeDelta = new Vector2(m_uiElements.TransDailyInviteBackground.sizeDelta.x * Mathf.Clamp01(process), bar.sizeDelta.y);
		}
	}
}
