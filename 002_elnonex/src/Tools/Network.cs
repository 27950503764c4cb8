using UnityEngine;

namespace Tools
{
	/// <summary>
	/// The device's network state.
	/// </summary>
	public static class Network
	{
		/// <summary>
		/// True while the device has a network connection.
		/// </summary>
		public static bool CheckNetwork()
		{
			return Application.internetReachability != NetworkReachability.NotReachable;
		}
	}
}
