/*
 * Builds share links and a referral code, and copies them to the clipboard through a static
 * saveToClipboard call on an Android Java class. Each Copy method opens that class in a using
 * block, builds its string with the matching Make method, then passes it across. The challenge
 * link and the referral code read the local player from the PlayerManager service. The room link
 * inserts the given code unescaped: code "AB12" gives .../launch?room=AB12.
 */
using UnityEngine;
namespace ELNONEX
{
namespace Common
{
    public class LaunchUrl
    {
        public static void CopyChallengeUrlToClipboard ()
        {
            using (var Opener = new AndroidJavaClass("supercharged.urlopener.Opener"))
            {
                string url = MakeChallengeUrl();
                Opener.CallStatic("saveToClipboard",url);
            }
        }

        public static void CopyRoomUrlToClipboard (string id)
        {
            using (var Opener = new AndroidJavaClass("supercharged.urlopener.Opener"))
            {
                string url = MakeRoomUrl(id);
                Opener.CallStatic("saveToClipboard",url);
            }
        }

        public static void CopyPlayerReferralCodeToClipboard ()
        {
            using (var Opener = new AndroidJavaClass("supercharged.urlopener.Opener"))
            {
                string url = MakeReferralCode();
                Opener.CallStatic("saveToClipboard",url);
            }
        }

        public static string MakeChallengeUrl ()
        {
            return string.Format("https://{0}/launch?challenge={1}", RB.Consts.AppUrl.DEEPLINK_DOMAIN, ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer(false).UserId);
        }

        public static string MakeRoomUrl (string roomCode)
        {
            return string.Format("https://{0}/launch?room={1}", RB.Consts.AppUrl.DEEPLINK_DOMAIN, roomCode);
        }

        public static string MakeReferralCode ()
        {
            return ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer(false).ReferralCode;
        }
    }
}
}
