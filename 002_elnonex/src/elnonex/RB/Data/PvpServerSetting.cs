/*
 * Holds a DebugMode flag and a RetryCount that starts at 3.
 */
namespace ELNONEX.RB.Data
{
	[System.Serializable]
	public class PvpServerSetting 
    {
		public bool DebugMode;
		public int RetryCount = 3;
	}
}
