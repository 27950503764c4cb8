/*
 * Drives a wager-match selection screen: it loads a view, fills its three match slots once the
 * view has preloaded, and turns the slot button events into a challenge selection. The constructor
 * fetches the view, hands SetupUI to it as the preload callback and registers one handler per
 * button. SetupUI shows a slot only when stadium resource data exists for its id, then SetupGrid
 * chooses between a centred and a scrollable layout. Each click handler passes the id at its
 * button's position to StartWagerMatch, which either opens an error popup or sends the challenge
 * events.
 */
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.StateManagement;
using ELNONEX.UI;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using ri;
using UnityEngine;

namespace ELNONEX.UI.Tasks
{
    public class WagerMatchSelectUiTask : Task
    {
        public const string UI_PREFAB_PATH = "converted/WagerMatchSelectUI.prefab";
        
        /// <summary>
        /// Position i is slot i of the view and button T(i+1), and its value is used both as the
        /// stadium resource id and as the challenge id sent on selection.
        /// </summary>
        private readonly int[] WAGER_INDEX = new int[] { 29, 30, 31 };
        private WagerMatchSelectView m_view;
        
        public WagerMatchSelectUiTask()
        {
            m_view = MainUiManager.Instance.GetView<WagerMatchSelectView>(UI_PREFAB_PATH);
            // SetupUI runs as the preload callback, so the slots are filled only after the view
            // reports it has loaded.
            m_view.Preload(SetupUI);

            ListenForEvent(EGameEvents.UI_WAGER_OnMatchT1ButtonClick, OnMatchT1ButtonClick);
            ListenForEvent(EGameEvents.UI_WAGER_OnMatchT2ButtonClick, OnMatchT2ButtonClick);
            ListenForEvent(EGameEvents.UI_WAGER_OnMatchT3ButtonClick, OnMatchT3ButtonClick);
        }

        public override void Pause()
        {
            Visible = false;
        }
        public override void Resume()
        {
            Visible = true;
        }
        public override void Show(bool show)
        {
            if (show)
            {
                m_view.TransitionIn();
         
                // Opening the screen also sends events for the bottom bar, the mid top bar and the
                // leagues return screen, which is set to WAGERSELECT.
                Services.Get<EventManager>().SendEvent(EGameEvents.BOTTOM_HIDE, true);
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_MAIN_HideMidTopBar, false);
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_SetLeaguesReturnScreenEvent, EScreenState.WAGERSELECT);
            }
            else
            {
                m_view.TransitionOut();
            }
        }
        public override void Update(float deltaTime)
        {
        }
        public override void Destroy()
        {
            base.Destroy();

            // The view is destroyed after the base task teardown, and only if one was obtained.
            if (null != m_view)
            {
                m_view.Destroy();
            }
        }

        private EventResult OnMatchT1ButtonClick(object data)
        {
            StartWagerMatch(WAGER_INDEX[0]);
            return null;
        }
        private EventResult OnMatchT2ButtonClick(object data)
        {
            StartWagerMatch(WAGER_INDEX[1]);
            return null;
        }
        private EventResult OnMatchT3ButtonClick(object data)
        {
            StartWagerMatch(WAGER_INDEX[2]);
            return null;
        }

        private void StartWagerMatch(int wagerId)
        {
            // With no network reachability, a default error popup is moved to the front of its
            // siblings and the method returns before sending any event.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                PopupManager.Instance.LoadDialoguePopup(delegate (DialoguePopup p_popup) {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize(LocalizationConstants.DEFAULTERROR_TITLE));
                    p_popup.SetBodyText(LocalizationManager.Localize(LocalizationConstants.DEFAULTERROR_BODY));
                    p_popup.SetRightButtonText(LocalizationManager.Localize(LocalizationConstants.DEFAULTERROR_OKBUTTON));
                }, false);
                return;
            }

            Challenge.ChallengeManager challengeManager = Services.Get<Challenge.ChallengeManager>();
            Challenge.Data currentChallenge = challengeManager.GetCurrentChallenge();
            // The current challenge id is sent only when one exists, and always before the wager
            // id is sent as the selected challenge.
            if (currentChallenge != null)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_SetCurrentChallenge, currentChallenge.id);
            }

            Services.Get<EventManager>().SendEvent(EGameEvents.CAREER_SelectChallenge, wagerId);
        }

        private void SetupUI()
        {
            bool hasResData = false;
            WagerMatchInfo[] wagerMatchInfoArr = m_view.GetWagerItem();
            // If the view returns no items, no slot visibility is set and the grid is not laid
            // out.
            if (wagerMatchInfoArr != null)
            {
                for (int i = 0; i < WAGER_INDEX.Length; i++)
                {
                    hasResData = Services.Get<StadiumDataService>().HasStadiumResData(WAGER_INDEX[i]);
                    // A slot without stadium data is hidden and its item is not set up.
                    if (hasResData)
                    {
                        wagerMatchInfoArr[i].Setup(WAGER_INDEX[i]);

                        m_view.ShowWagerMatch(i, true);
                    }
                    else
                    {
                        m_view.ShowWagerMatch(i, false);
                    }
                }

                SetupGrid();
            }
        }

        private void SetupGrid()
        {
            // For example, content 1000 wide minus 50 padding gives 950; on a canvas 900 wide that
            // is wider, so the content is left-anchored and dragging is on.
            float mainScreenWidth = MainUiManager.Instance.UiCanvas.sizeDelta.x;

            //check if the content is wider than the screen.
            //50.0f is the padding outside of the cell.
            if (m_view.GetScrollRectContentContentSize() - 50.0f > mainScreenWidth)
            {
                //set anchor and make it dragable.
                m_view.SetScrollRectContentAnchor(new UnityEngine.Vector2(0.0f, 0.5f), new UnityEngine.Vector2(0.0f, 0.5f));
                m_view.SetScrollRect(true);
            }
            else
            {
                //set not dragable.
                m_view.SetScrollRect(false);

                //set anchor to center.
                m_view.SetScrollRectContentAnchor(new UnityEngine.Vector2(0.5f, 0.5f), new UnityEngine.Vector2(0.5f, 0.5f));

                m_view.SetScrollRectContentTransform();
            }

            // The grid is refreshed in both cases, after the anchor and scroll settings have been
            // applied.
            m_view.UpdateGrid();
        }
    }
}
