/*
 * Turns server replies into either parsed data or a user-facing error popup. The non-generic
 * HandleError reads the reply's error code, reports it to Countly, chooses what the popup button
 * does and returns true when the caller must stop. The generic overload runs it first, then parses
 * the reply into the caller's type and shows a generic error popup if that parse yields nothing.
 * Callers return at once on true and otherwise read resultData.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.Countly;
using ELNONEX.Service;
using System.Collections.Generic;

namespace ELNONEX.HTTPRequests
{
    public class HttpRequestError
    {
        public delegate void ErrorCallback(object userData);

        /// <summary>
        /// Returns true when an error was handled and resultData must not be used; on false,
        /// resultData is the parsed reply and, for a reference type, is not null.
        /// </summary>
        static public bool HandleError<T>(int reqId, string data, out T resultData, ErrorCallback onNonRestartError = null, object userData = null, List<int> ignoredErrorCodes = null)
        {
            resultData = default(T);
            // A true result here means the server error was already handled and shown, so
            // resultData stays at its default.
            bool ignored = HandleError(reqId, data, onNonRestartError, userData, ignoredErrorCodes);
            if (ignored)
            {
                return ignored;
            }

            try
            {
                resultData = Tools.Json.FromJson<T>(data);
            }
            catch (System.Exception e)
            {
                // A parse exception is only reported; resultData keeps its default value and falls
                // into the null check below.
                CountlyNative.SendException(string.Format("[HTTPRequests] Failed to parse json\n{0}\n{1}", e.StackTrace, data));
            }

            // Reached both when parsing threw and when the parser returned null; for a value-type
            // T this test cannot succeed, so a failed parse returns false with a default struct.
            if (resultData == null)
            {

                UIEventListener.VoidDelegate errorHandler = () =>
                {
                    if (onNonRestartError != null)
                    {
                        onNonRestartError(userData);
                    }
                };
                // The UI canvas is switched on and the loading UI closed before the popup loads,
                // so the popup is not left behind a loading screen.
                MainUiManager.Instance.UiCanvas.gameObject.SetActive(true);
                PopupManager.Instance.CloseLoadingUI();
                RiDebug.LogError("http request error");
                PopupManager.Instance.LoadDialoguePopup(p_popup =>
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize((int)TextId.TITLE_ERROR));
                    p_popup.SetBodyText(LocalizationManager.Localize((int)TextId.BODY_ERROR_MSG));
                    p_popup.SetRightButtonCallback(errorHandler);
                });
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false for replies with no non-zero code, replies that fail to parse, codes in
        /// ignoredErrorCodes and the already_unlocked name; otherwise it shows an error popup and
        /// returns true.
        /// </summary>
        static public bool HandleError(int reqId, string data, ErrorCallback onNonRestartError = null, object userData = null, List<int> ignoredErrorCodes = null)
        {
            ErrorCodeJson errorCode = null;
            try
            {
                errorCode = Tools.Json.FromJson<ErrorCodeJson>(data);
                // A missing code object or a code of 0 marks a successful reply; a reply that is
                // not valid JSON also passes as no error, and the generic overload is left to
                // parse it.
                if (errorCode == null || errorCode.code == 0)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

            // Ignored codes skip logging, analytics and the popup entirely.
            if (ignoredErrorCodes != null && ignoredErrorCodes.Contains(errorCode.code))
            {
                return false;
            }

            ErrorJson errorJson = null;
            try
            {
                // The reply is parsed a second time as ErrorJson to read the error name under
                // data.
                errorJson = Tools.Json.FromJson<ErrorJson>(data);
                if (errorJson == null || errorJson.code == 0)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

            var log = string.Format("[HttpRequestError] ErrorCode from server: {0}\n{1}\nRequest:{2}\n{3}",
                errorJson.code, data, Services.Get<HttpRequestManager>().GetRequestLog(reqId), System.Environment.StackTrace);
            CountlyNative.SendException(log);

            string errorMsg = "Failed to process request, please try again later.";

            // By default the popup button runs the caller's onNonRestartError with its userData.
            UIEventListener.VoidDelegate errorHandler = () =>
            {
                if (onNonRestartError != null)
                {
                    onNonRestartError(userData);
                }
            };

            if (errorJson != null && errorJson.data != null)
            {
                // For bad_session, bad_client_version and error, the button sends the game back to
                // the loading scene instead, and the caller's callback never runs.
                switch (errorJson.data.name)
                {
                    case "bad_session":
                        errorHandler = RestartInit;
                        break;
                    case "bad_client_version":
                        errorHandler = RestartInit;
                        break;
                    case "error":
                        errorHandler = RestartInit;
                        break;
                    // already_unlocked is not shown as an error: it raises AdBuyKartShowMessage
                    // and returns false, so the caller goes on to parse the reply normally,
                    // although it was already reported to Countly above.
                    case "already_unlocked":
                        {
                            Services.Get<EventManager>().SendEvent((int)EGameEvents.AdBuyKartShowMessage, true);
                            return false;
                        }
                }
            }

            // errorJson.data may be missing, in which case the error name is null.
            string errorName = errorJson.data != null ? errorJson.data.name : null;
            RiDebug.LogErrorFormat("http request error {0} ({1}): {2} \n\n{3}",errorCode == null ? "null" : errorCode.code.ToString(),errorName, errorMsg, data);
            RiDebug.LogError(System.Environment.StackTrace);
            // A name with no localized mapping yields 0, and 0 selects the generic texts below;
            // for example, code 42 with an unmapped name shows the generic error title and
            // MSG_ERROR formatted with 42.
            int errorMsgLocalTitleTextId = errorName != null ? RB.Consts.LocalizeText.ErrorDataNameToTitleTextId(errorName) : 0;
            int errorMsgLocTextId = errorName != null ? RB.Consts.LocalizeText.ErrorDataNameToTextId(errorName) : 0;
            PopupManager.Instance.LoadDialoguePopup(p_popup =>
            {
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(errorMsgLocalTitleTextId != 0 ? LocalizationManager.Localize(errorMsgLocalTitleTextId) : LocalizationManager.Localize((int)TextId.TITLE_ERROR));
                p_popup.SetBodyText(errorMsgLocTextId != 0 ? LocalizationManager.Localize(errorMsgLocTextId) : string.Format(LocalizationManager.Localize((int)TextId.MSG_ERROR), errorCode.code.ToString()));
                p_popup.SetRightButtonCallback(errorHandler);
                // In debug mode the popup also shows the raw reply.
                if (ServiceLocator<GameSettingsService>.Instance.Data.IsDebugMode)
                {
                    p_popup.SetErrorText(data);
                }
            });
            // The error name is sent to analytics even when it is null.
            Services.Get<CountlyService>().SendErrorPopup(errorName);

            return true;
        }

        /// <summary>
        /// Becomes the popup button for session, version and generic errors, and raises
        /// BackToLoadingScene with no data.
        /// </summary>
        static private void RestartInit()
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.BackToLoadingScene);
        }
    }
}
