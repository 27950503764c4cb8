/*
 * One settings row per mini game, covering entry fee, system fee percentage, timing, scoring, AI
 * level range and bonus values, grouped in MiniGameSettings.
 */
namespace ELNONEX.RB.Data
{
	[System.Serializable]
	public class MiniGameSettings 
	{
		public MiniGameSettingData[] datas;
	}
		
	[System.Serializable]
	public class MiniGameSettingData 
	{
		/// <summary>
		/// Starts as an empty string rather than null.
		/// </summary>
		public string ID = string.Empty;

		public int GameNameLocalID;
		public int EntryFee;
		public int SystemFeePercent;
		public int GameTime;
		public int HitBallScore;
		public int HitNodeScore;

		public int ResetBoostNodeTime;
		public float ResetBallTime;
		public int AI_minLevel;
		public int AI_maxLevel;

		public int BonusResetBallTime;
		public int BonusTime;
		public int BonusScore;
	}
}
