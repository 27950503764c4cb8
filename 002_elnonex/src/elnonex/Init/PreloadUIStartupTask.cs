/*
 * Startup task that loads nine UI prefabs from the ui_prefabs bundle asynchronously. It completes
 * once all of them have arrived. OnStart resets the counter and issues the loads, and each
 * successful OnAssetLoaded counts one down. At zero, the task sets Completed, which OnUpdate then
 * reports. A failed load does not count down, so the task does not complete. Instead it shows one
 * error dialog whose button raises the Restart event, and it clears the resource manager's pending
 * loading.
 */
using System;

namespace ELNONEX.Init
{
    public class PreloadUIStartupTask : StartupTask
    {
        #region variables
        /// <summary>
        /// Must equal the number of LoadBundleAssetAsync calls in OnStart. If it is lower, the task
        /// completes before all prefabs load. If it is higher, it never completes.
        /// </summary>
        public int m_preloadAssetLeft;
        /// <summary>
        /// Keeps a second failure from opening another dialog.
        /// </summary>
        public bool m_foundError;
        #endregion

        #region functions
        public PreloadUIStartupTask(StartupTask[] depends = null) : base(depends, LocalizationManager.Localize(330)) { }
        public PreloadUIStartupTask(StartupTask depend = null) : base(depend, LocalizationManager.Localize(330)) { }

        override protected void OnStart()
        {
            // Reset on every start so a restarted task counts from nine again.
            m_preloadAssetLeft = 9;
            m_foundError = false;

            ResourceManager rm = ELNONEX.Utils.Services.Get<ResourceManager>();
            rm.LoadBundleAssetAsync("Assets/Bundles/UIPrefabs/Popup/GarageUi.prefab", "ui_prefabs", OnAssetLoaded);
            rm.LoadBundleAssetAsync("Assets/Bundles/UIPrefabs/Popup/MatchSelectionUi.prefab", "ui_prefabs", OnAssetLoaded);
            rm.LoadBundleAssetAsync("Assets/Bundles/UIPrefabs/Popup/LeaderBoardUi.prefab", "ui_prefabs", OnAssetLoaded);
            rm.LoadBundleAssetAsync("Assets/Bundles/UIPrefabs/Popup/FriendsUi.prefab", "ui_prefabs", OnAssetLoaded);
            rm.LoadBundleAssetAsync("Assets/Bundles/UIPrefabs/Popup/Panel_UserProfile.prefab", "ui_prefabs", OnAssetLoaded);
            rm.LoadBundleAssetAsync("Assets/Bundles/UIPrefabs/Popup/ShoppingUi.prefab", "ui_prefabs", OnAssetLoaded);
            rm.LoadBundleAssetAsync("Assets/Bundles/UIPrefabs/ChatUI.prefab", "ui_prefabs", OnAssetLoaded);
            rm.LoadBundleAssetAsync("Assets/Bundles/UIPrefabs/Popup/SocialUI.prefab", "ui_prefabs", OnAssetLoaded);
            rm.LoadBundleAssetAsync("Assets/Bundles/UIPrefabs/Popup/GroupMatchUi.prefab", "ui_prefabs", OnAssetLoaded);
        }

        override protected void OnReset()
        {
        }

        override protected bool OnUpdate()
        {
            // Only reports the state that OnAssetLoaded sets. It does no checking of its own.
            return state == TaskState.Completed;
        }

        override protected void OnDestroy()
        {
        }

        void OnAssetLoaded(ELNONEX.Res.AssetbundleAssets obj, string assetName, object userData)
        {
            if (obj == null)
            {
                if (!m_foundError)
                {
                    ManagerComponent<PopupManager>.Instance.LoadDialogBox((DialogueBoxUI p_popup) =>
                    {
                        p_popup.SetTitle(LocalizationManager.Localize(52));
                        p_popup.SetBodyText(LocalizationManager.Localize(84));
                        p_popup.SetBtnText(LocalizationManager.Localize(16));
                        p_popup.SetBtnCb(RestartInit);
                    }, true);
                    m_foundError = true;
                }

                // Runs for every failed asset, including ones after the dialog is already up.
                ELNONEX.Utils.Services.Get<ResourceManager>().ClearLoading();
                RiDebug.LogErrorFormat("Failed to load ui asset '{0}'!", assetName);
            }
            else
            {
                m_preloadAssetLeft--;
                // <= 0 makes sure the task still completes if more successes than expected arrive.
                if (m_preloadAssetLeft <= 0)
                {
                    ChangeState(TaskState.Completed);
                }
            }
        }

        void RestartInit()
        {
            ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.Restart, null);
        }
        #endregion
    }
}
