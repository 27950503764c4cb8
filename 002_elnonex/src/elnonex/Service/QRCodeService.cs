/*
 * Builds, draws and reads the text carried by the lobby QR codes, and acts on a scanned one.
 * GetQRcodeData joins a source tag, the local player's user id and the referral code with '$', and
 * ParseQRcodeData splits such text back into QRcodeData. A Lobby_QRScanned event goes to
 * OnQRScanned, which, by source tag, sends a friend request, submits the invite code or shows an
 * error popup. CreateQRCode renders any text into a black and white texture using ZXing.
 */
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;
using System.Collections.Generic;
using UnityEngine;
using ZXing;
using ZXing.Common;
using ELNONEX.HTTPRequests;
namespace ELNONEX.Service
{
    public class QRCodeService
    {
        private const char DATA_SPLIT = '$';
        private GameEventListener m_eventListener;

        public class QRcodeData
        {
            public string source;
            public long userID;
            public string inviteCode;
        }

        public QRCodeService()
        {
            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.Lobby_QRScanned, OnQRScanned);
        }

        /// <summary>
        /// The finalizer releases the event listener subscription made in the constructor.
        /// </summary>
        ~QRCodeService()
        {
            if (m_eventListener != null)
            {
                m_eventListener.Destroy();
                m_eventListener = null;
            }
        }

        /// <summary>
        /// 取得QR code資料內容
        /// ex：INVITE_CODE$20000$REF710
        /// </summary>
        public string GetQRcodeData(string source)
        {
            // The local player is fetched once per field. The result splits back into exactly
            // three '$' parts only if neither the source nor the referral code holds a '$' itself.
            var json = source + DATA_SPLIT
                     + Services.Get<PlayerManager>().GetLocalPlayer(false).UserId.ToString() + DATA_SPLIT
                     + Services.Get<PlayerManager>().GetLocalPlayer(false).ReferralCode;
            return json;
        }

        /// <summary>
        /// 解析QRcode資訊
        /// </summary>
        public QRcodeData ParseQRcodeData(string json)
        {
            // Fewer than three parts, or a user id that is not a number, gives null. Parts after
            // the third are ignored, so "A$12$X$Y" yields source A, user 12, code X. json must not
            // be null.
            var dataList = json.Split(DATA_SPLIT);
            if (dataList.Length < 3)
            {
                return null;
            }

            long userID;
            if (!long.TryParse(dataList[1], out userID))
            {
                return null;
            }

            var data = new QRcodeData
            {
                source = dataList[0],
                userID = userID,
                inviteCode = dataList[2],
            };

            return data;
        }

        /// <summary>
        /// Creates a QR code
        /// </summary>
        public Texture2D CreateQRCode(string text, int width, int height)
        {
            var writer = new ZXing.MultiFormatWriter();
            var hints = new Dictionary<EncodeHintType, object>();
            // UTF-8 lets any text be encoded, and error correction level H is the highest QR
            // level, so the code still reads when partly damaged.
            hints.Add(EncodeHintType.CHARACTER_SET, "UTF-8");
            hints.Add(EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.H);
            var bm = writer.encode(text, ZXing.BarcodeFormat.QR_CODE, width, height, hints);
            var tex = new Texture2D(bm.Width, bm.Height);
            for (int i = 0; i != tex.width; i++)
            {
                for (int j = 0; j != tex.height; j++)
                {
                    // Each set module becomes a black pixel and every other one white.
                    if (bm[i, j])
                    {
                        tex.SetPixel(i, j, Color.black);
                    }
                    else
                    {
                        tex.SetPixel(i, j, Color.white);
                    }
                }
            }
            Color32[] c = tex.GetPixels32();
            tex.SetPixels32(c);
            // Apply uploads the pixel changes to the GPU; without it the texture keeps showing its
            // old contents.
            tex.Apply();
            return tex;
        }

        /// <summary>
        /// 當掃描到QR code的時候
        /// </summary>
        private EventResult OnQRScanned(object evtData)
        {
            var obj = (string)evtData;
            var QRcodeData = ParseQRcodeData(obj);
            if (QRcodeData == null)
            {
                return null;
            }

            // INVITE_CODE falls back to a friend request for the code's owner when the code is
            // empty or the local player was already referred. Unknown tags show an error popup,
            // and text that fails to parse is dropped without any popup.
            switch (QRcodeData.source)
            {
                case "INVITE_FRIEND":
                    ProcessInviteFriend(QRcodeData.userID);
                    break;
                case "INVITE_CODE":
                    if (!ProcessInviteCode(QRcodeData.inviteCode))
                    {
                        ProcessInviteFriend(QRcodeData.userID);
                    }
                    break;
                default:
                    ProcessError();
                    break;
            }

            return null;
        }

        /// <summary>
        /// 處理掃描加朋友
        /// </summary>
        private void ProcessInviteFriend(long userID)
        {
            // If the user is already a friend, only an info popup appears. Otherwise the request
            // is sent before the confirmation popup, without waiting for a reply.
            if (Services.Get<FriendsService>().IsFriend(userID))
            {
                PopupManager.Instance.LoadDialoguePopup(delegate (DialoguePopup p_popup)
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize("Popup.QRCode.Title"));
                    p_popup.SetBodyText(LocalizationManager.Localize("Popup.QRCode.IsMyFriend"));
                    p_popup.SetRightButtonText(LocalizationManager.Localize("Button.OK"));
                });
            }
            else
            {
                SendFriendRequest.Send(userID);
                PopupManager.Instance.LoadDialoguePopup(delegate (DialoguePopup p_popup)
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize("Popup.QRCode.Title"));
                    p_popup.SetBodyText(LocalizationManager.Localize("Popup.QRCode.ScanMessageRequest"));
                    p_popup.SetRightButtonText(LocalizationManager.Localize("Button.OK"));
                });
            }
        }

        /// <summary>
        /// 處理掃描輸入邀請碼
        /// </summary>
        private bool ProcessInviteCode(string inviteCode)
        {
            if (string.IsNullOrEmpty(inviteCode))
            {
                return false;
            }
            // A nonzero ReferredBy means the player has already used an invite code, so this
            // returns false and the caller treats the code as not handled.
            if (Services.Get<PlayerManager>().GetLocalPlayer(false).ReferredBy != 0)
            {
                return false;
            }
            // The log event goes out before the code is sent. A true result only means the request
            // was sent, not that the server accepted it.
            Services.Get<EventManager>().SendEvent(EGameEvents.Log_ProcessScaneOfInviteCode, true);
            SendInviteCode.Send(inviteCode);

            return true;
        }

        /// <summary>
        /// 處理掃描錯誤
        /// </summary>
        private void ProcessError()
        {
            PopupManager.Instance.LoadDialoguePopup(delegate (DialoguePopup p_popup)
            {
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize("Popup.Connection.Error.Title"));
                p_popup.SetBodyText(LocalizationManager.Localize("Popup.Connection.Error.Code.WrongVersion"));
                p_popup.SetRightButtonText(LocalizationManager.Localize("Button.Cancel"));
            });
        }
    }
}
