/*
 * Wraps a DataObject list of per-type achievement definitions. Lookup by type returns the first
 * entry whose type matches, or null. The repeat query collects every entry whose repeatTypes array
 * is non-empty. Every query reads _dataObj.datas directly, so the constructor argument and its
 * array must not be null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ELNONEX.RB.Data
{
	public class AchievementSettings {

		[System.Serializable]
		public class AchievementData
		{
			public AchievementType type;
			public string message;
			public int l10n_id;
			public string image;
			public int achievementPoint;
			public int xp;

			public AchievementType[] repeatTypes;
			public int repeatCount;

			public bool HasRepeatType()
			{
				return (repeatTypes != null && repeatTypes.Length > 0);
			}
			
			public bool IsRepeatType(AchievementType type)
			{
				// repeatTypes must be non-null here, otherwise this throws; HasRepeatType is the
				// check that guards it.
				for (int i = 0; i < repeatTypes.Length; ++i) {
					if (repeatTypes [i] == type) {
						return true;
					}
				}
				return false;
			}
		}

		[System.Serializable]
		public class DataObject
		{
			public AchievementData[] datas;
		}

		private DataObject _dataObj;

		public AchievementSettings(DataObject data)
		{
			_dataObj = data;

		}

		//GetAchievementData
		public AchievementData GetAchievementData(AchievementType type)
		{
			int count = _dataObj.datas.Length;
			AchievementData result = null;

			for (int i = 0; i < count; i ++)
			{
				result = _dataObj.datas [i];

				// Returns on the first match, so a later entry with the same type is never
				// reached.
				if (result.type == type) {
					return result;
				}
			}

			return null;
		}

		public DataObject GetAchievementData()
		{
			return _dataObj;
		}

		public List<AchievementData> GetRepeatAchievementDatas()
		{
			List<AchievementData> list = new List<AchievementData>();

			AchievementData data = null;

			int count = _dataObj.datas.Length;
			for (int i = 0; i < count; ++i)
			{
				data = _dataObj.datas [i];
				// Entries with a null or empty repeatTypes are left out of the result.
				if (data.HasRepeatType())
				{
					list.Add (data);
				}
			}

			return list;
		}		

		[System.Serializable]
		public enum AchievementType
		{
			NONE,
			DESTRUCTION,
			FIRST_TOUCH,
			CENTER,
			CLEAR,
			SHOT_ON_GOAL,
			SAVE,
			ASSIST,
			AERIAL_HIT,
			FLIP_HIT,
			SIDE_HIT,
			BICYCLE_HIT,
			BASH_IN,
			EPIC_SAVE,
			JUGGLE,
			GOAL,
			BACKWARDS_GOAL,
			AERIAL_GOAL,
			BICYCLE_GOAL,
			LONG_GOAL,
			OVERTIME_GOAL,
			HAT_TRICK,
			DEFENDER,
			FEEDER,
			DESTRUCTOR,
			PARTICIPANT,
			VICTOR,
			MVP,
		}
	}
}
