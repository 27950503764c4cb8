/*
 * Runs the invite-code sharing screen. The constructor subscribes handlers to UI and network
 * events and fetches the view. Resume and Pause play the view's transitions in and out. The
 * transition-in callback fills the view with reward texts, the referral code and a generated QR
 * code, then shows a loading page and sends a reward-state request; the reply closes that page and
 * sets the daily invite progress. A QR scanner prefab is loaded asynchronously, and its instance
 * is kept in one field so that back clicks close it before the dialog itself.
 */
using UnityEngine;
using ELNONEX.StateManagement;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.UI.Views;

namespace ELNONEX.UI.Tasks
{
    /// <summary>
    /// Share your invite code with friend . QRCode 
    /// </summary>
    public class ShareCodeTask : Task
    {
        public const string UI_PREFAB_PATH = "converted/ShareCodeUI.prefab";

        private ShareCodeView m_view;               // task view
        private const string QRCODE_PREFAB_PATH = "Assets/Bundles/Prefabs/QRScanner.prefab";
        /// <summary>
        /// Holds the instantiated scanner; non-null means a scanner is open, and both back handlers
        /// destroy it and reset this to null.
        /// </summary>
        GameObject m_QRCodeScannerGameObject;
        /// <summary>
        /// Set when a bundle load starts and cleared at the start of the load callback, even when
        /// the loaded asset is not a GameObject, so a failed load can be retried.
        /// </summary>
        bool m_isLoadingQRScanner;

        /// <summary>
        /// Initialize the task. Load assets and guis and register events listeners here.
        /// </summary>
        public ShareCodeTask()
        {
            ListenForEvent(EGameEvents.UI_ShareCode_OnShareClicked, OnShareClicked);
            ListenForEvent(EGameEvents.UI_ShareCode_OnBackClicked, OnButtonBackClicked);
            ListenForEvent(EGameEvents.UI_ShareCode_OnQRCodeScanClicked, OnQRCodeScanClicked);
            ListenForEvent(EGameEvents.UI_Lobby_QRScannerBackClicked, OnQRCodeBackClicked);
            ListenForEvent(EGameEvents.Network_SendInviteCode, OnNetworkSendInviteCode);
            ListenForEvent(EGameEvents.Network_GotSharedFriendCodeReward, OnGotSharedFriendCodeReward);
            ListenForEvent(EGameEvents.Network_GotSharedFriendCodeRewardState, OnGotSharedFriendCodeRewardState);

            m_view = MainUiManager.Instance.GetView<ShareCodeView>(UI_PREFAB_PATH);
            // Starts loading the view early with an empty completion callback, so nothing here
            // waits for it.
            m_view.Preload(() => { });
        }

        public override void Destroy()
        {
            base.Destroy();

            // The view is destroyed after the base cleanup, and only if the lookup returned one.
            if (null != m_view) {
                m_view.Destroy();
            }
        }

        public override void Pause()
        {
            TransitionOut();
        }

        public override void Resume()
        {
            TransitionIn();
        }

        public override void Show(bool show)
        {
        }

        public override void Update(float deltaTime)
        {
        }

        private void TransitionIn()
        {
            if (null != m_view) {
                m_view.TransitionIn(() => {
                    UpdateAllValues();
                });
            }
        }

        private void TransitionOut()
        {
            if (null != m_view) {
                m_view.TransitionOut(null);
            }
        }

        private EventResult OnShareClicked(object evtData)
        {
            if (null == ServiceLocator<SDK.FaceBookManager>.Instance) {
                // if there's no facebook , do nothing
                return null;
            }
            AndroidPermissionManager.Instance.RequestFacebookPremission(() => {
                OnFacebookShare();
            });

            return null;
        }

        private void OnFacebookShare()
        {
            // When not logged in, only the login is started; this method does not copy the code or
            // show the popup afterwards, so the user must click share again.
            if (ServiceLocator<SDK.FaceBookManager>.Instance.IsLogInSuccess) {
                Common.LaunchUrl.CopyPlayerReferralCodeToClipboard();
                PopupManager.Instance.LoadDialoguePopup(
                    (DialoguePopup p_popup) => {
                        // Moving the popup to the last sibling makes Unity draw it above the other
                        // children of its parent.
                        p_popup.transform.SetAsLastSibling();

                        p_popup.SetTitleText(LocalizationManager.Localize("UI_POPUP_TITLE_SHARE_507"));
                        p_popup.SetBodyText(LocalizationManager.Localize("UI_POPUP_DESCRIPTION_SHARE_507"));
                        // Only the right button opens the friend invite window; no left-button
                        // callback is set here.
                        p_popup.SetRightButtonCallback(() => {
                            ServiceLocator<SDK.FaceBookManager>.Instance.ShowInviteFbFriendsWin();
                        });
					}
                );
            }
            else {
                ServiceLocator<SDK.FaceBookManager>.Instance.LoginFb();
            }
        }

        private EventResult OnButtonBackClicked(object evtData)
        {
            // Back first closes an open scanner and leaves the share dialog up; only a back press
            // with no scanner sends the close-dialog event.
            if (m_QRCodeScannerGameObject != null){
                GameObject.Destroy(m_QRCodeScannerGameObject);
                m_QRCodeScannerGameObject = null;
            }
            else{
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_Lobby_Close_Share_Dialog);
            }
            return null;
        }

        private EventResult OnQRCodeScanClicked(object evtData)
        {
            // A scanner that is already open makes the click a no-op, with no permission request
            // and no analytics event.
            if(null != m_QRCodeScannerGameObject)
            {
                return null;
            }
            AndroidPermissionManager.Instance.RequestQRCodePremission(() => {
                ShowQRScanner();
            });
            // Sent right after the permission request is issued, whatever the permission result
            // turns out to be.
            Services.Get<Service.CountlyService>().SendStoreSelectGoldScan();
            return null;
        }
        private void ShowQRScanner()
        {
            // Checked again because the permission callback can arrive while an earlier load is
            // still pending or after a scanner was created.
            if (m_isLoadingQRScanner || null != m_QRCodeScannerGameObject) {
                return;
            }
            m_isLoadingQRScanner = true;
            Services.Get<ResourceManager>().LoadBundleAssetAsync(QRCODE_PREFAB_PATH, "ui_sharecode", OnLoadQRScanner);
        }
        void OnLoadQRScanner(ELNONEX.Res.AssetbundleAssets res, string assetName, object userData)
        {
            m_isLoadingQRScanner = false;
            // The "as" cast yields null for an asset that is not a GameObject, and the method then
            // returns without creating anything.
            var prefab = res.asset as GameObject;
            if(prefab == null)
            {
                return;
            }
            // The reference is stored only once the asynchronous load succeeds; clicks during
            // loading are ignored while the load is pending.
            GameObject obj = GameObject.Instantiate<GameObject>(prefab);
            m_QRCodeScannerGameObject = obj;
        }

        private EventResult OnQRCodeBackClicked(object evtData)
        {
            if(null != m_QRCodeScannerGameObject)
            {
                GameObject.Destroy(m_QRCodeScannerGameObject);
                m_QRCodeScannerGameObject = null;
            }
            return null;
        }

        private EventResult OnNetworkSendInviteCode(object evtData)
        {
            // Only an InviteCodeRoot payload hides the scan button; other payload types are
            // ignored.
            if (evtData is HTTPRequests.SendInviteCode.InviteCodeRoot){
                m_view.ShowButtonScan(false);
            }

            return null;
        }

        private EventResult OnGotSharedFriendCodeReward(object evtData)
        {
            if (null != evtData) {
                // A direct cast, so a non-null payload of another type throws
                // InvalidCastException.
                HTTPRequests.SharedFriendCodeReward.SharedData sharedData = (HTTPRequests.SharedFriendCodeReward.SharedData)evtData;
				
                // Progress is total divided by limit and capped at 1; for example, 3 of 5 gives
                // 0.6 and 7 of 5 gives 1, while 5 of 5 also reaches 1 through the division.
                if (sharedData.total_invites > sharedData.daily_limit) {
                    m_view.SetDailyInviteProcess(1);
                }else{
                    m_view.SetDailyInviteProcess((float)sharedData.total_invites / (float)sharedData.daily_limit);
                }
            }
            return null;
        }

        private EventResult OnGotSharedFriendCodeRewardState(object evtData)
        {
            // Closes the loading page opened in UpdateAllValues before the null check, so the page
            // also closes when the reply carries no data.
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_AddLoadingPage, false);      // close loadiong page
            if (null != evtData) {
                HTTPRequests.SharedFriendCodeRewardState.SharedStateData sharedData = (HTTPRequests.SharedFriendCodeRewardState.SharedStateData)evtData;

                if (sharedData.total_invites > sharedData.daily_limit) {
                    m_view.SetDailyInviteProcess(1);
                } else {
                    m_view.SetDailyInviteProcess((float)sharedData.total_invites / (float)sharedData.daily_limit);
                }
            }
            return null;
        }

        private void UpdateAllValues()
        {
			// Three UI events are sent before the view is filled, in this order: lock, open the
			// ShareCode entry, then hide.
			ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.UI_SMD_LOCK_LIVE_CONTROLLER, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_OpenMD, EMDName.ShareCode);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_SMD_SHOW_LIVE_CONTROLLER, false);

            m_view.SetTextTotalReward();        // get - Total Share-ProgressBar
            m_view.SetTextReceiveReward();     // get-Receive X invite-MdMessage1             
            m_view.SetTextDailyInviteReward();  // get -Today X Out of X invite-MdMessage2 

            m_view.SetTextInviteCode(Services.Get<PlayerManager>().GetLocalPlayer().ReferralCode);
            // The QR payload is built for "INVITE_CODE" and rendered at the raw image's size
            // truncated to ints; for example, 256.7 by 256.7 becomes a 256 by 256 texture.
            string qrCodeData = Services.Get<ELNONEX.Service.QRCodeService>().GetQRcodeData("INVITE_CODE");
            Vector2 qrcodeSize = m_view.GetRawImageQRCodeSize();
            Texture2D qrCode = Services.Get<ELNONEX.Service.QRCodeService>().CreateQRCode(qrCodeData, (int)qrcodeSize.x, (int)qrcodeSize.y);
            // A null texture leaves whatever QR image the view already shows.
            if (null != qrCode) {
                m_view.SetRawImageQRCode(qrCode);
            }
            m_view.SetTextProcess(); // Set day process
            // The scan button is offered only to a local player whose ReferredBy is 0.
            m_view.ShowButtonScan(Services.Get<PlayerManager>().GetLocalPlayer().ReferredBy == 0);

			// The loading page stays up until the Network_GotSharedFriendCodeRewardState handler
			// closes it, so it is opened just before the request is sent.
			Services.Get<EventManager>().SendEvent(EGameEvents.UI_AddLoadingPage, true);

            ELNONEX.HTTPRequests.SharedFriendCodeRewardState.Send();
        }
    }
}
