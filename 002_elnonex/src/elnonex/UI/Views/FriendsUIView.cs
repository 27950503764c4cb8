/*
 * Runs the friends screen: tabbed pages, a slide-in invite panel and a slide-in one-to-one chat
 * panel. The host must call SetParent before Preload, which reparents the view and writes each
 * tab's index into its RIButtonAction. TransitionIn and TransitionOut then show or hide the view
 * through MainUiManager and each page's MonoBehaviourUi. Tab clicks reach OnToggleClicked with
 * that index, which activates one page and passes the index on to _onToggleClickCallback. Chat
 * state lives in chatRoomID, chatFriendID and isChatPageOpen, and the last of these is checked
 * before the invite panel hides the shared chat background.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;

namespace ELNONEX.UI.Views
{

    public class FriendsUIView : MonoBehaviour, IView
    {
        [SerializeField]
        private GameObject m_notifIcon;
        [SerializeField]
        private Text m_textStatus;
        /// <summary>
        /// Indexed like m_pages. SetupPageRoots rebuilds it from each page's ScrollRect content and
        /// leaves null for any page without one.
        /// </summary>
        [SerializeField]
        private RectTransform[] m_pageRoots;
        [SerializeField]
        private Button[] m_tabs;
        [SerializeField]
        private GameObject[] m_pages;
        [SerializeField]
        private Image[] m_toggleOffs;
        [SerializeField]
        private Text[] m_texts;
        [SerializeField]
        private GameObject m_invitePage;
        [SerializeField]
        private GameObject m_invitePageArrow;

        // 1v1ChatRoom
        [Header("1v1ChatRoom")]
        [SerializeField]
        private GameObject m_chatNotifIcon;
        [SerializeField]
        private GameObject m_chatPage;
        [SerializeField]
        private Text m_chatRoomName;
        [SerializeField]
        private Transform m_chatRoot;

        // RIButtonAction
        [Header("Button")]
        [SerializeField]
        private RIButtonAction m_buttonInfo;

        // Animation
        [SerializeField]
        private GameObject m_chatBG;
        [SerializeField]
        private RectTransform m_leftPageRect;
        [SerializeField]
        private RectTransform m_chatPageRect;
        [SerializeField]
        private RectTransform m_invitePageRext;

        private Transform _uiParent;
        /// <summary>
        /// Called by OnToggleClicked with the selected tab index after the page switch; it may be
        /// null.
        /// </summary>
        public System.Action<int> _onToggleClickCallback;
        private ELNONEX.Event.GameEventListener m_gameEventListener;

        private long chatFriendID;
        private string chatRoomID = string.Empty;
        /// <summary>
        /// Set by ShowChatPage and cleared by HideChatPage. It is read when the invite panel
        /// finishes sliding out.
        /// </summary>
        private bool isChatPageOpen = false;
        
        private bool isShow = false;
        public bool IsShow
        {
            get { return isShow; }
            private set { isShow = value; }
        }

        // Keep for IView method
        #region IView implementation

        #region Lifecycle and transitions

        public void Preload(IViewDelegates.OnPreloaded callback = null)
        {
            InitView();
            callback?.Invoke();
        }

        public void Close()
        {
        }

        public void Destroy()
        {
            if (m_gameEventListener != null)
            {
                m_gameEventListener.Destroy();
                m_gameEventListener = null;
            }
            // Resolves to UnityEngine.Object.Destroy on the GameObject, because the instance
            // Destroy takes no arguments.
            Destroy(gameObject);
        }

        public void TransitionIn(IViewDelegates.TransitionDone callback = null)
        {
            // MainUiManager shows the transform first, then every page is shown and the chat panel
            // reset, and only then does IsShow flip and the callback run.
            MainUiManager.Instance.ShowUI(transform);
            this.Show();
            IsShow = true;
            callback?.Invoke();
        }

        public void TransitionOut(IViewDelegates.TransitionDone callback = null)
        {
            MainUiManager.Instance.HideUI(transform);
            this.Hide();
            IsShow = false;
            callback?.Invoke();
        }

        /// <summary>
        /// Back transitions only complete the callback.
        /// </summary>
        public void TransitionBackIn(IViewDelegates.TransitionDone callback)
        {
            callback?.Invoke();
        }

        public void TransitionBackOut(IViewDelegates.TransitionDone callback)
        {
            callback?.Invoke();
        }

        #endregion // Lifecycle and transitions

        #endregion // IView implementation

        #region Init
        private void InitView()
        {
            // With worldPositionStays false the local layout is kept under _uiParent, and a null
            // _uiParent makes the view a scene root.
            transform.SetParent(_uiParent, false);
            SetupButtonClicked();
        }

        private void SetupButtonClicked()
        {
            for (int i = 0; i < m_tabs.Length; i++)
            {
                int clickIndex = i;
                // Every tab needs an RIButtonAction, and its EventData becomes the index that
                // OnToggleClicked later receives.
                m_tabs[i].GetComponent<RIButtonAction>().EventData = clickIndex;
            }
        }

        public void SetParent(Transform parent)
        {
            _uiParent = parent;
        }

        public Vector3 GetCurrectRootPos()
        {
            // Checks pages 0 to 2 in order, so the first active page wins and none active gives
            // zero. At least three pages are needed, and any active page needs a non-null root.
            if (m_pages[0].activeSelf)
                return m_pageRoots[0].transform.localPosition;
            if (m_pages[1].activeSelf)
                return m_pageRoots[1].transform.localPosition;
            if (m_pages[2].activeSelf)
                return m_pageRoots[2].transform.localPosition;

            return Vector3.zero;
        }

        /// <summary>
        /// Uses the same page selection as GetCurrectRootPos. The Vector2 sizeDelta widens to a
        /// Vector3 with z set to 0.
        /// </summary>
        public Vector3 GetCurrentRootSize()
        {
            if (m_pages[0].activeSelf)
                return m_pageRoots[0].sizeDelta;
            if (m_pages[1].activeSelf)
                return m_pageRoots[1].sizeDelta;
            if (m_pages[2].activeSelf)
                return m_pageRoots[2].sizeDelta;

            return Vector3.zero;
        }


        private void Show()
        {
            for (int i = 0; i < m_pages.Length; i++)
            {
                // Every page must carry a MonoBehaviourUi component.
                m_pages[i].GetComponent<MonoBehaviourUi>().Show();
            }
            // Showing also resets the chat panel, so the screen opens with the chat flag and
            // background cleared.
            HideChatPage();
        }

        private void Hide()
        {
            for (int i = 0; i < m_pages.Length; i++)
            {
                m_pages[i].GetComponent<MonoBehaviourUi>().Hide();
            }
            HideChatPage();
        }

        public void SetupPageRoots()
        {
            // Replaces the serialized array. A page without a ScrollRect among its children keeps
            // a null root, which UpdateScreen skips.
            m_pageRoots = new RectTransform[m_pages.Length];
            for (int i = 0; i < m_pages.Length; i++)
            {
                var sr = m_pages[i].GetComponentInChildren<ScrollRect>();
                if (null != sr)
                {
                    m_pageRoots[i] = sr.content;
                }
            }
        }

        //for each of tabbutton
        public void OnToggleClicked(int clickIndex)
        {
            bool isSelected = false;
            // m_toggleOffs, m_texts and m_pages are indexed per tab, so each must be at least as
            // long as m_tabs. Null toggle-off images are allowed.
            for (int i = 0; i < m_tabs.Length; i++)
            {
                isSelected = (i == clickIndex);

                Image toggleOff = m_toggleOffs[i];
                if (toggleOff != null)
                {
                    // The off overlay is hidden on the selected tab and shown on the others, while
                    // every label is set to white.
                    toggleOff.enabled = !isSelected;
                }
                m_texts[i].color = Color.white;
                m_pages[i].SetActive(false);
            }
            // clickIndex must be a valid page index. All tabbed pages were deactivated above, so
            // only this one stays active.
            m_pages[clickIndex].SetActive(true);

            if (_onToggleClickCallback != null)
            {
                _onToggleClickCallback(clickIndex);
            }
        }

        public void UpdateScreen(int clickIndex)
        {
            if (null != m_pageRoots[clickIndex])
            {
                // Moves that page's scroll content to local (0, -1000, 0); a page with no recorded
                // root is left alone.
                m_pageRoots[clickIndex].localPosition = Vector3.down * 1000;
            }
        }

        public void SetNotifIconActive(bool active)
        {
            if (null != m_notifIcon)
            {
                m_notifIcon.SetActive(active);
            }
        }

        public void SetChatNotifIcon(bool active)
        {
            if (null != m_chatNotifIcon)
            {
                m_chatNotifIcon.SetActive(active);
            }
        }

        public void SetToggleActive(int index, bool active)
        {
            m_tabs[index].gameObject.SetActive(active);
        }

        public void SetTextStatus(bool active, string text = "")
        {
            if (null != m_textStatus)
            {
                m_textStatus.gameObject.SetActive(active);
                // Text is written only when showing, so hiding keeps the old text.
                if (active)
                {
                    m_textStatus.text = text;
                }
            }
        }

        public bool GetInviteFriendPageActive()
        {
            if (null != m_invitePage)
            {
                return m_invitePage.activeSelf;
            }
            return false;
        }

        public void ShowInviteFriendPage(bool active)
        {
            float uiSizeX = MainUiManager.Instance.UiCanvas.sizeDelta.x;
            // Adds a fixed 335 to the widths of the left page and the invite panel and compares
            // the sum with the canvas width. Example: left 800 and invite 600 give 1735, which
            // fits a 1920 canvas, so the panel is toggled in place with its arrow; on a 1600
            // canvas it does not fit, so it slides in without the arrow.
            float allPageX = 335 + m_leftPageRect.sizeDelta.x + m_invitePageRext.sizeDelta.x;
            if (allPageX > uiSizeX)
            {
                m_invitePageArrow.SetActive(false);
                if (active)
                {
                    m_invitePage.SetActive(true);
                    m_chatBG.SetActive(true);

                    float ofssetend = -29;

                    // Parks the panel at x equal to its own width before tweening to -29, so each
                    // opening starts from the same offset.
                    m_invitePageRext.anchoredPosition = new Vector2(m_invitePageRext.sizeDelta.x, m_invitePageRext.anchoredPosition.y);
                    new RiLinearTweener(
                        //startVal:
                        m_invitePageRext.sizeDelta.x,
                        //endVal:
                        ofssetend,
                        //duration:
                        0.1f,
                        //delay:
                        0,
                        //target:
                        (float p_val) => {
                            var uiPos = m_invitePageRext.anchoredPosition;
                            m_invitePageRext.anchoredPosition = new Vector2(p_val, uiPos.y);
                        },
                        //step:
                        0.03f);
                }
                else
                {
                    float ofssetend = -29;

                    // Closing tweens x from -29 back to the panel width. The panel is deactivated
                    // only in the completion callback, and the chat background is kept when a chat
                    // is open.
                    new RiLinearTweener(
                        //startVal:
                        ofssetend,
                        //endVal:
                        m_invitePageRext.sizeDelta.x,
                        //duration:
                        0.1f,
                        //delay:
                        0,
                        //target:
                        (float p_val) => {
                            var uiPos = m_invitePageRext.anchoredPosition;
                            m_invitePageRext.anchoredPosition = new Vector2(p_val, uiPos.y);
                        },
                        //step:
                        0.03f,
                        () => {
                            if (!isChatPageOpen)
                            {
                                m_chatBG.SetActive(false);
                            }
                            m_invitePage.SetActive(false);
                        });
                }
            }
            else
            {
                // On wide canvases nothing animates: the background is hidden and the arrow
                // follows the panel state.
                m_chatBG.SetActive(false);
                m_invitePage.SetActive(active);
                m_invitePageArrow.SetActive(active);
            }
        }

        public void ShowChatPage(string roomName, long userId)
        {
            // The invite panel is closed first, along its animated path on narrow canvases.
            ShowInviteFriendPage(false);    // Hide invite friend page
            // The info button's EventData carries the friend's user id.
            m_buttonInfo.EventData = userId;

            chatRoomID = roomName;
            chatFriendID = userId;
            ELNONEX.HTTPRequests.GetProfile.ProfileDataRoot playerData = Services.Get<PlayerManager>().GetProfile(chatFriendID);
            // Falls back to an empty name when PlayerManager returns no profile for this id.
            m_chatRoomName.text = playerData != null ? playerData.appDisplayName : string.Empty;

            isChatPageOpen = true;
            m_chatBG.SetActive(true);
            float ofssetstart = 1300;
            float ofssetend = 0;
            Vector2 uiPos = m_chatPageRect.anchoredPosition;
            // Room id, friend id, name and background are updated even on this early return. The
            // slide runs only when the panel sits at x 1300 or beyond, so a call while the panel
            // is shown just swaps its content.
            if (uiPos.x < ofssetstart)
            {
                return;
            }

            new RiLinearTweener(
                //startVal:
                ofssetstart,
                //endVal:
                ofssetend,
                //duration:
                0.1f,
                //delay:
                0,
                //target:
                (float p_val) => {
                    // Reassigns the captured uiPos so that only x changes and the current y is
                    // kept.
                    uiPos = m_chatPageRect.anchoredPosition;
                    m_chatPageRect.anchoredPosition = new Vector2(p_val, uiPos.y);
                },
                //step:
                0.03f);
        }

        public void HideChatPage()
        {
            isChatPageOpen = false;
            m_chatBG.SetActive(false);
            float ofssetend = 1300;
            Vector2 uiPos = m_chatPageRect.anchoredPosition;
            // Returns early when x is above 0, for example when parked at 1300, after still
            // clearing the flag and background. Otherwise the panel slides from 0 out to 1300.
            if (uiPos.x > 0)
            {
                return;
            }

            new RiLinearTweener(
                //startVal:
                0,
                //endVal:
                ofssetend,
                //duration:
                0.1f,
                //delay:
                0,
                //target:
                (float p_val) => {
                    uiPos = m_chatPageRect.anchoredPosition;
                    m_chatPageRect.anchoredPosition = new Vector2(p_val, uiPos.y);
                },
                //step:
                0.03f);
        }

        public Transform GetChatRootTransform()
        {
            return m_chatRoot;
        }

        /// <summary>
        /// Empty until ShowChatPage sets a room, and HideChatPage does not clear it.
        /// </summary>
        public string GetRoomID()
        {
            return chatRoomID;
        }
        #endregion
    }
}
