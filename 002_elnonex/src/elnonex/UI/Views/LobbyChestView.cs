/*
 * Holds the lobby's chest slot views, the win-chest slot and the unlock panel, and hands them to
 * other code that fills them in. Besides accessors and show/hide toggles, it answers layout
 * queries about the first chest slot (position, size, and the offset from its pivot to its centre)
 * so other code can place elements over that button. Each Update also watches number keys 1 to 4
 * and reveals and animates slots 0 to 3.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Chest;

namespace ELNONEX.UI.Views
{
	public class LobbyChestView : MonoBehaviour
	{
		[Header("Chest")]
		[SerializeField]
		LobbyChestSlotView[] m_chestSlotViews;
		[SerializeField]
		LobbyWinChestSlotView m_winChestSlot;
		[SerializeField]
		UnlockChestView m_unlockChestView;
		void Update()
		{
			// The else-if chain handles at most one key per frame, so pressing 1 and 2 together
			// only acts on slot 0; keys 1 to 4 need at least four entries in m_chestSlotViews.
			if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha1))
			{
				GetLobbyChestSlotView(0).SetChestImageActive(true);
				GetLobbyChestSlotView(0).PlayAnimation();
			}
			else if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha2))
			{
				GetLobbyChestSlotView(1).SetChestImageActive(true);
				GetLobbyChestSlotView(1).PlayAnimation();
			}
			else if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha3))
			{
				GetLobbyChestSlotView(2).SetChestImageActive(true);
				GetLobbyChestSlotView(2).PlayAnimation();
			}
			else if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha4))
			{
				GetLobbyChestSlotView(3).SetChestImageActive(true);
				GetLobbyChestSlotView(3).PlayAnimation();
			}
		}
		/// <summary>
		/// Indexes the array directly, so an index outside 0 to Length-1 throws instead of
		/// returning null.
		/// </summary>
		public LobbyChestSlotView GetLobbyChestSlotView(int index)
		{
			return m_chestSlotViews[index];
		}

		public LobbyWinChestSlotView GetLobbyWinChestSlotView()
		{
			return m_winChestSlot;
		}

		public void ShowAllChestSlotActive(bool value)
		{
			for (int i = 0; i < m_chestSlotViews.Length; i++)
			{
				// Null entries are skipped here, while the first-slot getters below index slot 0
				// without a check.
				if (null != m_chestSlotViews[i])
				{
					m_chestSlotViews[i].gameObject.SetActive(value);
				}
			}
		}

		public void ShowWinChestSlotActive(bool value)
		{
			if (null != m_winChestSlot)
			{
				m_winChestSlot.gameObject.SetActive(value);
			}
		}

		public Vector3 GetFirstChestButtonPosition()
		{
			return m_chestSlotViews[0].transform.position;
		}

		public Vector2 GetChestButtonSize()
		{
			return m_chestSlotViews[0].GetComponent<RectTransform>().sizeDelta;
		}

		/// <summary>
		/// Gives the vector from the first slot's pivot to its centre in local units: pivot (0, 1)
		/// with size (200, 100) gives (100, -50). Storing into a Vector2 drops z, so the returned
		/// Vector3 has z 0.
		/// </summary>
		public Vector3 GetChestButtonBias()
		{
			Vector2 bias = m_chestSlotViews[0].GetComponent<RectTransform>().pivot;
			Vector2 offset = new Vector3(0.5f - bias.x, 0.5f - bias.y);
			offset.x *= GetChestButtonSize().x;
			offset.y *= GetChestButtonSize().y;

			return offset;
		}

		public void SetUnlockChestViewActive(bool active)
		{
			if (null != m_unlockChestView)
			{
				m_unlockChestView.gameObject.SetActive(active);
			}
		}

		public UnlockChestView GetUnlockChestView()
		{
			if (null != m_unlockChestView)
			{
				return m_unlockChestView;
			}
			return null;
		}

    }
}
