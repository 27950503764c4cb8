/*
 * Locked-chest settings: size bounds, the expansion cost and its currency, and the per-minute cost
 * of an instant unlock.
 */
using System;

namespace ELNONEX.Chest
{
	[Serializable]
	public class LockedChestsSettingsData
	{
		public int min_size;

		public int max_size;

		public int expand_cost;

		public string expand_cost_currency;

		public float instant_unlock_cost_per_minute;
	}
}
