/*
 * Lists received friend requests and skips senders who are already friends; it instantiates one
 * FriendRequestUnit per request under m_requestsListRoot. After building the list, it fills each
 * unit's level and ranked data one unit at a time. tempSetIndex marks the current unit across the
 * asynchronous PlayerManager callbacks, and each callback re-enters SetRequestRankData. A
 * friend-request update event schedules a full rebuild after a delay.
 */
using System.Collections.Generic;
using UnityEngine;
using ELNONEX;
using ELNONEX.UI;
using ELNONEX.Utils;
using static ELNONEX.HTTPRequests.GetProfile;
using static ELNONEX.HTTPRequests.GetRankedDataRequest;
using static ELNONEX.HTTPRequests.GetPendingFriendRequests;
using ELNONEX.Event;

namespace ELNONEX.UI
{
    /// <summary>
    /// 受けた申請を表示する画面
    /// </summary>
    public class FriendRequest : MonoBehaviourUi
    {
        /// <summary>
        /// 申請ユニット
        /// </summary>
        [SerializeField]
        private GameObject m_requestUnitPrefab;

        [SerializeField]
        private Transform m_requestsListRoot;

        [SerializeField]
        private GameObject m_defaultText = null;


        private GameEventListener m_gameEventListener;

        /// <summary>
        /// The units created by CreateFriend, kept so Reset can destroy them and SetRequestRankData
        /// can walk them in order.
        /// </summary>
        private List<GameObject> requests = new List<GameObject>();

        /// <summary>
        /// Index of the unit whose profile and rank are being filled; the callbacks read it to
        /// continue at the same unit.
        /// </summary>
        int tempSetIndex;
        void Awake()
        {
            m_gameEventListener = new GameEventListener();
            m_gameEventListener.ListenForEvent(EGameEvents.Network_FriendRequestUpdated, OnFriendRequestUpdate);
        }

        public override void Show()
        {
            // リストをリセット
            Reset();
            CreateFriendsList();
        }

        private void OnEnable()
        {
            // The list is rebuilt on enable only when it is empty, so a list built earlier is kept
            // as it is.
            if (requests != null)
            {
                if (requests.Count == 0)
                {
                    Show();
                }
            }
        }

        private EventResult OnFriendRequestUpdate(object args)
        {
            // Waits with a delay of 1.0 on TimerManager before rebuilding, instead of rebuilding
            // inside the event handler.
            Services.Get<TimerManager>().Schedule(1.0f, OnDelayUpdateFriendList);
            return null;
        }

        private void OnDelayUpdateFriendList(Timer timer)
        {
            Show();
        }

        void OnDestroy()
        {
            if (m_gameEventListener != null)
            {
                m_gameEventListener.Destroy();
                m_gameEventListener = null;
            }
        }

        public void Reset()
        {
            for (int i = 0; i < requests.Count; i++)
            {
                Destroy(requests[i]);
            }
            requests.Clear();
        }

        private void CreateFriendsList()
        {
            List<FriendRequestData> recvFriendRequest = Services.Get<FriendsService>().GetReceivedFriendRequest();
            if (recvFriendRequest != null)
            {
                for (int i = 0; i < recvFriendRequest.Count; i++)
                {
                    if (Services.Get<FriendsService>().IsFriend(recvFriendRequest[i].sender.userId)) continue;//既にフレンド登録済みのユーザーならスキップ
                    CreateFriend(recvFriendRequest[i]);
                }
                RectTransform arrangeFriends = m_requestsListRoot.GetComponent<RectTransform>();
                // The height is 300 per received request and counts entries skipped as existing
                // friends; for example, 3 requests give 900. With no request list, the height is
                // 400.
                arrangeFriends.sizeDelta = new Vector2(arrangeFriends.sizeDelta.x, recvFriendRequest.Count * 300);
            }
            else
            {
                RectTransform arrangeFriends = m_requestsListRoot.GetComponent<RectTransform>();
                arrangeFriends.sizeDelta = new Vector2(arrangeFriends.sizeDelta.x, 400.0f);
            }

            // The placeholder text shows when no units were created, including when every sender
            // was already a friend.
            m_defaultText.SetActive(requests.Count == 0);

            // Each rebuild restarts the fill chain at the first unit.
            tempSetIndex = 0;
            SetRequestRankData(tempSetIndex);
        }

        private void CreateFriend(FriendRequestData data)
        {
            // 子オブジェクトを作る
            GameObject unit = GameObject.Instantiate(m_requestUnitPrefab) as GameObject;
            ApplyShader.ReassignShader(unit);
            // Assigning the parent keeps the world transform, so local scale, position and
            // rotation are reset afterwards to match the list root.
            unit.transform.parent = m_requestsListRoot;
            unit.transform.localScale = Vector3.one;
            unit.transform.localPosition = Vector3.zero;
            unit.transform.localRotation = Quaternion.identity;

            // 必要な値を初期化する
            FriendRequestUnit friendUnit = unit.GetComponent<FriendRequestUnit>();
            friendUnit.Initial(data.sender.userId, data.sender.appDisplayName);
            requests.Add(unit);
        }

        private void SetRequestRankData(int index)
        {
            // The chain stops once the index passes the last unit; with no units it stops at once.
            if (index >= requests.Count)
            {
                return;
            }

            FriendRequestUnit requestUnit = requests[index].GetComponent<FriendRequestUnit>();
            ProfileDataRoot profileData = Services.Get<PlayerManager>().GetProfile(requestUnit.GetUserId());
            if (profileData == null)
            {
                // The profile is not cached yet, so it is requested; the callback re-enters at the
                // same index and reads the cache again.
                Services.Get<PlayerManager>().GetProfile(requestUnit.GetUserId(), CheckRequestProfileData);
            }
            else
            {
                RankedPlayerItem rankData = Services.Get<PlayerManager>().GetPlayerRankedData(requestUnit.GetUserId());
                if (rankData != null)
                {
                    // A rank entry with an empty tier counts as incomplete and is requested again,
                    // like a missing entry.
                    if (string.IsNullOrEmpty(rankData.tier))
                    {
                        Services.Get<PlayerManager>().GetPlayerRankedData(requestUnit.GetUserId(), CheckRequestRankData);
                    }
                    else
                    {
                        requestUnit.SetProfile(profileData.data.level);
                        requestUnit.SetRankedData(rankData);
                        // Moves on only after the unit got both its level and its rank, so units
                        // are filled strictly in list order.
                        tempSetIndex++;
                        SetRequestRankData(tempSetIndex);
                    }
                }
                else
                {
                    Services.Get<PlayerManager>().GetPlayerRankedData(requestUnit.GetUserId(), CheckRequestRankData);
                }
            }
        }

        /// <summary>
        /// Both callbacks ignore their argument and rerun the lookup for the current index, so the
        /// unit is filled from PlayerManager's cache, and a missing entry is requested again.
        /// </summary>
        private void CheckRequestRankData(RankedPlayerItem tempRankedData)
        {
            SetRequestRankData(tempSetIndex);
        }

        private void CheckRequestProfileData(ProfileDataRoot tempProfileData)
        {
            SetRequestRankData(tempSetIndex);
        }
    }
}
