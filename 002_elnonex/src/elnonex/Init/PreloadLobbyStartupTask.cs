/*
 * Preloads lobby UI prefabs and one 3D podium asset as a startup task, and reports start and
 * finish to Countly. OnStart clears the resource manager and the preloaded UI. It picks the short
 * list while FtueStatus progress is at S0, or the full list otherwise, and starts every load at
 * once. Two counters track the pending UI and 3D loads; each load callback decrements its own
 * counter and tests both, so whichever load finishes last completes the task. A failed UI load
 * shows a restart popup instead and leaves the task running.
 */
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Res;
using System.Collections.Generic;
using UnityEngine;

namespace ELNONEX.Init
{
    public class PreloadLobbyStartupTask : StartupTask
    {
        private const string PATH_UI_PREFABS = "Assets/Bundles/UIPrefabs/";
        private bool m_foundError;
        private int m_preloadUIAssetsLeft;
        private int m_preload3DObjectsLeft;
        private GameEventListener m_eventListener;

        /// <summary>
        /// Each key is passed to PreloadUi as its first argument and each value as its second.
        /// Values may repeat across entries, but keys must be unique, because the collection
        /// initializer throws on a duplicate key.
        /// </summary>
        private Dictionary<string, string> m_FTUE_preloadUIAssets = new Dictionary<string, string>
        {
            {"MainUi/NewsCenterUIRoot.prefab", "ui_newscenterui"},
            {"MainUi/MatchSearchUI.prefab", "ui_matchsearch"},
        };

        /// <summary>
        /// Used whenever FtueStatus progress is past S0; the same key and value rules apply as for
        /// the short list.
        /// </summary>
        private Dictionary<string, string> m_preloadUIAssets = new Dictionary<string, string>
        {
            {"converted/MainRankBar.prefab", "ui_mainhud"},
            {"converted/LobbyUI.prefab", "ui_lobby"},
            {"converted/MainHud.prefab", "ui_mainhud"},
            {"MainUi/NewsCenterUIRoot.prefab", "ui_newscenterui"},
            {"converted/RankingsUi.prefab", "ui_rankings"},
            {"converted/SettingScreen.prefab", "ui_settingui"},
            {"converted/TrainingSelectionUi.prefab", "ui_trainingui"},
            {"converted/GarageLeftSideBar.prefab", "ui_garage"},
            {"converted/VehicleShowPlatform.prefab", "ui_garage"},
            {"Popup/SocialUI.prefab", "ui_social"},
            {"ChatUI.prefab", "ui_chatui"},
            {"MatchStatsUI.prefab", "ui_social"},
            {"SystemUI.prefab", "ui_social"},
            {"Popup/FriendsUi.prefab", "ui_friendsui"},
            {"converted/CreateMatchUI.prefab", "ui_creatematch"},
            {"converted/ChatMessageAreaUI.prefab", "ui_creatematch"},
            {"converted/TournamentUi.prefab", "ui_tournament"},
            {"converted/ShoppingUi.prefab", "ui_shopping"},
            {"converted/AchievementsUi.prefab", "ui_achievementsui"},
            {"converted/ShareCodeUI.prefab", "ui_sharecode"},
            {"converted/JoinMatchUI.prefab", "ui_joinmatchui"},
            {"converted/GarageBottomBar.prefab", "ui_garage"},
            {"converted/ControllerSettingUI.prefab", "ui_settingui"},
            {"converted/MusicWaveUI.prefab", "ui_musicwave"},
            {"converted/PlayGameUI.prefab", "ui_playgame"},
            {"converted/MiniGameSelectUI.prefab", "ui_minigameselect"},
            {"MainUi/MatchSearchUI.prefab", "ui_matchsearch"},
            {"converted/CarUpgradeUI.prefab", "ui_carupgrade"},
            {"converted/LobbyChestUI.prefab", "ui_lobby"},
            {"Popup/InviteRoomPopup.prefab", "ui_joinmatchui"},
            {"converted/WagerMatchSelectUI.prefab", "ui_wagermatchselect"},
            {"converted/Calendar.prefab", "ui_calendar"},
        };

        public PreloadLobbyStartupTask(StartupTask[] depends = null) : base(depends)
        {

        }
        public PreloadLobbyStartupTask(StartupTask depend = null) : base(depend)
        {

        }

        protected override void OnStart()
        {
            Service.CountlyService countlyService = ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>();
            countlyService.SendResourcesPreparingStart("UI");

            m_foundError = false;
            ResourceManager resourceManager = ELNONEX.Utils.Services.Get<ResourceManager>();
            // The resource manager is cleared before any load is issued, so a restarted run begins
            // from the same state as the first one.
            resourceManager.ClearLoading();
            resourceManager.Clear();

            MainUiManager.Instance.Init();

            MainUiManager.Instance.ClearPreloadUI();
            if (FtueStatus.GetProgress() == FtueStatus.Step.S0)
            {
                // The counter is set to the list size before the loads start; with the two
                // short-list entries it counts down from 2 to 0 as callbacks arrive.
                m_preloadUIAssetsLeft = m_FTUE_preloadUIAssets.Count;
                foreach (KeyValuePair<string, string> keyValue in m_FTUE_preloadUIAssets)
                {
                    MainUiManager.Instance.PreloadUi(keyValue.Key, keyValue.Value, OnUIAssetsLoaded);
                }
            }
            else {

                m_preloadUIAssetsLeft = m_preloadUIAssets.Count;
                foreach (KeyValuePair<string, string> keyValue in m_preloadUIAssets)
                {
                    MainUiManager.Instance.PreloadUi(keyValue.Key, keyValue.Value, OnUIAssetsLoaded);
                }
            }

            // Exactly one 3D asset is loaded, so this counter only ever goes from 1 to 0.
            m_preload3DObjectsLeft = 1;
            ELNONEX.Utils.Services.Get<ResourceManager>().LoadBundleAssetAsync("Assets/Bundles/Arena/LobbyPodium.prefab", "lobbypodium", delegate (ELNONEX.Res.AssetbundleAssets res, string assetName, object userData)
            {
                m_preload3DObjectsLeft--;
                // Same completion test as in OnUIAssetsLoaded: if every UI load finished first,
                // this callback is the one that completes the task.
                if(m_preloadUIAssetsLeft == 0 && m_preload3DObjectsLeft == 0)
                {
                    OnPreloadFinished();
                }
            }, null);
        }


        protected override void OnReset()
        {

        }

        /// <summary>
        /// Only reports the state already set by OnPreloadFinished; it does no loading work itself.
        /// </summary>
        protected override bool OnUpdate()
        {
            return state == TaskState.Completed;
        }

        protected override void OnDestroy()
        {
            if (m_eventListener != null)
                m_eventListener.Destroy();
        }

        private void OnUIAssetsLoaded(GameObject obj, string assetName)
        {
            // A null object means the load failed. The counter is not decremented, so the task
            // cannot reach completion, and only the popup's restart button moves things on.
            if (obj == null)
            {
                // m_foundError stops several failed loads from opening more than one error popup,
                // while every failure is still logged.
                if (m_foundError == false)
                {
                    PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) =>
                    {
                        p_popup.transform.SetAsLastSibling();
                        p_popup.SetTitleText(LocalizationManager.Localize(GameEnums.LanguageText.INIT_STARTUPERROR_TITLE));
                        p_popup.SetBodyText(LocalizationManager.Localize(GameEnums.LanguageText.INIT_STARTUPERROR_UIASSET));
                        p_popup.SetRightButtonCallback(OnPreloadRestarted);
                    }, false);
                    m_foundError = true;
                }
                RiDebug.LogErrorFormat("Failed to load ui asset '{0}'!", assetName);
                return;
            }

            --m_preloadUIAssetsLeft;
            if(m_preloadUIAssetsLeft == 0 && m_preload3DObjectsLeft == 0)
            {
                OnPreloadFinished();
            }
        }

        private void OnPreloadFinished()
        {
            Service.CountlyService countlyService = ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>();
            countlyService.SendResourcesPreparingFinish("UI");

            ChangeState(TaskState.Completed);
        }

        /// <summary>
        /// This task only raises the restart-preload event; the restart itself is left to whatever
        /// listens for that event.
        /// </summary>
        private void OnPreloadRestarted()
        {
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.EVENT_RESTART_PRELOAD, null);
        }
    }
}
