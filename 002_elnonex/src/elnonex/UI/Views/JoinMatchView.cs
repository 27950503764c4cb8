/*
 * Shows the list of joinable matches next to a room-code input. Preload sends an event that
 * carries this view, and Destroy sends the matching remove event before it clears the rows.
 * AddJoinMatchItem copies the row template into the grid, then fills in the room details, the
 * creator, the invitees, the AI bots and the open waiting slots. The input accessors check for a
 * missing field and return empty defaults.
 */
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.Event;
using ELNONEX.Utils;
using System.Collections.Generic;

namespace ELNONEX.UI.Views
{

	public class JoinMatchView : MonoBehaviour, IView 
	{
		[SerializeField]
		private InputField m_inputFieldRoomCode;
		[SerializeField]
		private Button m_buttonGo;
		[SerializeField]
		private Text m_textLeft;
        [SerializeField]
        private ScrollRect m_scrollableRect;
        [SerializeField]
        private GameObject m_joinMatchListGridObject;
        [SerializeField]
        private JoinMatchItemView m_joinMatchItemTemplete;

        [SerializeField]
        private GameObject m_refreshObject;
        [SerializeField]
        private Text m_textCountdown;

        /// <summary>
        /// Rows made by AddJoinMatchItem. ClearJoinMatchItems empties this list together with the
        /// grid, so it never keeps destroyed rows.
        /// </summary>
        private List<JoinMatchItemView> m_joinMatchList = new List<JoinMatchItemView>();

        /// <summary>
        /// The add-listener event is sent before hiding, and it carries this view as its payload.
        /// </summary>
        public void Preload(IViewDelegates.OnPreloaded callback = null)
		{
            Services.Get<EventManager>().SendEvent(EGameEvents.JOIN_MATCH_VIEW_ADD_LISTENER, this);

			TransitionOut(null);

            if (callback != null)
            {
                callback();
            }
		}

        /// <summary>
        /// Only deactivates the GameObject. It does not go through MainUiManager as the transitions
        /// do.
        /// </summary>
        public void Close()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Sends the remove-listener event first, then deletes the rows, then destroys the view.
        /// </summary>
        public void Destroy()
		{
            Services.Get<EventManager>().SendEvent(EGameEvents.JOIN_MATCH_VIEW_REMOVE_LISTENER);

            ClearJoinMatchItems();

            Destroy(gameObject);
        }

        public void TransitionIn(IViewDelegates.TransitionDone callback = null)
        {
			m_scrollableRect.enabled = true;

            MainUiManager.Instance.ShowUI(transform);

            if (callback != null)
            {
                callback();
            }
        }
        
        public void TransitionOut(IViewDelegates.TransitionDone callback = null)
        {
            m_scrollableRect.enabled = false;

            MainUiManager.Instance.HideUI(transform);

            if (callback != null)
            {
                callback();
            }
        }

        public void TransitionBackIn(IViewDelegates.TransitionDone callback)
        {
			m_scrollableRect.enabled = true;

            MainUiManager.Instance.ShowUI(transform);

            if (callback != null)
            {
                callback();
            }
        }

        public void TransitionBackOut(IViewDelegates.TransitionDone callback)
        {
            m_scrollableRect.enabled = false;

            MainUiManager.Instance.HideUI(transform);

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Each side starts with 3 open slots. The creator and each non-null invitee take one slot:
        /// team "1" from red, any other value from blue. Bots are drawn next, and any slots still
        /// left are shown as waiting. Example: creator "1", invitees "1" and "2", redBots 0,
        /// blueBots 1. Red has 3 - 2 = 1 waiting; blue has 3 - 1 - 1 = 1 waiting.
        /// </summary>
        public void AddJoinMatchItem(
            string roomCode,
            int teamSize,
            string teamSizeText,
            string mapName,
            string matchDuration,
            ELNONEX.HTTPRequests.CreateChallenge.ResponsePlayerData creator,
            ELNONEX.HTTPRequests.CreateChallenge.ResponsePlayerData[] invitees,
            int redBots,
            int blueBots)
        {
            // The null check covers the case where the copy cannot be cast back to
            // JoinMatchItemView. In that case no row is added.
            JoinMatchItemView joinMatchItemView = Instantiate(m_joinMatchItemTemplete, Vector3.zero, Quaternion.identity) as JoinMatchItemView;

            if (null != joinMatchItemView)
            {
                ELNONEX.HTTPRequests.GetProfile.ProfileDataRoot profileDataRoot = null;
                int redCount = 3;
                int blueCount = 3;
                // -1 is the level passed on when GetProfile gives no profile or no data.
                int level = -1;

                // After SetParent the scale, position and rotation are reset, so the row sits at
                // the grid's origin with unit scale.
                joinMatchItemView.transform.SetParent(m_joinMatchListGridObject.transform);
                joinMatchItemView.transform.localScale = Vector3.one;
                joinMatchItemView.transform.localPosition = Vector3.zero;
                joinMatchItemView.transform.localRotation = Quaternion.identity;
                joinMatchItemView.gameObject.SetActive(true);

                m_joinMatchList.Add(joinMatchItemView);

                // Set Room Values.
                joinMatchItemView.SetRoomValues(roomCode, teamSize, teamSizeText, mapName, matchDuration);

                // Set creator values.
                profileDataRoot = Services.Get<PlayerManager>().GetProfile(creator.userId);
                if (null != profileDataRoot && null != profileDataRoot.data)
                {
                    level = profileDataRoot.data.level;
                }
                joinMatchItemView.SetPlayerValues(creator.team, creator.userId, creator.displayname, level);

                if (creator.team == "1")
                {
                    redCount-= 1;
                }
                else
                {
                    blueCount-= 1;
                }

                if (null != invitees)
                {
                    // Set Invitees values.
                    int i = 0;
                    for (i = 0; i < invitees.Length; ++i)
                    {
                        // Reset for each invitee, so a missing profile does not reuse the level of
                        // the player before.
                        level = -1;
                        // Null entries are skipped and take no slot.
                        if (null != invitees[i])
                        {
                            profileDataRoot = Services.Get<PlayerManager>().GetProfile(invitees[i].userId);
                            if (null != profileDataRoot && null != profileDataRoot.data)
                            {
                                level = profileDataRoot.data.level;
                            }

                            joinMatchItemView.SetPlayerValues(invitees[i].team, invitees[i].userId, invitees[i].displayname, level);

                            if (invitees[i].team == "1")
                            {
                                redCount-= 1;
                            }
                            else
                            {
                                blueCount-= 1;
                            }
                        }
                    }
                }


                // Set Red AIs.
                joinMatchItemView.SetAIPlayers("1", redBots);
                // Set Blue AIs.
                joinMatchItemView.SetAIPlayers("2", blueBots);

                // Waiting rows are added only when the count is positive. Zero or negative counts
                // show nothing.
                if (redCount - redBots > 0)
                {
                    // Set Red Waitting.
                    joinMatchItemView.SetWaittingPlayers("1", redCount - redBots);
                }

                if (blueCount - blueBots > 0)
                {
                    // Set Blue Waitting.
                    joinMatchItemView.SetWaittingPlayers("2", blueCount - blueBots);
                }
            }
        }

        /// <summary>
        /// Passes the same level map to every row. Null rows are skipped.
        /// </summary>
        public void UpdatePlayersLevelData(Dictionary<long, int> levelsData)
        {
            if (null != m_joinMatchList)
            {
                for (int i = 0; i < m_joinMatchList.Count; ++i)
                {
                    if (null != m_joinMatchList[i])
                    {
                        m_joinMatchList[i].UpdatePlayerLevel(levelsData);
                    }
                }
            }
        }

        public void ClearJoinMatchItems()
        {
            GameObjectUtils.DeleteAllChilds(m_joinMatchListGridObject);
            m_joinMatchList.Clear();
        }

		public string GetRoomCode()
		{
			if (null != m_inputFieldRoomCode)
			{
				return m_inputFieldRoomCode.text;
			}

			return string.Empty;
		}

		public void ClearRoomCode()
		{
			if (null != m_inputFieldRoomCode)
			{
				m_inputFieldRoomCode.text = string.Empty;
			}
		}

		/// <summary>
		/// Returns 0 when there is no input field. In Unity, a characterLimit of 0 means no limit.
		/// </summary>
		public int GetInputLimit()
		{
			if (null != m_inputFieldRoomCode)
			{
				return m_inputFieldRoomCode.characterLimit;
			}

			return 0;
		}

		/// <summary>
		/// Fills the localized format string with the given number.
		/// </summary>
		public void SetTextLeft(int number)
		{
			if (null != m_textLeft)
			{
                m_textLeft.text = LocalizationManager.LocalizeFormat("UIJoinMatch_OnValueChangedRoomCode", number);
			}
		}
        
		/// <summary>
		/// Callers add their own listeners to this event. It returns null when there is no input
		/// field, so callers must check.
		/// </summary>
		public InputField.OnChangeEvent GetOnChangeEvent()
		{
			if (null == m_inputFieldRoomCode)
			{
				return null;
			}

			return m_inputFieldRoomCode.onValueChanged;
		}

        public void ShowRefresh(bool show)
        {
            if (null != m_refreshObject)
            {
                m_refreshObject.SetActive(show);
            }
        }

        public void ShowTextCountdown(bool show)
        {
            if (null != m_textCountdown)
            {
                m_textCountdown.gameObject.SetActive(show);
            }
        }

        public void SetTextCountdown(string text)
        {
            if (null != m_textCountdown)
            {
                m_textCountdown.text = text;
            }
        }
    }
}
