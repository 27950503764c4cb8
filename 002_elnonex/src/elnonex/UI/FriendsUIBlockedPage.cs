/*
 * Lists the users the chat service has muted, using pooled FriendUnit rows in block-list mode, and
 * lets the player filter them by name and unblock them. CreateBlockedList returns the current rows
 * to a pool, builds one row per muted id, then sorts and lays them out. ResetPosition does the
 * layout: it hides rows whose name does not match the search text and stacks the rest vertically.
 * Status changes re-sort the list, and unblock events unmute the user and rebuild the list while
 * the page is active.
 */
namespace ELNONEX.UI
{
	using ELNONEX.Event;
	using ELNONEX.HTTPRequests;
	using ELNONEX.Service;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;

	public class FriendsUIBlockedPage : MonoBehaviourUi
	{
		[SerializeField]
		private GameObject m_noFriendsNotification;
		[SerializeField]
		private GameObject m_freindUnitPrefab;

		[SerializeField]
		private ScrollRect m_scrollRect;

		[SerializeField]
		private RectTransform m_freindsListRoot;

		[SerializeField]
		private Button m_SearchFriendBtn;

		[SerializeField]
		private Text m_searchText;

		[SerializeField]
		private ScBtnEffect m_searchBtnEffect;

		private List<FriendUnit> listFriendUnits = new List<FriendUnit>();

		/// <summary>
		/// Hidden rows wait in this pool so CreateFriend can reuse them instead of instantiating
		/// the prefab again.
		/// </summary>
		private Queue<FriendUnit> m_recoveryFriendUnits = new Queue<FriendUnit>();

		private GameEventListener m_gameEventListener;

		/// <summary>
		/// Vertical gap, in UI units, added below each row during layout.
		/// </summary>
		private FriendUnit _nowExpandFriendUnit;

		private int m_currentFriendsCount;

		private float cellPaddingSize = 3;

		private void Awake()
		{
			m_gameEventListener = new GameEventListener();
			m_gameEventListener.ListenForEvent(EGameEvents.USER_STATUS_CHANGED, OnStatusChanged);

			m_gameEventListener.ListenForEvent(EGameEvents.UNBLOCK_CLICKED, OnUnblockClicked);

			m_SearchFriendBtn.onClick.AddListener(SearchFriend);
		}

		public override void Show()
		{
			Utils.Services.Get<EventManager>().SendEvent((int)EGameEvents.FRIEND_SHOW_TEXTSTATU, new GameEventTypes.FriendShowTextStatus { show = false });

			Reset();
		}

		public override void Hide()
		{
			// Rows are only deactivated and pooled, not destroyed, so showing the page again
			// reuses them.
			for (int i = 0; i < listFriendUnits.Count; ++i)
			{
				m_recoveryFriendUnits.Enqueue(listFriendUnits[i]);
				listFriendUnits[i].gameObject.SetActive(false);
			}

			listFriendUnits.Clear();
		}

		private void OnEnable()
		{
			List<GetFriends.FriendListData> friendList = Utils.Services.Get<FriendsService>().GetFriendsList();

			if (friendList != null)
			{
				// The list is rebuilt only when the friends list count differs from
				// m_currentFriendsCount, which CreateBlockedList sets to the muted list size; a
				// null friends list skips the rebuild.
				if (friendList.Count != m_currentFriendsCount)
				{
					CreateBlockedList();
				}
			}
		}

		private void OnDestroy()
		{
			if (m_gameEventListener != null)
			{
				m_gameEventListener.Destroy();
				m_gameEventListener = null;
			}
		}

		private void Reset()
		{
			CreateBlockedList();
		}

		private void SearchFriend()
		{
			ResetPosition();
		}

		private EventResult OnUnblockClicked(object args)
		{
			// The payload is the boxed long that FriendUnit put on its unblock button.
			if (args != null && args is long)
			{
				Utils.Services.Get<ChatManager>().UnmuteUser((long)args);
			}
			
			// While the page is inactive, the user is unmuted but the list is not rebuilt.
			if (gameObject.activeSelf == false)
			{
				return null;
			}

			CreateBlockedList();

			return null;
		}

		private void CreateBlockedList()
		{
			float height = 0f;
			// The content height is zeroed first, so an empty muted list leaves an empty scroll
			// area.
			m_freindsListRoot.sizeDelta = new Vector2(m_freindsListRoot.sizeDelta.x, 0);
			List<long> mutedList = Utils.Services.Get<ChatManager>().GetMutedUserList();
			for (int i = 0; i < listFriendUnits.Count; ++i)
			{
				m_recoveryFriendUnits.Enqueue(listFriendUnits[i]);
				listFriendUnits[i].gameObject.SetActive(false);
			}

			listFriendUnits.Clear();
			if (mutedList != null)
			{
				if(mutedList.Count > 0) 
				{
					for (int i = 0; i < mutedList.Count; ++i)
					{
						// Each row gets a placeholder with only the userId; the name stays null
						// until the row's profile reply fills it.
						GetFriends.FriendListData element = new GetFriends.FriendListData();

						element.user = new GetPendingFriendRequests.FriendUserData();
						element.user.userId = mutedList[i];

						FriendUnit friend = CreateFriend(element);

						listFriendUnits.Add(friend);

						// A first layout pass stacks the rows in build order; ResetPosition below
						// lays them out again after sorting.
						friend.root.anchoredPosition = new Vector2(friend.root.anchoredPosition.x, -height);
						height += friend.GetHeight() + cellPaddingSize;
						// Each muted user is subscribed with OnlineStatusChecker, which feeds the
						// USER_STATUS_CHANGED events that re-sort the list.
						Utils.Services.Get<OnlineStatusChecker>().SubscribeToUser(mutedList[i], false);
					}
					m_freindsListRoot.sizeDelta = new Vector2(m_freindsListRoot.sizeDelta.x, height);
				}				
				SortList();
				ResetPosition();

				m_currentFriendsCount = mutedList.Count;
			}
			else
			{
				// A null muted list sets a fixed content height of 400 and leaves
				// m_currentFriendsCount unchanged.
				m_freindsListRoot.sizeDelta = new Vector2(m_freindsListRoot.sizeDelta.x, 400);
			}
		}

		private FriendUnit CreateFriend(GetFriends.FriendListData data)
		{
			// A pooled row is reparented with worldPositionStays false and its scale and rotation
			// reset, matching a freshly instantiated prefab.
			if (m_recoveryFriendUnits.Count > 0)
			{
				var go = m_recoveryFriendUnits.Dequeue();
				go.transform.SetParent(m_freindsListRoot, false);

				go.transform.localScale = Vector3.one;
				go.transform.localRotation = Quaternion.identity;
				go.Initial(data, true);
				go.root.anchoredPosition = Vector2.zero;

				return go;
			}

			GameObject item = Instantiate(m_freindUnitPrefab);
			ApplyShader.ReassignShader(item);
			item.transform.SetParent(m_freindsListRoot, false);

			item.transform.localScale = Vector3.one;
			item.transform.localRotation = Quaternion.identity;

			FriendUnit friend = item.GetComponent<FriendUnit>();
			friend.Initial(data, true);
			friend.root.anchoredPosition = Vector2.zero;

			return friend;
		}

		public void ResetPosition()
		{
			float height = 0f;

			for (int i = 0; i < listFriendUnits.Count; ++i)
			{
				// The match is a case-insensitive substring test against the trimmed search text,
				// so a search for "ann" keeps "JOANNA".
				var search = m_searchText.text.ToUpper();
				var go = listFriendUnits[i];
				// Rows whose name is still null are always shown, whatever the search text.
				if (listFriendUnits[i].srcData.user.appDisplayName != null)
				{
					var name = listFriendUnits[i].srcData.user.appDisplayName.ToUpper();
					if (!name.Contains(search.Trim()))
					{
						go.gameObject.SetActive(false);
						continue;
					}
				}

				go.gameObject.SetActive(true);

				// Rows stack downward: with two visible rows 100 high, they sit at y 0 and -103,
				// and the content height becomes 206.
				go.root.anchoredPosition = new Vector2(go.root.anchoredPosition.x, -height);

				height += go.GetHeight() + cellPaddingSize;
			}

			m_freindsListRoot.sizeDelta = new Vector2(m_freindsListRoot.sizeDelta.x, height);
		}

		private void ScrollToBottom()
		{
			m_scrollRect.normalizedPosition = new Vector2(0, 0);
		}

		public void RemoveUnit(FriendUnit unit)
		{
			unit.gameObject.SetActive(false);
			m_recoveryFriendUnits.Enqueue(unit);
			listFriendUnits.Remove(unit);
			ResetPosition();
		}

		private void SortList()
		{
			// Online rows come first; ties are broken by ascending userId. InMatch and Offline
			// count as not online, so (Online 9, Offline 2, Online 4) sorts to 4, 9, 2.
			listFriendUnits.Sort((FriendUnit x, FriendUnit y) =>
			{
				if (x.GetStatus() == OnlineStatusChecker.UserStatus.Online && y.GetStatus() != OnlineStatusChecker.UserStatus.Online)
				{
					return -1;
				}
				else if (x.GetStatus() != OnlineStatusChecker.UserStatus.Online && y.GetStatus() == OnlineStatusChecker.UserStatus.Online)
				{
					return 1;
				}
				else if (x.GetStatus() == OnlineStatusChecker.UserStatus.Online && y.GetStatus() == OnlineStatusChecker.UserStatus.Online)
				{
					return x.srcData.user.userId.CompareTo(y.srcData.user.userId);
				}

				return x.srcData.user.userId.CompareTo(y.srcData.user.userId);
			});
		}

		private EventResult OnStatusChanged(object eventData)
		{
			SortList();
			ResetPosition();

			return null;
		}
	}
}
