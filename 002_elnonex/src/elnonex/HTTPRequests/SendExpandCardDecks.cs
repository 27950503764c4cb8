/*
 * Asks the Game backend to expand the player's card decks by posting to cards/decks with no body.
 * Success raises EXPAND_CARD_DECK_STATUS with true.
 */
using ELNONEX.Utils;
using ELNONEX.Event;

namespace ELNONEX.HTTPRequests
{
    public class SendExpandCardDecks
    {
        [System.Serializable]
        public class UpgradeCardsDataRoot
        {
            public int code;
        }

        public static int Send()
        {
            return Services.Get<HttpRequestManager>().SendPost(
                HttpRequestManager.ServerBackend.Game,
                "cards/decks", Callback);
        }

        private static void Callback(int id, string data, object userData)
        {
            UpgradeCardsDataRoot backData;
            // On this error path BUY_ITEM_STATUS is raised with false, while OnErrorHandled,
            // handed to HandleError, raises EXPAND_CARD_DECK_STATUS with false.
            if (HttpRequestError.HandleError(id, data, out backData, OnErrorHandled))
            {
                Services.Get<EventManager>().SendEvent((int)EGameEvents.BUY_ITEM_STATUS, false);
                return;
            }
            Services.Get<EventManager>().SendEvent((int)EGameEvents.EXPAND_CARD_DECK_STATUS, true);
        }
        private static void OnErrorHandled(object userData)
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.EXPAND_CARD_DECK_STATUS, false);
        }
    }
}
