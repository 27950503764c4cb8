using System;
using System.Collections.Generic;

namespace ELNONEX.RB.Data
{
	/// <summary>
	/// Reel outcomes of the gacha slot machine for each coin prize. A prize tier (coins_500,
	/// coins_1k … coins_200k) holds weighted sets of three reel names; GetRandomSlotsSet picks one
	/// set from a roll of 0 to 9999.
	/// </summary>
	public class SlotSettingService
	{
		[Serializable]
		public class SlotSet
		{
			/// <summary>
			/// Weight out of 10000.
			/// </summary>
			public int probability;
			public string[] slots;
		}

		[Serializable]
		public class Slot
		{
			public SlotSet[] sets;

			/// <summary>
			/// Walks the sets adding up their weights until the roll falls inside one. A roll past
			/// the total weight gives the last set.
			/// </summary>
			public string[] GetRandomSlotsSet(int roll)
			{
				if (sets == null || sets.Length == 0)
				{
					return null;
				}
				int total = 0;
				for (int i = 0; i < sets.Length; i++)
				{
					total += sets[i].probability;
					if (roll < total)
					{
						return sets[i].slots;
					}
				}
				return sets[sets.Length - 1].slots;
			}
		}

		private Dictionary<string, Slot> m_slots = new Dictionary<string, Slot>();

		public void SetSlots(string name, Slot slot)
		{
			m_slots[name] = slot;
		}

		/// <summary>
		/// Takes the sets of one tier as a JSON array. Returns false when the text holds no sets.
		/// </summary>
		public bool SetSlots(string name, string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return false;
			}
			Slot slot = null;
			try
			{
				slot = Tools.Json.FromJson<Slot>("{\"sets\":" + json + "}");
			}
			catch (Exception e)
			{
				RiDebug.LogError("Bad slot data for " + name + ": " + e.Message);
				return false;
			}
			if (slot == null || slot.sets == null || slot.sets.Length == 0)
			{
				return false;
			}
			m_slots[name] = slot;
			return true;
		}

		public Slot GetSlots(string name)
		{
			Slot slot;
			if (m_slots.TryGetValue(name, out slot))
			{
				return slot;
			}
			return null;
		}
	}
}
