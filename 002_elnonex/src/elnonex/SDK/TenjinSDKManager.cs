using UnityEngine;

namespace ELNONEX.SDK
{
	/// <summary>
	/// Scene object that reports the app's installs and sessions to Tenjin (install attribution).
	/// The app's Tenjin API key is set on the object in the scene.
	/// </summary>
	public class TenjinSDKManager : MonoBehaviour
	{
		[SerializeField]
		private string m_apiKey = string.Empty;

		private bool m_initialized;

		/// <summary>
		/// Connects once the player's profile is known; later calls do nothing.
		/// </summary>
		public void Initialize()
		{
			if (m_initialized || string.IsNullOrEmpty(m_apiKey))
			{
				return;
			}
			m_initialized = true;
			Tenjin.getInstance(m_apiKey).Connect();
		}

		/// <summary>
		/// A session begins again whenever the app comes back to the foreground.
		/// </summary>
		private void OnApplicationPause(bool pauseStatus)
		{
			if (!pauseStatus && m_initialized)
			{
				Tenjin.getInstance(m_apiKey).Connect();
			}
		}
	}
}
