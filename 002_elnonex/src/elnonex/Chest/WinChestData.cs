using System;

namespace ELNONEX.Chest
{
	/// <summary>
	/// The lobby's win-count chest: its sku, slot position, state ("locked", "unlocking", "open"),
	/// wins counted towards it and the local time a locked chest starts counting again.
	/// </summary>
	public class WinChestData
	{
		public string sku;

		public int position;

		public string state;

		public int curWin;

		public int maxWin;

		public DateTime unlockaAt;

		/// <summary>
		/// Seconds left until unlockaAt; 0 once it has passed.
		/// </summary>
		public long GetRemainingTime()
		{
			long remaining = (long)(unlockaAt - DateTime.Now).TotalSeconds;
			return remaining > 0 ? remaining : 0;
		}
	}
}
