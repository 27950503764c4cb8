/*
 * Runs the invite-a-friend screen. The constructor subscribes handlers for button and network
 * events and preloads the view. Each time the task resumes, the view animates in, and when that
 * finishes UpdateAllValues fills in the texts and QR image, shows the loading popup and requests
 * the invite reward state. The reply hides the popup and sets the daily invite bar. The scan and
 * back handlers share one scanner object, so while a scanner is open, back closes it instead of
 * leaving the screen.
 */
using ELNONEX.Event;
using static ELNONEX.HTTPRequests.SendInviteCode;
using ELNONEX.SDK;
using ELNONEX.Service;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.UI.VisualEffects;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;
using InviteCodeRoot = ELNONEX.HTTPRequests.SendInviteCode.InviteCodeRoot;
using SharedData = ELNONEX.HTTPRequests.SharedFriendCodeReward.SharedData;
using SharedDataState = ELNONEX.HTTPRequests.SharedFriendCodeRewardState.SharedStateData;

namespace ELNONEX.Tasks
{
    /// <summary>
    /// Invite friend's task
    /// </summary>
    public class ShareCodeUITask : Task
    {
        /// <summary>
        /// Created and preloaded in the constructor, so the network and progress handlers use it
        /// without a null check.
        /// </summary>
        private ShareCodeUIView m_view;

        private const string QRCODE_PREFAB_PATH = "Prefabs/QRScanner";
        /// <summary>
        /// The single open scanner instance, or null when no scanner is shown; scan clicks are
        /// ignored while it is set, and both back handlers destroy and clear it.
        /// </summary>
        private GameObject m_QRCodeScannerGameObject;

        private InviteCodeData m_tempInviteCodeData;

        public ShareCodeUITask()
        {
            ListenForEvent(EGameEvents.UI_ShareCode_OnShareClicked, OnShareClicked);
            ListenForEvent(EGameEvents.UI_ShareCode_OnBackClicked, OnButtonBackClicked);
            ListenForEvent(EGameEvents.UI_ShareCode_OnQRCodeScanClicked, OnQRCodeScanClicked);
            ListenForEvent(EGameEvents.UI_Lobby_QRScannerBackClicked, OnQRCodeBackClicked);
            ListenForEvent(EGameEvents.Network_SendInviteCode, OnNetworkSendInviteCode);
            ListenForEvent(EGameEvents.Network_GotSharedFriendCodeReward, OnGotSharedFriendCodeReward);
            ListenForEvent(EGameEvents.Network_GotSharedFriendCodeRewardState, OnGotSharedFriendCodeRewardState);

            m_view = new ShareCodeUIView();
            // The empty callback only starts loading the view; its contents are filled in later,
            // after TransitionIn completes.
            m_view.Preload(delegate { });
        }

        public override void Destroy()
        {
            base.Destroy();
            if (m_view != null)
                m_view.Destroy();
        }

        public override void Pause()
        {
            // Pause only animates the view out and keeps it, so Resume can show it again.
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
            if (m_view != null)
                m_view.TransitionIn(() =>
                {
                    // Runs in the completion callback, so every return to this screen refreshes
                    // the texts and the server request once the view is in.
                    UpdateAllValues();
                });
        }

        private void TransitionOut()
        {
            if (m_view != null) m_view.TransitionOut();
        }

        #region UI Callbacks

        private EventResult OnShareClicked(object evtData)
        {
            // Without a registered Facebook manager the click does nothing; otherwise sharing goes
            // on only after the Android permission callback fires.
            if (ServiceLocator<FaceBookManager>.Instance == null)
                return null;
            AndroidPermissionManager.Instance.RequestFacebookPremission(() =>
            {
                OnFacebookShare();
            });

            return null;
        }

        private void OnFacebookShare()
        {
            // When logged in, the code is copied and a dialog offers the friend invite window;
            // otherwise only login starts, and the player must press share again.
            if (ServiceLocator<FaceBookManager>.Instance.IsLogInSuccess)
            {
                LaunchUrl.CopyPlayerReferralCodeToClipboard();
                PopupManager.Instance.LoadDialoguePopup((p_popup) =>
                {
                    // Moving the popup to the last sibling draws it above the other children of
                    // its parent.
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize(HORDE2_TEXTIDS.SHARE_REFERRAL_CODE_TO_FRIEND_TITLE));
                    p_popup.SetBodyText(LocalizationManager.Localize(HORDE2_TEXTIDS.SHARE_REFERRAL_CODE_TO_FRIEND_MESSAGE));
                    p_popup.SetRightButtonCallback(() =>
                    {
                        ServiceLocator<FaceBookManager>.Instance.ShowInviteFbFriendsWin();
                    });
                });
            }
            else
            {
                ServiceLocator<FaceBookManager>.Instance.LoginFb();
            }
        }

        private EventResult OnButtonBackClicked(object evtData)
        {
            // The first back press closes an open scanner; only a press with no scanner open
            // returns to the previous game state.
            if (m_QRCodeScannerGameObject != null)
            {
                Object.Destroy(m_QRCodeScannerGameObject);
                m_QRCodeScannerGameObject = null;
            }
            else
                Services.Get<EventManager>().SendEvent(EGameEvents.GAME_STATE_PREVIOUS);
            return null;
        }

        #endregion UI Callbacks

        #region QRCode

        private EventResult OnQRCodeScanClicked(object evtData)
        {
            // Stops a second scanner from being created while one is open.
            if (null != m_QRCodeScannerGameObject)
                return null;
            AndroidPermissionManager.Instance.RequestQRCodePremission(() =>
            {
                ShowQRScanner();
            });
            return null;
        }

        private void ShowQRScanner()
        {
            Object qrCodePrefab = Services.Get<ResourceManager>().Load(QRCODE_PREFAB_PATH);
            // If the prefab fails to load, or is not a GameObject, the field stays null and the
            // player can request the scanner again.
            if (null != qrCodePrefab)
            {
                m_QRCodeScannerGameObject = Object.Instantiate(qrCodePrefab) as GameObject;
            }
        }

        private EventResult OnQRCodeBackClicked(object evtData)
        {
            if (m_QRCodeScannerGameObject != null)
            {
                Object.Destroy(m_QRCodeScannerGameObject);
                m_QRCodeScannerGameObject = null;
            }
            return null;
        }

        #endregion QRCode

        #region celebrate send

        private EventResult OnNetworkSendInviteCode(object evtData)
        {
            // Only an InviteCodeRoot payload hides the scan button, so once an invite code is sent
            // the player cannot scan another.
            if (evtData is InviteCodeRoot)
            {
                m_view.ShowButtonScan(false);
            }
            return null;
        }

        #endregion celebrate send

        #region EventCallBack

        private EventResult OnGotSharedFriendCodeReward(object evtData)
        {
            if (evtData != null)
            {
                var eventData = (SharedData)evtData;
                // The bar gets total_invites over daily_limit, capped at 1: for example, 3 of 5
                // gives 0.6, and 7 of 5 gives 1.0.
                if (eventData.total_invites > eventData.daily_limit)
                {
                    m_view.SetDailyInviteProcess(1.0f);
                }
                else
                {
                    m_view.SetDailyInviteProcess((float)eventData.total_invites / eventData.daily_limit);
                }
            }
            return null;
        }

        private EventResult OnGotSharedFriendCodeRewardState(object evtData)
        {
            // Hides the loading popup opened by UpdateAllValues, even when the reply carries no
            // data.
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_GmLoadingPopup_Controlstate, false);
            if (evtData != null)
            {
                var eventData = (SharedDataState)evtData;
                // Same capped ratio as the reward handler: 2 invites with a limit of 4 gives 0.5.
                if (eventData.total_invites > eventData.daily_limit)
                {
                    m_view.SetDailyInviteProcess(1.0f);
                }
                else
                {
                    m_view.SetDailyInviteProcess((float)eventData.total_invites / eventData.daily_limit);
                }
            }
            return null;
        }

        #endregion EventCallBack

        #region Controller Ui views

        private void UpdateAllValues()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_UpdateCurrencyUIVisibility, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_UpdateHeaderText, HORDE2_TEXTIDS.SHARE_REFERRAL_CODE_TO_FRIEND_TITLE);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_SetAllOverHeadsVisibility, false);

            m_view.SetTextTotalReward();
            m_view.SetTextReceiveReward();
            m_view.SetTextDailyInviteReward();
            m_view.SetTextInviteCode(Services.Get<PlayerManager>().GetLocalPlayer().ReferralCode);
            // The QR code is rendered at the raw image's size, cut down to whole pixels; if no
            // texture is returned, the old image stays.
            string inviteCode = Services.Get<QRCodeService>().GetQRcodeData("INVITE_CODE");
            Vector2 rawImageSize = m_view.GetRawImageQRCodeSize();
            var texture2D = Services.Get<QRCodeService>().CreateQRCode(inviteCode, (int)rawImageSize.x, (int)rawImageSize.y);
            if (texture2D != null)
                m_view.SetRawImageQRCode(texture2D);
            m_view.SetTextProcess();

            // The scan button shows only while the local player's ReferredBy is 0.
            m_view.ShowButtonScan(Services.Get<PlayerManager>().GetLocalPlayer().ReferredBy == 0);

            // The popup stays up until OnGotSharedFriendCodeRewardState handles the reply to the
            // request sent next.
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_GmLoadingPopup_Controlstate, true);
            HTTPRequests.SharedFriendCodeRewardState.Send();
        }

        #endregion Controller Ui views
    }
}
