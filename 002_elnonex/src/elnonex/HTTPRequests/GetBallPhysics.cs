/*
 * Fetches ball physics settings from the general backend and delivers them both as a
 * GET_BALL_PHYSICS event and to an optional callback. Send stores the callback and issues a GET.
 * The completion handler yields null on a handled HTTP error, a missing "data" key or data that is
 * not a dictionary. When deserialisation returns null it shows an error dialog and yields a
 * default settings object; otherwise it yields the parsed object.
 */
using System.Collections.Generic;

using ELNONEX.Utils;
using ELNONEX.Event;

namespace ELNONEX.HTTPRequests
{
	/// <summary>
	/// Used to Get The Ball Physics
	/// </summary>
	public class GetBallPhysics
	{
		public class BallPhysicsSettings
		{
			public float ballGravity = 3;
			public float restitution = 0.8f;
			public float linerDamping = 0.3f;
			public float angularDamping = 0.3f;
			public float friction = 0.2f;
            public float maxSpeed = 25f;

			/// <summary>
			/// Formats only gravity, restitution and the two damping values, one per line.
			/// </summary>
			public override string ToString()
			{
				return string.Format("ballGravity = {0}\nrestitution={1}\nlinerDamping={2}\nangularDamping={3}",
				                     ballGravity, restitution, linerDamping, angularDamping);
			}
		}

		public delegate void GetBallPysicCallBack(RB.Data.BallPhysicsSettings result);

		/// <summary>
		/// A single static slot. Each Send overwrites it, and FireEvent clears it after one call.
		/// </summary>
		private static GetBallPysicCallBack m_getBallPhysicsCb;

		public static int Send(GetBallPysicCallBack cb = null)
		{
			m_getBallPhysicsCb = cb;

			// Returns the request id given by HttpRequestManager.
			return Services.Get<HttpRequestManager>().SendGet(HttpRequestManager.ServerBackend.General,
			                                                  "appdata/data?names=BallPhysics",
			                                                  OnGetBallPhysicsDataComplete);
		}

		private static void OnGetBallPhysicsDataComplete(int id, string getData, object userData)
		{
			Dictionary<string, object> jsonData;
			// A true result means the failure was handled here. OnErrorHandled, passed in as well,
			// fires a null result.
			if (HttpRequestError.HandleError<Dictionary<string, object>>(id, getData, out jsonData, OnErrorHandled))
			{
				return;
			}

			if(!jsonData.ContainsKey("data"))
			{
				RiDebug.LogError("data response from ball physics doesn't have data key");
				FireEvent(null);
				return;
			}

			Dictionary<string, object> data = jsonData["data"] as Dictionary<string, object>;
			if (data == null)
			{
				RiDebug.LogError("can't parse from ball physics");
				FireEvent(null);
				return;
			}

			// to BallPhysicsSettings
			RB.Data.BallPhysicsSettings result = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<RB.Data.BallPhysicsSettings>(data["BallPhysics"].ToString());
			if (result == null)
			{
				ManagerComponent<PopupManager>.Instance.LoadDialogBox((p_popup) =>
					{
						p_popup.SetTitle(LocalizationManager.Localize(54));
						// The body text appends the server's "code" value when the response has
						// one.
						if (jsonData.ContainsKey("code"))
						{
							p_popup.SetBodyText(LocalizationManager.Localize(56) + jsonData["code"].ToString());
						}
						else
						{
							p_popup.SetBodyText(LocalizationManager.Localize(60));
						}
					}, true);
				// Callers get a default settings object here, not null, after the dialog is
				// requested.
				FireEvent(new RB.Data.BallPhysicsSettings());
				return;
			}

			FireEvent(result);
		}

		private static void OnErrorHandled(object userData)
		{
			FireEvent(null);
		}

		private static void FireEvent(RB.Data.BallPhysicsSettings result)
		{
			// The event goes out first, then the callback. The callback is then cleared, so it
			// runs at most once per Send.
			Services.Get<EventManager>().SendEvent((int)EGameEvents.GET_BALL_PHYSICS, result);
			if (m_getBallPhysicsCb != null)
			{
				m_getBallPhysicsCb(result);
				m_getBallPhysicsCb = null;
			}
		}
	}
}
