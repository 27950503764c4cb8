using System;

namespace ELNONEX.Chest
{
	/// <summary>
	/// One countdown chest slot of the profile's lock_chests: its chest sku, state ("empty",
	/// "locked", "unlocking"), when an unlocking chest opens (unlock_time, ms since the epoch) and
	/// when the chest arrived in the slot (timestamp, ms since the epoch).
	/// </summary>
	[Serializable]
	public class CountdownChestData
	{
		public string sku;

		public string state;

		public long unlock_time;

		public long timestamp;

		/// <summary>
		/// Seconds left until an unlocking chest opens, a second begun counting whole; 0 once the time has passed.
		/// </summary>
		public long GetRemainingTime()
		{
			long remaining = (unlock_time - Timer.EpocTime() + 999) / 1000;
			return remaining > 0 ? remaining : 0;
		}
	}
}
