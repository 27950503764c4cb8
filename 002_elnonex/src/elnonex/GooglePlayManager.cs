/*
 * Authenticates the local user through Unity's Social API when the component starts and whenever a
 * GooglePlay_SignIn event arrives. A successful callback sets GooglePlaySignedIn in the game
 * settings and broadcasts GooglePlay_SignInSucceeded; a failure is only logged. Sign-out only
 * broadcasts GooglePlay_SignOutSucceeded. The listener created in Start is destroyed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using ELNONEX.Event;

namespace ELNONEX
{
	public class GooglePlayManager : MonoBehaviour, IGameCenterManager
	{
		private GameEventListener m_eventListener;

		#region Monobehaviour

		private void Awake()
		{
			RiDebug.WebLog("GoogleGameCenterManager.Awake() Ended");
		}

		 	
		// Use this for initialization
		private void Start()
		{
			m_eventListener = new GameEventListener();
			// Both handlers return null as their event result.
			m_eventListener.ListenForEvent(EGameEvents.GooglePlay_SignIn, delegate (object eventData)
			{
				SignIn();
				return null;
			});
			m_eventListener.ListenForEvent(EGameEvents.GooglePlay_SignOut, delegate (object eventData)
			{
				SignOut();
				return null;
			});
			// Signs in right away at Start, without waiting for an event.
			SignIn();
		}

		public void Init()
		{
		}

		private void OnDestroy()
		{
			// The null check covers a component destroyed before Start created the listener.
			if (m_eventListener != null)
			{
				m_eventListener.Destroy();
				m_eventListener = null;
			}
		}

		private void AuthCallback(bool success)
		{
			if (success)
			{
				ServIns.GameSettingsService.GooglePlaySignedIn = true;
				Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GooglePlay_SignInSucceeded,null);
				RiDebug.WebLog("Google Game Center Authentication successful");
				// Logs the authenticated user's name, id and underage flag.
				string text = string.Concat("Username: ", Social.localUser.userName, "\nUser ID: ", Social.localUser.id, "\nIsUnderage: ", Social.localUser.underage.ToString());
				RiDebug.Log(text);
			}
			else
			{
				RiDebug.WebLog("Google Game Center Authentication failed");
			}
		}

		#endregion

		#region Google Play Services

		private void SignIn()
		{
			Social.localUser.Authenticate(AuthCallback);
		}

		private void SignOut()
		{
			Utils.Services.Get<EventManager>().SendEvent(EGameEvents.GooglePlay_SignOutSucceeded,null);
		}

		public void ReportLeaderboardScore(long score, string boardId)
		{
			// Success is silent; only a failed report logs the board id and score.
			Social.ReportScore(score, boardId, delegate(bool success)
			{
				if (success)
				{
					return;
				}
				else
				{
					RiDebug.LogWarning(string.Format("Report leaderboard score failed ! boardId={0} score={1}", boardId, score));
				}
			});
		}

		public void ShowLeaderboard(string boardId)
		{
		}

		#endregion
	}
}
