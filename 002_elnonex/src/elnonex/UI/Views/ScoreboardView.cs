/*
 * Drives the in-game scoreboard's button, team effects, match and practice panels, round displays
 * and ball countdown. A controller calls the setters, which write straight through to the
 * serialized references. No other state is kept, so the caller decides which panels are active and
 * what they show.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ELNONEX.UI.Views
{
	public class ScoreboardView : MonoBehaviour
	{
		[Header("Buttons")]
		[SerializeField]
		private GameObject m_scoreboardButton;

		[Header("VFX")]
		[SerializeField]
		private GameObject m_blueTeamVFX;
		[SerializeField]
		private GameObject m_redTeamVFX;

		[Header("Match Mode")]
		[SerializeField]
		private GameObject m_matchModeParent;
		[SerializeField]
		private Text m_blueScoreText;
		[SerializeField]
		private Text m_redScoreText;
		[SerializeField]
		private Text m_matchTimeText;

		[Header("Practice Mode")]
		[SerializeField]
		private GameObject m_practiceModeParent;
		[SerializeField]
		private Text m_practiceTimeText;

		[Header("Round Center")]
		[SerializeField]
		private GameObject m_roundCenterParent;
		[SerializeField]
		private Text m_roundCenterText;

		[Header("Round Score")]
		[SerializeField]
		private GameObject m_roundScoreParent;
		[SerializeField]
		private Text m_roundScoreText;
		[SerializeField]
		private Image[] m_roundScoreImages;

		[Header("Ball Countdown")]
		[SerializeField]
		private GameObject m_ballCountdownParent;
		[SerializeField]
		private Image m_ballCountDownFill;
		[SerializeField]
		private Text m_ballCountDownText;

		#region Scoreboard Button

		public void SetScoreboardButtonActive(bool active)
		{
			m_scoreboardButton.SetActive(active);
		}

		public void SetScoreboardButtonCallback(UIEventListener.VoidDelegate callback)
		{
			// Assigns rather than adds, so each call replaces any click handler set before.
			UIEventListener.Get(m_scoreboardButton).onClick = callback;
		}

		#endregion
		#region VFX

		public void SetBlueTeamVFXActive(bool active)
		{
			m_blueTeamVFX.SetActive(active);
		}

		public void SetRedTeamVFXActive(bool active)
		{
			m_redTeamVFX.SetActive(active);
		}

		#endregion
		#region Match Mode

		public void SetMatchModeParentActive(bool active)
		{
			m_matchModeParent.SetActive(active);
		}

		public void SetBlueScoreText(string text)
		{
			m_blueScoreText.text = text;
		}

		public void SetRedScoreText(string text)
		{
			m_redScoreText.text = text;
		}

		public void SetMatchTimeText(string text)
		{
			m_matchTimeText.text = text;
		}

		public void SetPracticeModeParentActive(bool active)
		{
			m_practiceModeParent.SetActive(active);
		}

		public void SetPracticeTimetext(string text)
		{
			m_practiceTimeText.text = text;
		}

		#endregion
		#region Round Center

		public void SetRoundCenterParentActive(bool active)
		{
			m_roundCenterParent.SetActive(active);
		}
		
		public void SetRoundCenterText(string text)
		{
			// This is the only setter here that returns quietly when its reference is unassigned;
			// the other setters dereference theirs directly.
			if (null==m_roundCenterText)
			{
				return;
			}
			m_roundCenterText.text = text;
		}

		#endregion
		#region Round Score

		public void SetRoundScoreParentActive(bool active)
		{
			m_roundScoreParent.SetActive(active);
		}

		public void SetRoundScoreText(string text)
		{
			m_roundScoreText.text = text;
		}

		public int GetRoundScoreImageLength()
		{
			return m_roundScoreImages.Length;
		}

		/// <summary>
		/// index must lie from 0 to GetRoundScoreImageLength() minus one; anything else throws
		/// IndexOutOfRangeException. This applies to all three image methods.
		/// </summary>
		public Image GetRoundScoreImage(int index)
		{
			return m_roundScoreImages[index];
		}

		public void SetRoundScoreImage(int index, Sprite sprite)
		{
			m_roundScoreImages[index].sprite = sprite;
		}

		public void SetRoundScoreImageActive(int index, bool active)
		{
			m_roundScoreImages[index].gameObject.SetActive(active);
		}

		#endregion
		#region Ball Countdown

		public void SetBallCountdownParentActive(bool active)
		{
			m_ballCountdownParent.SetActive(active);
		}

		/// <summary>
		/// Unity clamps Image.fillAmount to the range 0 to 1. For example, 0.25 fills a quarter of
		/// the image, and 1.5 is treated as 1.
		/// </summary>
		public void SetBallCoutdownFillAmount(float value)
		{
			m_ballCountDownFill.fillAmount = value;
		}

		public void SetBallCountdownText(string text)
		{
			m_ballCountDownText.text = text;
		}

		#endregion

	}

}
