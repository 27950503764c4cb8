/*
 * Loads the scoring point table from the general backend's appdata and publishes it as a
 * ScoringPointSettings through GetScoringPointDataComplete. The response carries the table as a
 * JSON string inside the ScoringPoints field, so Callback parses it a second time with Tools.Json.
 * An empty field or a handled error raises the event with null at once. A string that fails to
 * parse instead shows a popup with the response code, and raises the null event only when the
 * popup's right button is pressed. GetScoringPoint then maps each achievement type to its point
 * value.
 */
using System;

using EventManager = ELNONEX.Event.EventManager;
using ELNONEX.RB.Data;

namespace ELNONEX.HTTPRequests
{
    public class GetScoringPointData
    {
        [Serializable]
        public class ResponseRoot
        {
            public int code;

            public ResponseData data;
        }

        [Serializable]
        public class ResponseData
        {
            /// <summary>
            /// Holds JSON text, not an object. Callback deserializes it into ScoringPointSettings.
            /// </summary>
            public string ScoringPoints;
        }

        /// <summary>
        /// Each field pairs with one AchievementType case in GetScoringPoint. The initialisers are
        /// the values a new instance starts with.
        /// </summary>
        [Serializable]
        public class ScoringPointSettings
        {
            public int destruction = 5;
            public int first_touch = 5;
            public int center = 10;
            public int clear = 10;
            public int shot_on_goal = 15;
            public int save = 25;
            public int assist = 25;
            public int aerial_hit = 5;
            public int flip_hit = 5;
            public int side_hit = 5;
            public int bicycle_hit = 5;
            public int bash_in = 60;
            public int epic_save = 30;
            public int juggle = 5;
            /// <summary>
            /// The goal variants (backwards, aerial, bicycle, long) default to 60, above a plain
            /// goal's 50, and overtime goals default to 75.
            /// </summary>
            public int goal = 50;
            public int backwards_goal = 60;
            public int aerial_goal = 60;
            public int bicycle_goal = 60;
            public int long_goal = 60;
            public int overtime_goal = 75;
            public int hat_trick = 25;
            public int defender = 25;
            public int feeder = 25;
            public int destructor = 15;
            /// <summary>
            /// participant and victor carry the largest defaults, 250 and 500.
            /// </summary>
            public int participant = 250;
            public int victor = 500;
            public int mvp = 50;

            /// <summary>
            /// Looks up the points for one achievement type. GOAL returns goal, which is 50 unless
            /// the parsed table set another value.
            /// </summary>
            public int GetScoringPoint(AchievementSettings.AchievementType type)
            {
                // Any type without a case below keeps this 0, so a new AchievementType needs both
                // a field and a case to score.
                int ret = 0;
                switch (type)
                {
                    case AchievementSettings.AchievementType.DESTRUCTION:
                        ret = destruction;
                        break;
                    case AchievementSettings.AchievementType.FIRST_TOUCH:
                        ret = first_touch;
                        break;
                    case AchievementSettings.AchievementType.CENTER:
                        ret = center;
                        break;
                    case AchievementSettings.AchievementType.CLEAR:
                        ret = clear;
                        break;
                    case AchievementSettings.AchievementType.SHOT_ON_GOAL:
                        ret = shot_on_goal;
                        break;
                    case AchievementSettings.AchievementType.SAVE:
                        ret = save;
                        break;
                    case AchievementSettings.AchievementType.ASSIST:
                        ret = assist;
                        break;
                    case AchievementSettings.AchievementType.AERIAL_HIT:
                        ret = aerial_hit;
                        break;
                    case AchievementSettings.AchievementType.FLIP_HIT:
                        ret = flip_hit;
                        break;
                    case AchievementSettings.AchievementType.SIDE_HIT:
                        ret = side_hit;
                        break;
                    case AchievementSettings.AchievementType.BICYCLE_HIT:
                        ret = bicycle_hit;
                        break;
                    case AchievementSettings.AchievementType.BASH_IN:
                        ret = bash_in;
                        break;
                    case AchievementSettings.AchievementType.EPIC_SAVE:
                        ret = epic_save;
                        break;
                    case AchievementSettings.AchievementType.JUGGLE:
                        ret = juggle;
                        break;
                    case AchievementSettings.AchievementType.GOAL:
                        ret = goal;
                        break;
                    case AchievementSettings.AchievementType.BACKWARDS_GOAL:
                        ret = backwards_goal;
                        break;
                    case AchievementSettings.AchievementType.AERIAL_GOAL:
                        ret = aerial_goal;
                        break;
                    case AchievementSettings.AchievementType.BICYCLE_GOAL:
                        ret = bicycle_goal;
                        break;
                    case AchievementSettings.AchievementType.LONG_GOAL:
                        ret = long_goal;
                        break;
                    case AchievementSettings.AchievementType.OVERTIME_GOAL:
                        ret = overtime_goal;
                        break;
                    case AchievementSettings.AchievementType.HAT_TRICK:
                        ret = hat_trick;
                        break;
                    case AchievementSettings.AchievementType.DEFENDER:
                        ret = defender;
                        break;
                    case AchievementSettings.AchievementType.FEEDER:
                        ret = feeder;
                        break;
                    case AchievementSettings.AchievementType.DESTRUCTOR:
                        ret = destructor;
                        break;
                    case AchievementSettings.AchievementType.PARTICIPANT:
                        ret = participant;
                        break;
                    case AchievementSettings.AchievementType.VICTOR:
                        ret = victor;
                        break;
                    case AchievementSettings.AchievementType.MVP:
                        ret = mvp;
                        break;
                }

                return ret;
            }
        }

        public static int Send()
        {
            return ELNONEX.Utils.Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General,
            "appdata/data?names=ScoringPoints", Callback);
        }

        private static void Callback(int id, string data, object evtData)
        {
            ResponseRoot responseData;
            if (HttpRequestError.HandleError<ResponseRoot>(id, data, out responseData, OnErrorHandled)) { return; }

            // A missing data object or an empty string is treated like a server error: it is
            // logged and the null completion event is raised.
            if (responseData.data == null || string.IsNullOrEmpty(responseData.data.ScoringPoints))
            {
                RiDebug.LogError("data response from scoring points doesn't have data key");
                OnErrorHandled(null);
                return;
            }

            // The second parse turns the embedded JSON text into the settings object the event
            // carries.
            ScoringPointSettings settings = Tools.Json.FromJson<ScoringPointSettings>(responseData.data.ScoringPoints);
            // A null parse result shows a popup that reuses the offline-profile title and formats
            // the response code into its body. The null event is raised only from the popup's
            // right button, so listeners stay waiting while the popup is open.
            if (settings == null)
            {
				PopupManager.Instance.LoadDialoguePopup(popup =>
				{
					popup.transform.SetAsLastSibling();
                    popup.SetTitleText(LocalizationManager.Localize("UI.Achievements.OfflineProfileTitle"));
                    popup.SetBodyText(LocalizationManager.LocalizeFormat("UI.Generic.SCPointsResponseError", responseData.code.ToString()));
                    popup.SetRightButtonCallback(
                        () => {
                            OnErrorHandled(null);
                        }
                    );
				});
				return;
            }

            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GetScoringPointDataComplete, settings);
        }

        /// <summary>
        /// A null payload signals failure to GetScoringPointDataComplete listeners. This method is
        /// HandleError's error callback, and it also runs after an empty ScoringPoints field and
        /// from the popup button.
        /// </summary>
        private static void OnErrorHandled(object userData)
        {
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GetScoringPointDataComplete, null);
        }
    }
}
