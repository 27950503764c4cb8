/*
 * Offsets Unity's realtimeSinceStartup by a stored difference so RealTime follows a synced clock.
 */
namespace ELNONEX {
public class RiTime {
	static float m_synDiffTime = 0;

	public static float RealTime { get { return UnityEngine.Time.realtimeSinceStartup + m_synDiffTime; } }

	public static void SetRealTime( float syncTime ) {
		// Syncing to 100 at local time 40 stores 60, so RealTime then reads 100.
		m_synDiffTime = syncTime - UnityEngine.Time.realtimeSinceStartup;
	}
}
}
