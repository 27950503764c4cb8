using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.HTTPRequests
{
	/// <summary>
	/// Renames the local player. Listeners of Network_UserNameChanged get true once the server has
	/// taken the name (the local player already carries it then) and false when it refused it.
	/// </summary>
	public class ChangeUserName
	{
		public const int MIN_NAME_LENGTH = 3;
		public const int MAX_NAME_LENGTH = 16;

		[System.Serializable]
		public class RequestParams
		{
			public string username;
		}

		[System.Serializable]
		public class Response
		{
			public int code;
			public GetProfile.ProfileDataRoot data;
		}

		/// <summary>
		/// A name must be 3 to 16 letters, digits, '_', '-' or '.'; spaces inside the name are
		/// allowed unless noSpaces is set.
		/// </summary>
		public static bool HasInvalidCharacters(string name, bool noSpaces = false)
		{
			if (string.IsNullOrEmpty(name) || name.Trim().Length != name.Length)
			{
				return true;
			}
			if (name.Length < MIN_NAME_LENGTH || name.Length > MAX_NAME_LENGTH)
			{
				return true;
			}
			for (int i = 0; i < name.Length; i++)
			{
				char c = name[i];
				if (char.IsLetterOrDigit(c) || c == '_' || c == '-' || c == '.')
				{
					continue;
				}
				if (c == ' ' && !noSpaces)
				{
					continue;
				}
				return true;
			}
			return false;
		}

		public static int Send(string name)
		{
			RequestParams sendData = new RequestParams();
			sendData.username = name;
			return Services.Get<HttpRequestManager>().SendPost(HttpRequestManager.ServerBackend.General, "profiles/me/username", sendData, Callback, false, name);
		}

		private static void Callback(int id, string data, object userData)
		{
			Response response;
			if (HttpRequestError.HandleError(id, data, out response, OnErrorHandled))
			{
				return;
			}

			LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(true);
			if (localPlayer != null)
			{
				localPlayer.EditName((string)userData);
			}
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Network_UserNameChanged, true);
		}

		private static void OnErrorHandled(object userData)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Network_UserNameChanged, false);
		}
	}
}
