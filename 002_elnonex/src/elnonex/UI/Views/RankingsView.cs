/*
 * Presents ranking lists: a controller clears the grid and refills it with cloned RankerPlayerView
 * rows, sets the local player's own row, switches sub-tabs, and opens a per-player popup whose
 * buttons carry the chosen user id. Rows are kept in the order they were added, and the
 * index-based getters and setters address rows by that position; GetRankingPlayerIndex turns a
 * user id into such an index, or -1. Preload tags the sub-tab buttons with their indexes and sends
 * ON_RANKING_VIEW, while Destroy clears the rows and sends ON_RANKING_VIEW_CLOSE. The first-place
 * effect is cloned under the rank-0 row and tracked so it can be toggled later.
 */
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI.Views {
    public class RankingsView : MonoBehaviour, IView {
        [SerializeField]
        private TabScreen m_tabScreenTemplate;

        [SerializeField][Header("SubTabs")]
        private GameObject[] m_subTabGroupObject;

        [SerializeField]
        private Button[] m_subTabButtons;

        [SerializeField]
        private Image[] m_subTabOnImages;

        [SerializeField][Header("Content")]
        private GameObject m_listObject;

        [SerializeField]
        private GameObject m_playerListGridObject;

        [SerializeField]
        private GameObject m_noDataMessageObject;

        [SerializeField]
        private RankerPlayerView m_rankerPlayerViewTemplate;

        [SerializeField]
        private RankerPlayerView m_myRankerPlayerView;

        [SerializeField][Header("Popup")]
        private GameObject m_popupWindow;

        [SerializeField]
        private RectTransform m_popupWindowTransfrom;

        [SerializeField]
        private Text m_friendRequestText;

        [SerializeField]
        private Button m_friendRequestButton;

        [SerializeField]
        private Button m_unFriendRequestButton;

        [SerializeField]
        private Button m_viewProfileButton;

        [SerializeField][Header("Fx")]
        private GameObject m_numberOneFx;

        [SerializeField]
        private GameObject m_myNumberOneFx;

        /// <summary>
        /// Holds only the most recent effect clone made by ShowNumberOneFx; GetRank1VFXActive and
        /// SetRank1VFXActive act on this one.
        /// </summary>
        private GameObject numberOneGameObject;


        // ------------------------------------------------------------


        private List<RankerPlayerView> m_rankerPlayerViews = new List<RankerPlayerView>();


        // ------------------------------------------------------------

        public void Preload(IViewDelegates.OnPreloaded callback = null) {
            // Each sub-tab button's RIButtonAction gets its array index as EventData, so a click
            // carries which tab was pressed; buttons without that component are left alone.
            for(int i = 0; i < m_subTabButtons.Length; ++i) {
                RIButtonAction button = m_subTabButtons[i].GetComponent<RIButtonAction>();

                if((null != button))
                {
                    button.EventData = i;
                }
            }

            // The view passes itself with the event, so listeners get hold of it before it is
            // first shown.
            Services.Get<EventManager>().SendEvent(EGameEvents.ON_RANKING_VIEW, this);
            SetPopupFriendRequestButtonText((int)LocalizeKey.KEY_POPUP_ADD_FRIEND_BUTTON);
            // Preload finishes with the view hidden.
            TransitionOut(null);

            if(callback != null) callback();
        }

        public void Close() {
            // This deactivates the object directly, instead of going through MainUiManager like
            // the transition methods do.
            gameObject.SetActive(false);
        }

        public void Destroy() {
            // Rows are cleared first, and the close event is sent only after destruction of the
            // view has been requested.
            ClearRankingPlayers();
            GameObject.Destroy(gameObject);

            Services.Get<EventManager>().SendEvent(EGameEvents.ON_RANKING_VIEW_CLOSE);
        }

        public void TransitionIn(IViewDelegates.TransitionDone callback) {
            MainUiManager.Instance.ShowUI(this.transform);

            if(callback != null) callback();
        }

        public void TransitionOut(IViewDelegates.TransitionDone callback) {
            MainUiManager.Instance.HideUI(this.transform);
            if(callback != null) callback();
        }

        public void TransitionBackIn(IViewDelegates.TransitionDone callback) {
            MainUiManager.Instance.ShowUI(this.transform);
            if(callback != null) callback();
        }

        public void TransitionBackOut(IViewDelegates.TransitionDone callback) {
            MainUiManager.Instance.HideUI(this.transform);
            if(callback != null) callback();
        }

        #region TabScreen OnToggle
        public void OnToggle(int index) {
            // Tab switching is delegated entirely to the TabScreen.
            m_tabScreenTemplate.OnToggle(index);
        }
        #endregion

        // ------------------------------------------------------------

        #region Content API

        public RankerPlayerView AddRankerPlayer(int rank) 
        {
            // Instantiating the component clones the whole template object and returns the copy's
            // RankerPlayerView.
            RankerPlayerView instanceView = GameObject.Instantiate(m_rankerPlayerViewTemplate, Vector3.zero, Quaternion.identity);
            if (null != instanceView)
            {
                instanceView.transform.SetParent(m_playerListGridObject.transform);
                // SetParent keeps world values by default, so scale, position and rotation are
                // reset in local space to seat the row in the grid.
                instanceView.transform.localScale = Vector3.one;
                instanceView.transform.localPosition = Vector3.zero;
                instanceView.transform.localRotation = Quaternion.identity;
                instanceView.gameObject.SetActive(true);
                m_rankerPlayerViews.Add(instanceView);

                // 친구 요청 상태가 결정되지 않으면 비활성화 상태가 수정되지 않음.
                instanceView.SetFriendRequestButtonText((int)LocalizeKey.KEY_PUBLIC_ADD_FRIEND_BUTTON);

                // After 0.1 seconds the button's interactable state is read again; if it has
                // become non-interactable by then, the label switches to sent, and otherwise it
                // keeps the add label.
                Services.Get<TimerManager>().Schedule(0.1f, (Timer timer) => {
                    if (false == instanceView.GetFriendRequestButtonInterable())
                    {
                        instanceView.SetFriendRequestButtonText((int)LocalizeKey.KEY_PUBLIC_SENT_BUTTON);
                    }
                });


                // rank is zero-based, as the rank + 1 display in SetMyRankerPlayer shows, so 0 is
                // first place and gets the effect under its rank background.
                if (0 == rank)
                {
                    ShowNumberOneFx(instanceView.GetRankTextBackgroundImage());
                }

                return instanceView;
            }

            return null;
        }

        public void SetMyRankerPlayer(long userID, string name, int rank, int value, int level, int tier=0, int star=0) 
        {
            if (null != m_myRankerPlayerView) 
            {
                m_myRankerPlayerView.gameObject.SetActive(true);
                m_myRankerPlayerView.SetValues(userID, name, rank, value, level, tier, star);
                m_myRankerPlayerView.HideRankerImageBackground();
                // The displayed rank is one-based: rank 0 loads the background for 1.
                m_myRankerPlayerView.LoadRankBackGroundImageText(rank + 1);
                // The own-row first-place effect is shown for rank 0 and hidden for any other
                // rank.
                ShowMyNumberOneFx(0 == rank);
            }
        }

        public void ShowMyTierAndStar(int rank, int tier, int star)
        {
            if (null != m_myRankerPlayerView)
            {
                m_myRankerPlayerView.ShowTierAndStar(rank,  tier, star);
            }
        }

        /// <summary>
        /// Does nothing if no listed row has this user id.
        /// </summary>
        public void ShowTierAndStar(long userid, int rank, int tier, int star) {
            RankerPlayerView playerView = GetRankerPlayerById(userid);
            if (null != playerView) {
                playerView.ShowTierAndStar(rank, tier, star);
            }
        }

        public void ClearRankingPlayers() 
        {
            // Removes every child of the grid, then empties the list, so the index API sees zero
            // rows.
            GameObjectUtils.DeleteAllChilds(m_playerListGridObject);
            m_rankerPlayerViews.Clear();
        }

        public void SetSubTabGroupEnable(int index) {
            // Only the group at index stays active; an index outside the array, such as -1, hides
            // every group.
            for (int i = 0; i < m_subTabGroupObject.Length; i++) {
                m_subTabGroupObject[i].SetActive(i == index);
            }
        }

        // 서브탭의 활성화 상태를 설정.
        public void SetSubTabEnable(int index) {
            for (int i = 0; i < m_subTabOnImages.Length; i++) {
                m_subTabOnImages[i].gameObject.SetActive(i == index);
            }
        }

        public void ShowNoDataMessage(bool value) 
        {
            // The message and the list exclude each other: true shows the message and hides the
            // list.
            m_noDataMessageObject.SetActive(value);
            m_listObject.SetActive(!value);
        }

        /// <summary>
        /// 객체가 차일드로 추가 완료된 후 비활성화 해야 한다.
        /// 그렇지 않으면(바로 비활성화 하면), 기본 위치가 변경됨.
        /// 위치 추출에 사용할 컨텐츠 부모 객체를 정상으로 유지한다.
        /// </summary>
        /// <param name="value"></param>
        public void SetPlayerListGridObjectContentFiterEnable(bool value) {
            m_playerListGridObject.GetComponent<ContentSizeFitter>().enabled = value;
        }
        #endregion

        // ------------------------------------------------------------

        #region Popup API
        public void SetupPopup(long userid, string name, string server, string value, OnlineStatusChecker.UserStatus status, bool isFriend, bool sentRequest, int tier = 0, int star = 0)
        {
            // The buttons are wired and set up before the window becomes visible.
            SetPopupData(userid, isFriend, sentRequest);
            m_popupWindow.SetActive(true);
        }

        public void SetMyName(string name) 
        {
            if (null != m_myRankerPlayerView) {
                m_myRankerPlayerView.SetName(name);
            }
        }

        public void SetUserName(long userid, string name)
        {
            if (null != m_rankerPlayerViews)
            {
                for (int i = 0; i < m_rankerPlayerViews.Count; i++)
                {
                    // Only the first row with this id is renamed, and null entries are skipped.
                    if ((null != m_rankerPlayerViews[i]) && (m_rankerPlayerViews[i].GetUserId() == userid))
                    {
                        m_rankerPlayerViews[i].SetName(name);
                        break;
                    }
                }
            }
        }

        public void SetUserLevel(long userid, int level)
        {
            if (null != m_rankerPlayerViews)
            {
                for (int i = 0; i < m_rankerPlayerViews.Count; i++)
                {
                    // Uses the same first-match search as SetUserName.
                    if ((null != m_rankerPlayerViews[i]) && (m_rankerPlayerViews[i].GetUserId() == userid))
                    {
                        m_rankerPlayerViews[i].SetLevel(level);
                        break;
                    }
                }
            }
        }

        public void ClosePopup() {
            m_popupWindow.SetActive(false);
        }

        public bool IsPopupActive() {
            // activeSelf ignores parents, so this can be true while the whole view is hidden.
            return m_popupWindow.activeSelf;
        }

        // 팝업의 y 좌표를 조정.
        public void SetPopupPosition(float y) {
            Vector3 popupPos = m_popupWindowTransfrom.localPosition;
            // x and z keep their current values.
            popupPos.y = y;
            m_popupWindowTransfrom.localPosition = popupPos;
        }

        public float GetPlayerListGridObjectPosY() {
            // Returns 0 when the grid object is missing.
            float value = 0;
            if (null != m_playerListGridObject) {
                value = m_playerListGridObject.transform.localPosition.y;
            }
            return value;
        }

        public void SetFriendRequestButtonInterable(int index, bool interable) {
            // -1, which is the not-found result of GetRankingPlayerIndex, is ignored, as is any
            // index at or past the count.
            if (null != m_rankerPlayerViews && -1 != index && m_rankerPlayerViews.Count > index) {
                m_rankerPlayerViews[index].SetFriendRequestButtonInterable(interable);
            }
        }

        public void SetFriendRequestButtonText(int index, int textId) {
            if (null != m_rankerPlayerViews && -1 != index && m_rankerPlayerViews.Count > index) {
                m_rankerPlayerViews[index].SetFriendRequestButtonText(textId);
            }
        }

        public void ShowFriendButton(int index, bool show) {
            if (null != m_rankerPlayerViews && -1 != index && m_rankerPlayerViews.Count > index) {
                m_rankerPlayerViews[index].ShowFriendButton(show);
            }
        }

        public int GetRankingSinglePlayerCount() {
            if (null != m_rankerPlayerViews) {
                return m_rankerPlayerViews.Count;
            }
            return 0;
        }

        public int GetRankingPlayerIndex(long userId) {
            if (null != m_rankerPlayerViews) {
                for (int i = 0; i < m_rankerPlayerViews.Count; i++) {
                    // Returns the position of the first matching row; this is the index that the
                    // index-based setters accept.
                    if (m_rankerPlayerViews[i].GetUserId() == userId) {
                        return i;
                    }
                }
            }
            return -1;
        }

        public RankerPlayerView GetOperateRankerPlayer(int index) {
            // An out-of-range index returns null here; the other GetOperate getters return an
            // empty string or 0 in the same case.
            if (null != m_rankerPlayerViews && 0 <= index && index < m_rankerPlayerViews.Count) {
                return m_rankerPlayerViews[index];
            }
            return null;
        }

        public RankerPlayerView GetRankerPlayerById(long userid) {
            if (null != m_rankerPlayerViews) {
                for (int i = 0; i < m_rankerPlayerViews.Count; i++) {
                    if ((null != m_rankerPlayerViews[i]) && (m_rankerPlayerViews[i].GetUserId() == userid)) {
                        return m_rankerPlayerViews[i];
                    }
                }
            }
            return null;
        }

        public string GetOperateUserName(int index) {
            if (null != m_rankerPlayerViews && 0 <= index && index < m_rankerPlayerViews.Count) {
                return m_rankerPlayerViews[index].GetUserName();
            }
            return string.Empty;
        }

        public string GetOperateValue(int index) {
            if (null != m_rankerPlayerViews && 0 <= index && index < m_rankerPlayerViews.Count) {
                return m_rankerPlayerViews[index].GetUserValue();
            }
            return string.Empty;
        }

        public int GetOperateTier(int index) {
            if (null != m_rankerPlayerViews && 0 <= index && index < m_rankerPlayerViews.Count) {
                return m_rankerPlayerViews[index].TournamentTier;
            }
            return 0;
        }

        public int GetOperateStar(int index) {
            if (null != m_rankerPlayerViews && 0 <= index && index < m_rankerPlayerViews.Count) {
                return m_rankerPlayerViews[index].TournamentStar;
            }
            return 0;
        }

        public float GetCurrentPickedHeadIconPosY(long userId) {
            float y = 0;
            if (null != m_rankerPlayerViews) {
                for (int i = 0; i < m_rankerPlayerViews.Count; i++) {
                    if (m_rankerPlayerViews[i].GetUserId() == userId) {
                        // Takes the first match; a userId that is not listed leaves y at 0.
                        y = m_rankerPlayerViews[i].GetPosY();
                        break;
                    }
                }
            }
            return y;
        }

        public void SetPopupFriendRequestButtonInterable(bool interable) {
            // Interactable shows the add-friend label, and non-interactable shows the sent label.
            m_friendRequestButton.interactable = interable;
            SetPopupFriendRequestButtonText(interable ? (int)LocalizeKey.KEY_POPUP_ADD_FRIEND_BUTTON : (int)LocalizeKey.KEY_PUBLIC_SENT_BUTTON);
        }

        public void SetPopupFriendRequestButtonText(int textId) {
            m_friendRequestText.text = LocalizationManager.Localize(textId);
        }

        public void ShowPopupFriendButton(bool show) {
            m_friendRequestButton.gameObject.SetActive(show);
        }

        public void ShowPopupUnFriendButton(bool show) {
            m_unFriendRequestButton.gameObject.SetActive(show);
        }

        private void SetPopupData(long userid, bool isFriend, bool sentFriendRequest) {
            // All three popup buttons receive the userid as EventData, so their click handlers
            // know which player was picked.
            RIButtonAction action = m_friendRequestButton.GetComponent<RIButtonAction>();
            if (null != action) {
                action.EventData = userid;
            }

            action = m_unFriendRequestButton.GetComponent<RIButtonAction>();
            if (null != action) {
                action.EventData = userid;
            }

            action = m_viewProfileButton.GetComponent<RIButtonAction>();
            if (null != action) {
                action.EventData = userid;
            }

            // Example: isFriend false with sentFriendRequest true shows the add button disabled
            // with the sent label and hides unfriend; isFriend true shows only the unfriend
            // button.
            ShowPopupFriendButton(false == isFriend);
            ShowPopupUnFriendButton(true == isFriend);
            SetPopupFriendRequestButtonInterable(false == sentFriendRequest);
        }

        #endregion

        // ------------------------------------------------------------

        #region FX
        public void ShowNumberOneFx(GameObject parnet) {
            // The reference is reset first, so if the parent or the template is missing, nothing
            // is tracked and GetRank1VFXActive reports false.
            numberOneGameObject = null;
            if (null != parnet && null != m_numberOneFx) {
                // The clone is activated and made a child of parent; calling this again replaces
                // the tracked reference, which leaves earlier clones untracked.
                GameObject effectObject = GameObject.Instantiate(m_numberOneFx, new Vector3(0, 65), Quaternion.identity);
                if (null != effectObject) {
                    effectObject.SetActive(true);
                    GameObjectUtils.AddChild(parnet, effectObject);
                    numberOneGameObject = effectObject;
                }
            }
        }

        public void ShowMyNumberOneFx(bool show) 
        {
            if (null != m_myNumberOneFx) {
                m_myNumberOneFx.SetActive(show);
            }
        }

        public bool GetRank1VFXActive()
        {
            // Returns false when no effect is tracked.
            return (null != numberOneGameObject) ? numberOneGameObject.activeSelf : false;
        }

        public void SetRank1VFXActive(bool active)
        {
            // Does nothing when no effect is tracked.
            if (null != numberOneGameObject)
            {
                numberOneGameObject.SetActive(active);
            }
        }

        #endregion
    }
}
