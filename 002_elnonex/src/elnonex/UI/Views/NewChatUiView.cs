/*
 * Shows one chat channel as a downward stack of pooled message rows inside a scroll view.
 * ChangeChannel returns the current rows to two pools (local player, everyone else), replays the
 * channel's stored messages through AddMessage, then scrolls to the bottom and on to the first
 * unread reply. AddMessage skips duplicates, rewrites Live_Sys rows in place, turns rich messages
 * into display text, drops challenge ids and empty text, then takes a row from the matching pool
 * and places it at m_nextMessageY. CreateMessagePool fills both pools before use, and
 * GetPoolObject grows a pool when it runs low.
 */
using ELNONEX;
using ELNONEX.Event;
using static ELNONEX.HTTPRequests.GetProfile;
using ELNONEX.Networking.Realtime;
using ELNONEX.Res;
using ELNONEX.Service;
using ELNONEX.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI.Views
{
    public class NewChatUiView : MonoBehaviour, IView
    {
        [Header("Button About")]
        public RIButtonAction ButtonActionMicOn;
        public RIButtonAction ButtonActionMicOff;
        public Image m_emojiButtonImage;
        public Sprite m_emojiOnSprite;
        public Sprite m_emojiOffSprite;

        /// <summary>
        /// AddChatMessageUI uses this gap to stack rows and ScrollToMessage uses it to find a row's
        /// offset, so both must see the same value.
        /// </summary>
        const float ELEM_VER_GAP = 10;      //chat element 之間的間距
        public string CurrentChnnelId
        {
            get { return m_curChannelId; }
        }

        public bool IsShow { get; private set; }

        [Header("Other")]
        public ChatEmojiBox m_emojiBox;
        public ChatUIEmojiList m_emojiList;
        public newInputField m_inputField;
        public Text m_chatMessage;
        public GameObject m_messages;
        public GameObject m_messagesRoot;
        public ScrollRect m_scrollRect;
        public Scrollbar m_scrollbar;
        public MessagesViewSizeHelper m_messagesViewSizeHelper;
        public GameObject m_publicChannelMaskAnchor;
        public GameObject m_systemChannelMaskAnchor;

        /// <summary>
        /// Inactive rows for other players, built from the ChatMessagePlayers prefab; local-player
        /// rows come from the separate ChatMessagePlayer prefab in the next queue.
        /// </summary>
        private Queue<ChatMessageUiView> m_poolOtherPlayers = new Queue<ChatMessageUiView>();
        private Queue<ChatMessageUiView> m_poolPlayers = new Queue<ChatMessageUiView>();
        /// <summary>
        /// Rows on screen in display order, top to bottom; ClearMessages sends each back to a pool
        /// chosen by its UserId.
        /// </summary>
        private List<ChatMessageUiView> m_chatUIList = new List<ChatMessageUiView>();
        private string m_curChannelId = string.Empty;

        Transform _uiParent;        // global parent

        /// <summary>
        /// Counts every row created from each prefab, including later pool growth; it numbers the
        /// object names and feeds IsPoolReady, and is never decremented.
        /// </summary>
        private int m_poolOtherPlayerCount = 0;
        private int m_poolPlayerCount = 0;
        /// <summary>
        /// Y anchored position for the next row: starts at 0 and falls by each row's height plus
        /// ELEM_VER_GAP.
        /// </summary>
        private float m_nextMessageY = 0;
        /// <summary>
        /// Time.realtimeSinceStartup of the last "time ago" refresh.
        /// </summary>
        private float m_lastTimeCalcTimeAgo = 0f;

        #region unity function
        void Start()
        {
            ButtonActionMicOn.UIEvent = new UIEvent() { EventName = "UI_Chat_ButtonMicOnClicked" };
        }

        void Update() { }

        void OnEnable() { }
        #endregion

        #region Implementation of IView
        public virtual void Preload(IViewDelegates.OnPreloaded callback = null)
        {
            // InitView reparents under _uiParent, so SetParent has to be called before Preload.
            InitView();

            if (callback != null)
            {
                callback();
            }
        }

        public virtual void Close() { }

        public virtual void Destroy()
        {
            Destroy(gameObject);
        }

        public virtual void TransitionIn(IViewDelegates.TransitionDone callback)
        {
            m_inputField.text = string.Empty;
            MainUiManager.Instance.ShowUI(transform);
            Show();

            if (callback != null)
            {
                callback();
            }
        }

        public virtual void TransitionOut(IViewDelegates.TransitionDone callback)
        {
            m_inputField.text = string.Empty;

            MainUiManager.Instance.HideUI(transform);
            Hide();

            if (callback != null)
            {
                callback();
            }
        }

        public virtual void TransitionBackIn(IViewDelegates.TransitionDone callback)
        {
            if (callback != null)
            {
                callback();
            }
        }

        public virtual void TransitionBackOut(IViewDelegates.TransitionDone callback)
        {
            if (callback != null)
            {
                callback();
            }
        }
        #endregion

        #region myMethod
        public void HandleEmojiClicked(object eventData)
        {
            string emojiString = (string)(eventData);
            // The +1 covers the space inserted before the emoji. With a limit of 50 and 40
            // characters typed, a 9-character emoji fits exactly (40+9+1=50), while a 10-character
            // one is rejected.
            if (m_inputField.text.Length + emojiString.Length + 1 <= m_inputField.characterLimit)
            {
                m_inputField.text = string.Format("{0} {1}", m_inputField.text, emojiString);
            }
        }

        //input from server
        public void OnSetMessage(object data)
        {
            string message = (string)data;

            m_inputField.text = message;
        }


        public void HandleMessageChange(object data)
        {
            string txt = m_inputField.text;
            // Each pass takes the first "[" and the first "]" after it, then replaces every copy
            // of that bracketed name with a quad tag. For example, "hi [smile]" becomes "hi <quad
            // name=smile />". The loop stops once no "[" has a "]" after it.
            int index = txt.IndexOf("[");
            int index2 = index >= 0 ? txt.IndexOf("]", index) : -1;
            while (index >= 0 && index2 >= 0)
            {
                string expressionVal = txt.Substring(index + 1, (index2 - index) - 1);
                string srcStr = "[" + expressionVal + "]";
                string toStr = "<quad name=" + expressionVal + " />";
                txt = txt.Replace(srcStr, toStr);
                index = txt.IndexOf("[");
                index2 = index >= 0 ? txt.IndexOf("]", index) : -1;
            }

            // Censoring runs on the converted preview text only; the input field's own text stays
            // unchanged.
            txt = Services.Get<CensorService>().CensorText(ref txt);

            m_chatMessage.text = txt;
        }
        public void OnEmojiBoxClicked()
        {
            // The button sprite is switched along with the box so that it matches the box's new
            // state.
            if (m_emojiBox.IsShow)
            {
                m_emojiButtonImage.sprite = m_emojiOffSprite;
                m_emojiBox.Hide();
            }
            else
            {
                m_emojiButtonImage.sprite = m_emojiOnSprite;
                m_emojiBox.Show();
            }
        }

        public void AddMessage(GameEventTypes.ChatMessage data)
        {
            // Refreshes the "time ago" label on every row already shown before the new one is
            // added.
            UpdateTimeAgo(true);

            if (null == m_messagesRoot) return;

            //判斷有無match id message 有則覆蓋
            foreach(ChatMessageUiView chatUi in m_chatUIList)
            {
                // Rows with no source data are passed over by both the duplicate check and the
                // Live_Sys check.
                if (chatUi.SrcMessageData == null)
                {
                    continue;
                }

                // A message whose id is already on screen is ignored, which stops replays and
                // resends from adding a second row.
                if(chatUi.SrcMessageData.id == data.messegeID)
                {
                    return;
                }

                // In Live_Sys, a newer message from a user who already has a row rewrites that row
                // in place instead of adding one. No title is passed, unlike a new row.
                if( "Live_Sys" == data.channelId 
                    &&  chatUi.SrcMessageData.channel == data.channelId 
                    &&  data.userId == chatUi.SrcMessageData.userId)
                {
                    var messageData = new ChatMessageUiView.MessageData();
                    {
                        messageData.userId = data.userId;
                        messageData.id = data.messegeID;
                        messageData.channel = data.channelId;
                        messageData.msg = data.message;
                        messageData.time = data.createdTime;
                    }
                    chatUi.ResetMessage(messageData);
                    return;
                }
            }

            // userId is the id shown on the row (avatar, sender); profile lookups and online
            // status further down still use data.userId.
            long userId = data.userId;

            string title = string.Empty;
            string datamessage = data.message;

            //是特別訊息的時候，不需要頭像
            RichMsg richMsg = null;
            var isRichMsgFormat = ChatManager.IsRichMsgFormat(datamessage);
            if(isRichMsgFormat)
            {
                richMsg = ChatManager.ReadRichMsg(datamessage);

                // Any rich type other than the two handled here gets empty text and is dropped by
                // the empty check below.
                switch (richMsg.type)
                {
                    case RichMsgType.MatchResult:
                        // Match results have no sender on the row, and their fixed localized title
                        // also means no profile name is looked up.
                        userId = 0;
                        title = LocalizationManager.Localize(263);
                        var matchResult = (RichMsgMatchResultAnnouncement)richMsg;
                        datamessage = ChatManager.MakeMatchResultMessage(matchResult);
                        break;
                    case RichMsgType.ShareRoom:
                        // A share-room message from a muted user is dropped.
                        if (Services.Get<ChatManager>().IsMutedUser(userId))
                        {
                            return;
                        }

                        //Service 端有掛網的關係，可能會再補這個訊息過來。
                        //判斷是否已經顯示過，顯示過則不再顯示 (通常是 TimeOut)
                        if (Services.Get<ChatManager>().GetShareRoomMessageId(userId) != data.messegeID)
                        {
                            return;
                        }

                        //判斷是否超過 10 分鐘，超過則不顯示這個
                        var createdTime = data.createdTime;
                        var nowTime = Services.Get<RTAService>().GetServerEpocTime();
                        var diffTime = nowTime - createdTime;

                        // diffTime is in milliseconds. A message created 9 min 59 s ago gives
                        // Minutes = 9 and is shown, while one 10 minutes old is dropped. Days and
                        // Hours are checked because Minutes wraps at 60, so a message 1 h 5 min
                        // old has Minutes = 5.
                        var timeSpanObj = TimeSpan.FromSeconds(diffTime / 1000);
                        if (timeSpanObj.Days > 0 || timeSpanObj.Hours > 0 || timeSpanObj.Minutes >= 10)
                        {
                            return;
                        }

                        var shareRoomMsg = (RichMsgShareRoom)richMsg;
                        datamessage = LocalizationManager.LocalizeFormat(785, shareRoomMsg.matchKey);
                        break;
                    default:
                        datamessage = string.Empty;
                        break;
                }
            }

            //揪人應戰不要在聊天室出現，且應該過濾
            long ChallegeID = GetGroupMatchChallengeID(data.message);
            if (0 != ChallegeID)
            {
                return;
            }

            //顯示的訊息為空則不顯示, 原因是有些型態的訊息只要讓table接受，但是UI是不需要接收的。
            if (string.Empty == datamessage)
            {
                 return;
            }

            // The pool is chosen by the real sender, so a match result (display userId 0) posted
            // by the local player still uses a local-player row.
            GameObject chatMessage = data.userId == Services.Get<PlayerManager>().GetLocalPlayerUserID() ? GetPoolObject(m_poolPlayers):GetPoolObject(m_poolOtherPlayers);
            if (null == chatMessage)
            {
                RiDebug.LogError("Create chat message game object from pool failed!");
                return;
            }

            chatMessage.SetActive(true);

            // CorrectSize runs once the row is active, before its data is set.
            var size = chatMessage.GetComponent<ChatMessageSizeHelper>();
            if (null != size)
            {
                size.CorrectSize();
            }

            var ui = chatMessage.GetComponent<ChatMessageUiView>();
            if (null == chatMessage || null == ui)
            {
                // Not expected.
                return;
            }

            var messageData1 = new ChatMessageUiView.MessageData();
            {
                messageData1.userId = userId;
                messageData1.id = data.messegeID;
                messageData1.channel = data.channelId;
                messageData1.title = title;
                messageData1.msg = datamessage;
                messageData1.time = data.createdTime;
            }

            ui.SetupUI(ChatMessageUiView.MessageType.Message, messageData1);

            
            // Uses the display id, so match-result rows get the avatar for id 0.
            ui.SetProfileImage(userId);

            if(title == string.Empty)
            {
                // The name arrives in a callback and is set on the row after the row has already
                // been positioned by AddChatMessageUI.
                Services.Get<PlayerManager>().GetProfile(data.userId, (ProfileDataRoot profile) =>
                {
                    ui.SetTitle(profile.appDisplayName);
                });
            }
            
            AddChatMessageUI(ui);
            Services.Get<OnlineStatusChecker>().SubscribeToUser(data.userId);
        }
        #endregion

        #region Private Function
        void Show()
        {
            IsShow = true;
            m_emojiList.CreateEmoji();
        }

        void Hide()
        {
            IsShow = false;
        }

        void InitView()
        {            
            // worldPositionStays is false, so the view keeps its local layout under the new
            // parent.
            transform.SetParent(_uiParent, false);

            m_chatUIList.Clear();
        }

        void ClearMessages()
        {
            foreach(ChatMessageUiView ui in m_chatUIList)
            {
                ui.gameObject.SetActive(false);
                if(ui.UserId == Services.Get<PlayerManager>().GetLocalPlayerUserID())
                {
                    m_poolPlayers.Enqueue(ui);
                }
                else
                {
                    m_poolOtherPlayers.Enqueue(ui);
                }
            }

            m_chatUIList.Clear();
            // Rows have been returned to the pools, so stacking restarts at the top and the
            // content size is reset.
            m_nextMessageY = 0f;

            if(null != m_messagesViewSizeHelper)
            {
                m_messagesViewSizeHelper.Reset();
            }
        }

        void ScrollToOldestUnreadMessage()
        {
            ChatManager.Channel channel = Services.Get<ChatManager>().GetChannel(m_curChannelId);
            if (null == channel)
            {
                return;
            }

            GameEventTypes.ChatMessage data = null;
            ChatManager chatSrv = Services.Get<ChatManager>();
            long oldestUnreadMessageId = 0;

            // Scans the channel in stored order and stops at the first reply message that has not
            // been read yet.
            for (int i = 0; i < channel.GetNumMessages(); i++)
            {
                data = channel.GetMessage(i);
                if (chatSrv.IsReplyMessage(data.message) && (!chatSrv.HaveReadAlready(data.messegeID)))
                {
                    oldestUnreadMessageId = data.messegeID;
                    break;
                }
            }

            if (oldestUnreadMessageId != 0)
            {
                ScrollToMessage(oldestUnreadMessageId);
            }
        }

        void ScrollToMessage(long messageId)
        {
            RectTransform msgRectTransform = m_messages.GetComponent<RectTransform>();
            // Starts at the content height and subtracts each earlier row's height plus the gap;
            // the result is then used, negated, as the content's Y position. For example, with
            // content height 500 and rows of 80 and 60 before the target, posY = 500-90-70 = 340,
            // so y becomes -340. If the id is not found, nothing moves.
            float posY = msgRectTransform.rect.height;

            foreach (ChatMessageUiView ui in m_chatUIList)
            {
                //Get posY
                if (ui.MessageId == messageId)
                {
                    Vector2 pos = msgRectTransform.anchoredPosition;
                    pos.y = -posY;
                    msgRectTransform.anchoredPosition = pos;
                    break;
                }

                posY -= (ui.GetComponent<RectTransform>().rect.height + ELEM_VER_GAP);
            }
        }

        void SetupMaskAnchor(string channelName)
        {
            //Reset view port.
            RectTransform scrollRect = m_scrollRect.GetComponent<RectTransform>();
            RectTransform maskAnchor = m_publicChannelMaskAnchor.GetComponent<RectTransform>();

            // Copies the public-channel anchor's layout onto the scroll view whatever channel is
            // passed in. Setting minHeight to that height keeps the content at least as tall as
            // the viewport.
            scrollRect.anchorMin        = maskAnchor.anchorMin;
            scrollRect.anchorMax        = maskAnchor.anchorMax;
            scrollRect.anchoredPosition = maskAnchor.anchoredPosition;
            scrollRect.sizeDelta        = maskAnchor.sizeDelta;
            m_messagesViewSizeHelper.minHeight = (int)maskAnchor.rect.height;

            ScrollToBottom();
        }

        public void OnDelaySetupMaskAnchor(Timer timer)
        {
            string channel = (string)timer.Data;
            SetupMaskAnchor(channel);            
        }

        public void SetParent(Transform parent)
        {
            _uiParent = parent;
        }

        public void SetChannel(string channelId)
        {
            m_emojiBox.Hide();
            m_inputField.text = string.Empty;

            // ChangeChannel runs right away. The viewport layout and the scroll to the bottom
            // follow 0.05 s later through the timer, which carries channelId as its Data.
            Services.Get<TimerManager>().Schedule(0.05f, OnDelaySetupMaskAnchor, channelId, false);
            ChangeChannel(channelId);
        }

        public void ChangeChannel(string channelId)
        {
            // Selecting the current channel again keeps the existing rows and does not rebuild
            // them.
            if (m_curChannelId.Equals(channelId))
            {
                return;
            }

            m_curChannelId = channelId;
            ClearMessages();
            // Live_Match reads Live_Public's stored messages. The loop below keeps only rich
            // messages for Live_Match and only plain messages for Live_Public.
            ChatManager.Channel channel = Services.Get<ChatManager>().GetChannel(channelId == "Live_Match" ? "Live_Public" : channelId);
            if (null != channel)
            {
                int numMessages = channel.GetNumMessages();

                PlayerManager playerMng = Services.Get<PlayerManager>();

                GameEventTypes.ChatMessage msgData = null;
                for (int i = 0; i < numMessages; i++)
                {
                    msgData = channel.GetMessage(i);

                    //取Username都是取顯示在聊天襄的使用者名稱，所以在append訊息之前要先保證該使用者存在
                    //假設使用者資訊沒取到就會顯示【Username yet to be set】
                    long userId = msgData.userId;
                    playerMng.GetOrUpdateProfile(userId);

                    bool isRichMsgFormat = ChatManager.IsRichMsgFormat(msgData.message);
                    if (channelId == "Live_Public" && isRichMsgFormat)
                    {
                        continue;
                    }

                    if (channelId == "Live_Match" && !isRichMsgFormat)
                    {
                        continue;
                    }

                    AddMessage(msgData);
                }

                // Scrolls to the bottom first, then moves to the first unread reply if there is
                // one.
                ScrollToBottom();
                ScrollToOldestUnreadMessage();
            }
            else
            {
                RiDebug.LogWarning("Chat channel not found! channelId=" + channelId);
            }
        }

        public void CreateMessagePool(Action<object, string> cb = null, object userData = null, string channelId = null)
        {
            GameObject cloneGameObject = null;
            GameObject newObj = null;
            ChatMessageUiView chatMessage = null;

            // Each pool under 10 rows loads its prefab and gets 10 hidden rows parented to
            // m_messagesRoot. cb is called after the load requests are made, not from inside the
            // load callbacks.
            if (m_poolOtherPlayers.Count < 10)
            {
                //other
                ResourceManager resMng = Services.Get<ResourceManager>();
                resMng.LoadFromUiBundle("Converted/ChatMessagePlayers.prefab", delegate (AssetbundleAssets res, string assetName, object data)
                {
                    cloneGameObject = (GameObject)res.asset;

                    for (int i = 0; i < 10; i++)
                    {
                        newObj = InstatiateGameObj(cloneGameObject, "ChatMessagePlayers", ref m_poolOtherPlayerCount);

                        newObj.transform.SetParent(m_messagesRoot.transform, false);
                        newObj.SetActive(false);

                        chatMessage = newObj.GetComponent<ChatMessageUiView>();
                        m_poolOtherPlayers.Enqueue(chatMessage);
                    }
                }, null, "ui_chatmessage");
            }

            //B.local player
            if (m_poolPlayers.Count < 10)
            {
                ResourceManager resMng = Services.Get<ResourceManager>();
                resMng.LoadFromUiBundle("Converted/ChatMessagePlayer.prefab", delegate (AssetbundleAssets res, string assetName, object data)
                {
                    cloneGameObject = (GameObject)res.asset;

                    for (int i = 0; i < 10; i++)
                    {
                        newObj = InstatiateGameObj(cloneGameObject,
                                                    "ChatMessagePlayer",
                                                    ref m_poolPlayerCount);

                        newObj.transform.SetParent(m_messagesRoot.transform, false);
                        newObj.SetActive(false);

                        chatMessage = newObj.GetComponent<ChatMessageUiView>();
                        m_poolPlayers.Enqueue(chatMessage);
                    }
                }, null, "ui_chatmessage");
            }

            if (cb != null)
            {
                cb(userData, channelId);
            }
        }

        public bool IsPoolReady()
        {
            // True once each prefab has produced at least 10 instances, counting rows created
            // later by pool growth.
            return (m_poolOtherPlayerCount >= 10) && (m_poolPlayerCount >= 10);
        }

        public bool IsScrollBarAtBottom()
        {
            // Values within 0.01 of zero, or above 1, count as being at the bottom.
            return (m_scrollbar.value <= 0.01f) || (m_scrollbar.value > 1f);
        }

        public void ScrollToBottom()
        {
            // For a ScrollRect, a normalized position of (0,0) is the bottom-left of the content.
            m_scrollRect.normalizedPosition = new Vector2(0, 0); ;
        }

        public Vector3 GetMessageRootPos()
        {
            if (null == m_messages)
            {
                return Vector3.zero;
            }

            return m_messages.transform.localPosition;
        }

        GameObject InstatiateGameObj(GameObject cloneObj, string objName, ref int objIndex)
        {
            if (null == cloneObj)
            {
                RiDebug.LogErrorFormat(string.Format("clone Obj is null"));
                return null;
            }

            // The counter is raised before naming, so the first row is "ChatMessagePlayers-1".
            // InstatiateGameObj(Queue) later splits names at this "-".
            objIndex++;
            GameObject newObj = GameObject.Instantiate(cloneObj) as GameObject;
            newObj.name = string.Format("{0}-{1}", objName, objIndex);

            return newObj;
        }

        void AddChatMessageUI(ChatMessageUiView chatMessageUI)
        {
            if (null == chatMessageUI
                || null == m_messagesRoot)
            {
                return;
            }

            //Correct background image size depend on text length.
            chatMessageUI.CalcAndSetBackgroundSize();

            //process UI.
            Vector2 pos = Vector2.zero;
            // Keeps the row's X from its prefab and sets only Y to the next stacking position.
            pos = chatMessageUI.gameObject.GetComponent<RectTransform>().anchoredPosition;
            pos.y = m_nextMessageY;
            chatMessageUI.gameObject.GetComponent<RectTransform>().anchoredPosition = pos;

            //Add to scroll view.
            m_chatUIList.Add(chatMessageUI);
            
            float viewHeight = 0;
            float chatMessageHeight = 0;

            chatMessageHeight = chatMessageUI.GetHeight();
            viewHeight += chatMessageHeight;
            viewHeight += ELEM_VER_GAP;
            // For example, with m_nextMessageY at 0 and a row 80 high, the row sits at y=0, the
            // next Y becomes -90, and the content grows by 90.
            m_nextMessageY -= viewHeight;

            AddViewHeight(viewHeight);
        }

        void AddViewHeight(float diffH)
        {
            if (null != m_messagesViewSizeHelper)
            {
                m_messagesViewSizeHelper.AddContentHeight(diffH);

                // Content is shifted by the added height only when the size helper says it is not
                // at its minimum height.
                if (!m_messagesViewSizeHelper.IsMinHeight())
                {
                    m_messagesViewSizeHelper.AddPosY(-(diffH));
                }
            }
        }

        void UpdateTimeAgo(bool force)
        {
            // Refreshes at most once a minute unless force is set.
            if (force || (Time.realtimeSinceStartup - m_lastTimeCalcTimeAgo) > 60f)
            {
                m_lastTimeCalcTimeAgo = Time.realtimeSinceStartup;

                for (int i = 0; i < m_chatUIList.Count; i++)
                {
                    m_chatUIList[i].UpdateTimeAgo();
                }
            }
        }

        long GetGroupMatchChallengeID(string text)
        {
            // Text must start with "[", end with "]" and be longer than 2 characters. "[42]" gives
            // 42, while "[]", "[abc]" and "[0]" all give 0, which means no challenge.
            if (0 != text.IndexOf("[") ||  text.LastIndexOf("]") != (text.Length - 1) || text.Length <= 2)
                return 0;

            string newText = text.Substring(1 , text.Length - 2);

            long ChallengeID = 0;
            if (!long.TryParse(newText, out ChallengeID))
                return 0;

            return ChallengeID;
        }

        GameObject GetPoolObject(Queue<ChatMessageUiView> pool)
        {
            GameObject newObj = null;
            // When 3 or fewer rows are left, the pool grows by 5. For example, 3 rows: one is
            // taken as the returned row and 5 clones are added, leaving 7.
            if (pool.Count <= 3)
            {
                newObj = InstatiateGameObj(pool);
            }
            else
            {
                newObj = pool.Dequeue().gameObject;
            }

            return newObj;
        }

        GameObject InstatiateGameObj(Queue<ChatMessageUiView> pool)
        {
            GameObject cloneObj = null;
            GameObject newObj = null;
            ChatMessageUiView chatMessage = null;

            cloneObj = pool.Dequeue().gameObject;
            // The part of the name before the first "-" chooses which counter to raise. New clones
            // are renamed from this base name, for example "ChatMessagePlayers-12".
            int lastIndex = cloneObj.name.IndexOf("-", System.StringComparison.Ordinal);
            string objName = cloneObj.name.Substring(0, lastIndex);

            for (int i = 0; i < 5; i++)
            {
                if (objName == "ChatMessagePlayers")
                {
                    newObj = InstatiateGameObj(cloneObj, objName, ref m_poolOtherPlayerCount);
                }
                else
                {
                    newObj = InstatiateGameObj(cloneObj, objName, ref m_poolPlayerCount);
                }

                newObj.transform.SetParent(m_messagesRoot.transform, false);
                newObj.SetActive(false);

                chatMessage = newObj.GetComponent<ChatMessageUiView>();
                pool.Enqueue(chatMessage);
            }

            // The template row itself is handed out for display, and only its 5 clones stay in the
            // pool.
            return cloneObj;            //沒有多佔東西所以可以直接return Clone obj
        }
        #endregion
    }
}
