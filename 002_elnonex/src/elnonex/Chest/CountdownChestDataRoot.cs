using System;
using ELNONEX.Utils;

namespace ELNONEX.Chest
{
	/// <summary>
	/// The profile's lock_chests: the number of chest slots and the chest in each.
	/// </summary>
	[Serializable]
	public class CountdownChestDataRoot
	{
		public int size;

		public CountdownChestData[] Chests;

		/// <summary>
		/// The slot of the newest chest that arrived after the local player's latest seen chest
		/// timestamp; -1 when there is none.
		/// </summary>
		public int GetNewChestIndex()
		{
			if (Chests == null)
				return -1;

			long latest = Services.Get<PlayerManager>().GetLocalPlayer().LatestChestTimestamp;
			int index = -1;
			for (int i = 0; i < Chests.Length; ++i)
			{
				if (Chests[i] != null && Chests[i].state != "empty" && Chests[i].timestamp > latest)
				{
					latest = Chests[i].timestamp;
					index = i;
				}
			}
			return index;
		}

		/// <summary>
		/// The chest at GetNewChestIndex; null when there is none.
		/// </summary>
		public CountdownChestData GetNewChestData()
		{
			int index = GetNewChestIndex();
			return index == -1 ? null : Chests[index];
		}
	}
}
