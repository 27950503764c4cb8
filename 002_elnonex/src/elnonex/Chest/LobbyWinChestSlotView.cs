/*
 * Shows the visuals of one win-chest slot. SetChestState activates exactly one of the normal,
 * freeze and open child groups and deactivates the other two, so the groups never overlap after a
 * state change. A ChestState outside Locked, Unlocking and Open matches no case and leaves the
 * groups as they were. The text and fill setters write straight to their UI components, whichever
 * group is showing.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.UI;
using ELNONEX.Event;
using ELNONEX.Chest;
using ELNONEX.Utils;

namespace ELNONEX.Chest
{
	public class LobbyWinChestSlotView : MonoBehaviour
	{
		[SerializeField]
		Image m_imageChest;
		[SerializeField]
		Image m_progressImage;
		[SerializeField]
		GameObject m_normalParent;
		[SerializeField]
		GameObject m_freezeParent;
		[SerializeField]
		GameObject m_openParent;
		[SerializeField]
		Text m_countdownText;
		[SerializeField]
		Text m_progressText;

		public void SetChestState(ChestState state)
		{
			switch(state)
			{
			case ChestState.Locked:
				SetLockedState();
				break;
			case ChestState.Unlocking:
				SetUnlockingState();
				break;
			case ChestState.Open:
				SetOpenState();
				break;
			}
		}

		void SetLockedState()
		{
			m_normalParent.SetActive(false);
			m_freezeParent.SetActive(true);
			m_openParent.SetActive(false);
		}

		void SetUnlockingState()
		{
			m_normalParent.SetActive(true);
			m_freezeParent.SetActive(false);
			m_openParent.SetActive(false);
		}

		void SetOpenState()
		{
			m_normalParent.SetActive(false);
			m_freezeParent.SetActive(false);
			m_openParent.SetActive(true);
		}

		public void SetProgressText(string text)
		{
			m_progressText.text = text;
		}

		/// <summary>
		/// fillAmount is Unity's 0 to 1 fill fraction, so callers pass a fraction such as 0.5 for
		/// half full, not a pixel length.
		/// </summary>
		public void SetProgressImageLength(float length)
		{
			m_progressImage.fillAmount = length;
		}

		public void SetCountdownText(string text)
		{
			m_countdownText.text = text;
		}
	}
}
