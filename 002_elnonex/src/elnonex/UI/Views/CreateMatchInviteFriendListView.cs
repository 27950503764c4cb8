using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI.Views
{
	/// <summary>
	/// The create-match invite-friends popup list over its CreateMatchInviteFriendListUIElements,
	/// placed under the anchor it is given: one row a friend from the friend template (in the game
	/// list, and in the Facebook list too when the friend has a Facebook id), the count of friends
	/// ticked to invite, and the Go button whose action carries the list's tag.
	/// </summary>
	public class CreateMatchInviteFriendListView : IView
	{
		public const string UI_PREFAB_PATH = "Assets/Bundles/UIPrefabs/converted/CreateMatchInviteFriendListUI.prefab";

		private const string LEVEL_TEXT_NAME = "TextLevel";

		private CreateMatchInviteFriendListUIElements m_uiElements = null;
		private Transform m_parent = null;
		private List<GameObject> m_friends = new List<GameObject>();
		private int m_inviteCount = 0;
		private int m_numFriends = 0;

		public CreateMatchInviteFriendListView(Transform parent)
		{
			m_parent = parent;
		}

		/// <summary>
		/// Adds a friend row; its toggle action carries eventData.
		/// </summary>
		public void CreateFriend(long userId, string name, long eventData, string facebookId, int level)
		{
			m_friends.Add(CreateFriendRow(m_uiElements.GameListRoot, userId, name, eventData, level));
			m_numFriends++;
			if (!string.IsNullOrEmpty(facebookId))
			{
				m_friends.Add(CreateFriendRow(m_uiElements.FBListRoot, userId, name, eventData, level));
			}
		}

		private GameObject CreateFriendRow(Transform root, long userId, string name, long eventData, int level)
		{
			GameObject row = GameObject.Instantiate(m_uiElements.FriendTemplate);
			row.transform.SetParent(root, false);
			row.SetActive(true);

			CreateMatchInvitePlayer player = row.GetComponent<CreateMatchInvitePlayer>();
			if (null != player)
			{
				player.Setup(userId, name, true);
			}

			RIToggleActionWithEventData action = row.GetComponentInChildren<RIToggleActionWithEventData>(true);
			if (null != action)
			{
				action.EventData = eventData;
			}

			Transform levelText = row.transform.Find(LEVEL_TEXT_NAME);
			if (null != levelText && null != levelText.GetComponent<Text>())
			{
				levelText.GetComponent<Text>().text = level.ToString();
			}
			return row;
		}

		/// <summary>
		/// Removes every friend row; the invite count starts again from none.
		/// </summary>
		public void ClearList()
		{
			for (int i = 0; i < m_friends.Count; ++i)
			{
				GameObject.Destroy(m_friends[i]);
			}
			m_friends.Clear();
			m_numFriends = 0;
			m_inviteCount = 0;
			SetInviteCount(0);
		}

		public int GetListCount()
		{
			return m_numFriends;
		}

		/// <summary>
		/// Adds change (1 for a tick, -1 for an untick) to the count of friends to invite.
		/// </summary>
		public void SetInviteCount(int change)
		{
			m_inviteCount = Mathf.Max(0, m_inviteCount + change);
			m_uiElements.TextInviteCount.text = m_inviteCount.ToString();
		}

		public void SetButtonGoEventData(int tag)
		{
			RIButtonAction action = m_uiElements.ButtonGo.GetComponent<RIButtonAction>();
			if (null != action)
			{
				action.EventData = tag;
			}
		}

		public void ShowButtonGo(bool show)
		{
			m_uiElements.ButtonGo.gameObject.SetActive(show);
		}

		public void ShowNoFriendsAvaliable(bool show)
		{
			m_uiElements.NoFriendsAvaliable.SetActive(show);
		}

		public void ShowFacebook(bool show)
		{
			m_uiElements.Facebook.SetActive(show);
		}

		public void ShowFacebookList()
		{
			m_uiElements.ToggleFacebook.isOn = true;
			m_uiElements.FBListRoot.gameObject.SetActive(true);
			m_uiElements.GameListRoot.gameObject.SetActive(false);
		}

		public void ShowGameList()
		{
			m_uiElements.ToggleGame.isOn = true;
			m_uiElements.GameListRoot.gameObject.SetActive(true);
			m_uiElements.FBListRoot.gameObject.SetActive(false);
		}

		/// <summary>
		/// Scrolls the list back to its top.
		/// </summary>
		public void ReSetUI()
		{
			m_uiElements.m_scrollRect.verticalNormalizedPosition = 1f;
		}

		#region IView implementation
		/// <summary>
		/// Uses the list already under the anchor, or builds one there from its prefab; the friend
		/// template is hidden.
		/// </summary>
		public void Preload(IViewDelegates.OnPreloaded callback = null)
		{
			m_uiElements = m_parent.GetComponentInChildren<CreateMatchInviteFriendListUIElements>(true);
			if (null == m_uiElements)
			{
				m_uiElements = MainUiManager.CreateUi<CreateMatchInviteFriendListUIElements>(UI_PREFAB_PATH, "ui_creatematch");
				m_uiElements.transform.SetParent(m_parent, false);
			}
			m_uiElements.FriendTemplate.SetActive(false);

			if (callback != null)
			{
				callback();
			}
		}

		public void Close()
		{
			m_uiElements.gameObject.SetActive(false);
		}

		public void Destroy()
		{
			if (null != m_uiElements)
			{
				GameObject.Destroy(m_uiElements.gameObject);
			}
		}

		public void TransitionIn(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.ShowUI(m_uiElements.transform);

			if (callback != null)
			{
				callback();
			}
		}

		public void TransitionOut(IViewDelegates.TransitionDone callback)
		{
			MainUiManager.Instance.HideUI(m_uiElements.transform);

			if (callback != null)
			{
				callback();
			}
		}

		public void TransitionBackIn(IViewDelegates.TransitionDone callback)
		{
			TransitionIn(callback);
		}

		public void TransitionBackOut(IViewDelegates.TransitionDone callback)
		{
			TransitionOut(callback);
		}
		#endregion
	}
}
