/*
 * Presents a challenge invitation panel that slides in and out, fed by news-center requests. A
 * show request fills in the text and challenge id and slides the panel in. A hide request slides
 * it out only when the panel is visible and holds that same id. Go and Dismiss each send their
 * event with the stored id, then disable themselves and drop their click handler. The next
 * slide-in re-arms both.
 */
using ELNONEX.Event;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Utils;

namespace ELNONEX.UI
{
    public class ChallengeInvitationUI : NewsSlaveBase
    {
        [SerializeField]
        private Button m_buttonGo;

        [SerializeField]
        private Button m_buttonDismiss;

        [SerializeField]
        private Text m_text;

        [SerializeField]
        private TweenMoveLocalX m_tweenMoveLocalX;


        /// <summary>
        /// Challenge id of the shown invitation, sent with both button events and set to 0 when a
        /// matching hide request arrives.
        /// </summary>
        private long m_messageId;


        void Awake()
        {
            UIEventListener.Get(m_buttonGo.gameObject).onClick = OnGoClicked;
            UIEventListener.Get(m_buttonDismiss.gameObject).onClick = OnDismissClicked;

            // Starts hidden; the handlers attached just above are attached again on every later
            // show.
            SetVisible(false);
        }

        void Start()
        {
        }

        void OnDestroy()
        {

        }

        void OnGoClicked()
        {
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.ChallengeSetupInvitationUI_OnPlayNowClicked, m_messageId);
            m_buttonGo.interactable = false;
            // Removing the handler as well as disabling the button means Go sends one event per
            // showing.
            UIEventListener.Get(m_buttonGo.gameObject).onClick = null;
        }

        void OnDismissClicked()
        {
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.ChallengeSetupInvitationUI_OnDismissClicked, m_messageId);
            m_buttonDismiss.interactable = false;
            UIEventListener.Get(m_buttonDismiss.gameObject).onClick = null;
        }

        public void Setup(GameEventTypes.ChallengeSetupInvitationUI data)
        {
            if (data.show)
            {
                Setup(data.text, data.challengeId);
                SetVisible(true);
            }
            else
            {
                // A hide request for a different challenge id leaves the current invitation
                // showing.
                if (IsVisible() && GetMessageId() == data.challengeId)
                {
                    m_messageId = 0;
                    SetVisible(false);
                }
            }
        }

        public void Setup(string text, long id)
        {
            if (m_text != null)
            {
                m_text.text = text;
            }

            m_messageId = id;
        }

        public long GetMessageId()
        {
            return m_messageId;
        }

        /// <summary>
        /// Without a tween the panel does not move, but showing still re-arms both buttons.
        /// </summary>
        public void SetVisible(bool show)
        {
            if (m_tweenMoveLocalX != null)
            {
                m_tweenMoveLocalX.AnimSlide(show);
            }

            // init state when show
            if (show)
            {
                m_buttonGo.interactable = true;
                m_buttonDismiss.interactable = true;
                UIEventListener.Get(m_buttonGo.gameObject).onClick = OnGoClicked;
                UIEventListener.Get(m_buttonDismiss.gameObject).onClick = OnDismissClicked;
            }
        }
        
        public override void Show()
        {
            SetVisible(true);
        }

        public override void Hide()
        {
            SetVisible(false);
        }

        public bool IsVisible()
        {
            // Reads the object's own active flag, not the slide position.
            return gameObject.activeSelf;
        }

        /// <summary>
        /// Follows the same show and hide rules as Setup. Returns true only when the request is a
        /// challenge invitation; any other news type gets false and is left unhandled.
        /// </summary>
        public override bool HandleNewsData(GameEventTypes.NewsCenterRequestBase p_data)
        {
            GameEventTypes.ChallengeSetupInvitationUI data = p_data as GameEventTypes.ChallengeSetupInvitationUI;
            if (data != null)
            {
                if (data.show)
                {
                    Setup(data.text, data.challengeId);
                    SetVisible(true);
                }
                else
                {
                    if (IsVisible() && GetMessageId() == data.challengeId)
                    {
                        m_messageId = 0;
                        SetVisible(false);
                    }
                }
                return true;
            }
            return false;
        }
    }
}
