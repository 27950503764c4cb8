/*
 * Sets up the tutorial step that teaches steering toward a boost node. SetupStep asks the UI for
 * the control-style choice and registers twelve boost nodes. It then activates one node,
 * highlights it and opens an introduction popup that tracks it. Finally it shows the step message,
 * allows skipping and reports the step to analytics. The step completes when the message button is
 * clicked: the popup is destroyed, the joysticks and skipping are disabled, the next count is
 * started, and then the base completion runs.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.Service;
using ri.MainGame;

namespace ELNONEX.FTUE
{
    public class SteerStepSetup: BaseFtueStep 
    {
        /// <summary>
        /// Assigned only once the async popup load finishes; until then it stays null.
        /// </summary>
        private GameObject m_highlight = null;
        
        public SteerStepSetup ()
        { 
        }
        
        public override void SetupStep()
        {
            InitController();
            InitBoostNode();
            InitMessage();
            SendAnalytics();

        }
        
        private void InitController()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_SHOW_DIREICTION_STYLE_SELECTION);
        }

        private void InitBoostNode()
        {
            for (int i = 0; i < 12; i++)
            {
                // Registers node indices 0 to 11, one event per index, before any node is
                // activated.
                Services.Get<EventManager>().SendEvent(EGameEvents.ADD_BOOST_NODE_TO_BOOST_NODE_LIST, i);
            }

            Services.Get<EventManager>().SendEvent(EGameEvents.ACTIVE_BOOST_NODE_BY_INDEX, 3);

            // Returns null when the arena has no such child; the highlight and the popup are then
            // both skipped.
            GameObject boostNode = Services.Get<MainGameDataManager>().Arena.FindChildByPath("BoostNodes/Node4");

            if (null != boostNode)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.HIGHLIGHT_OBJECT, boostNode.transform);
                PopupManager.Instance.LoadFromResThenShowWindowAsync<DynamicIntroductionUI>("Assets/Bundles/UIPrefabs/Popup/DynamicIntroductionUI.prefab", p_popup =>
                    {
                        m_highlight = p_popup.gameObject;
                        p_popup.SetTarget(boostNode.transform);
                        // Passing an empty oncomplete means the popup's reveal does not continue
                        // into the line and description stages.
                        p_popup.PlayAnimation(false, string.Empty);
                    }, "ui_ftue", true, true);
            }
        }

        private void InitMessage()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_MESSAGE_SETUP_TEXT, LocalizationManager.Localize(LocalizationKey.teaching_ui_complete_control));
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_SET_ENABLE_SKIP_FTUE, true);
        }

        private void SendAnalytics()
        {
            Services.Get<CountlyService>().SendFtue(CountlyService.FTUEType.GET_BOOST);
        }
        
        public override void RegisterCompleteTrigger()
        {
            base.RegisterCompleteTrigger();
            
            // The base registration runs first; this adds the message-button click as the event
            // that finishes the step.
            m_eventListener.ListenForEvent (EGameEvents.UI_FTUE_MESSAGE_BUTTON_CLICK, OnStepComplete);
        }

        public override EventResult OnStepComplete(object eventData)
        {
            // Removes the popup created in InitBoostNode through the reference saved in the load
            // callback.
            Object.Destroy(m_highlight);
            Services.Get<EventManager>().SendEvent (EGameEvents.UI_SET_ENABLE_JOYSTICKS, false);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_SET_ENABLE_SKIP_FTUE, false);
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_START_COUNT_2);
            
            // The step's own cleanup runs before the base completion.
            return base.OnStepComplete (eventData);
        }
    }
}
