using System;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
	/// <summary>
	/// Opens a challenge room (private match) owned by the local player. The reply is the room as
	/// the server keeps it; the challenge requests (find, accept, reject, rooms) read the same
	/// shape.
	/// </summary>
	public class CreateChallenge
	{
		[Serializable]
		public class RequestParams
		{
			public int teamSize;
			public int arenaId;
			public int mapId;
			public int matchDuration;
			public int team1Bots = 0;
			public int team2Bots = 0;
			public string access = string.Empty;
			public string location = string.Empty;
		}

		[Serializable]
		public class ResponsePlayerData
		{
			public long userId;
			public string displayname;
			/// <summary>
			/// "1" or "2".
			/// </summary>
			public string team;
			public bool ready;
		}

		[Serializable]
		public class ResponseData
		{
			public string key;
			public long created;
			public long started;
			public string host;
			public int port;
			public int teamSize;
			public int arenaId;
			public int mapId;
			public int matchDuration;
			public int team1Bots;
			public int team2Bots;
			public ResponsePlayerData creator;
			public ResponsePlayerData[] invitees;

			/// <summary>
			/// True when the other copy of the room differs in its settings or its players (who,
			/// which team, ready).
			/// </summary>
			public bool IsDirty(ResponseData other)
			{
				if (other == null)
				{
					return false;
				}
				if (key != other.key || teamSize != other.teamSize || mapId != other.mapId || matchDuration != other.matchDuration
					|| team1Bots != other.team1Bots || team2Bots != other.team2Bots || host != other.host || port != other.port)
				{
					return true;
				}
				if (IsDirty(creator, other.creator))
				{
					return true;
				}
				int count = invitees == null ? 0 : invitees.Length;
				int otherCount = other.invitees == null ? 0 : other.invitees.Length;
				if (count != otherCount)
				{
					return true;
				}
				for (int i = 0; i < count; i++)
				{
					if (IsDirty(invitees[i], other.invitees[i]))
					{
						return true;
					}
				}
				return false;
			}

			private static bool IsDirty(ResponsePlayerData a, ResponsePlayerData b)
			{
				if (a == null || b == null)
				{
					return a != b;
				}
				return a.userId != b.userId || a.team != b.team || a.ready != b.ready;
			}
		}

		[Serializable]
		public class Response
		{
			public int code;
			public ResponseData data;
		}

		public static int Send(RequestParams data, Action<ResponseData> onComplete)
		{
			return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.Game, "challenges/my", data, Callback, false, onComplete);
		}

		private static void Callback(int id, string data, object userData)
		{
			Action<ResponseData> onComplete = (Action<ResponseData>)userData;
			Response response;
			if (HttpRequestError.HandleError(id, data, out response, OnErrorHandled, userData))
			{
				return;
			}
			if (response.data.invitees == null)
			{
				response.data.invitees = new ResponsePlayerData[0];
			}
			if (onComplete != null)
			{
				onComplete(response.data);
			}
		}

		/// <summary>
		/// The caller learns of a failure through a null room.
		/// </summary>
		private static void OnErrorHandled(object userData)
		{
			Action<ResponseData> onComplete = (Action<ResponseData>)userData;
			if (onComplete != null)
			{
				onComplete(null);
			}
		}
	}
}
