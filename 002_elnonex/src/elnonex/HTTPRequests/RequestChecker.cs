/*
 * Detects a reply that calls for a new version and shows a popup that opens the Android app URL
 * taken from the reply. NeedUpdating parses the raw reply. When the code is 4009, it parses the
 * details, stores app_url_android in a static field and opens a popup. The popup's button
 * callback, OnOpenURL, reads that field.
 */
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
    /// <summary>
    /// Check if we have a new version of the game and show a dialog for update.
    /// </summary>
    public class RequestChecker
    {
        /// <summary>
        /// Shared between NeedUpdating and the popup button. The most recently detected reply sets
        /// it.
        /// </summary>
        private static string m_appUrl;

        public static bool NeedUpdating(string result)
        {
            // A code of 4009 returns true even if the second parse fails and no popup appears. Any
            // other code, or a reply that cannot be parsed, returns false.
            CodeData codeData = Tools.Json.FromJson<CodeData>(result);
            if (codeData != null && codeData.code == 4009)
            {
                NewVersionAvailableDataRoot jsonData = Tools.Json.FromJson<NewVersionAvailableDataRoot>(result);

                if (jsonData != null)
                {
                    // Assumes that data and details are present once the root has parsed.
                    m_appUrl = jsonData.data.details.app_url_android;

                    PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) =>
                    {
                        p_popup.transform.SetAsLastSibling();
                        // Closing is turned off, so the right button is the only way out that this
                        // code sets up.
                        p_popup.SetClosable(false);
                        p_popup.SetTitleText(LocalizationManager.Localize("NewVersion.Name"));
                        p_popup.SetBodyText(LocalizationManager.Localize("NewVersion.Description"));
                        p_popup.SetRightButtonText(LocalizationManager.Localize("NewVersion.Ok"));
                        p_popup.SetRightButtonCallback(OnOpenURL);

                    });
                    //Make sure eventsystem is active so popup gets raycasts.
                    MainUiManager.Instance.ActiveEventSystem();
                }

                return true;
            }

            return false;
        }

        private static void OnOpenURL()
        {
            UnityEngine.Application.OpenURL(m_appUrl);
        }
    }
}
