/*
 * Orders achievement id strings for sorting. Ids whose reward state is Locked come before all
 * others, and ids in the same group are ordered case-insensitively.
 */
using System.Collections;
using ELNONEX.Utils;

namespace ELNONEX.Tasks
{
public class AchievementComparer : IComparer
{
	public AchievementComparer()
	{

	}

	public int Compare(object a, object b)
	{
		string id_a = (string)a;
		string id_b = (string)b;

		AchievementService services = ELNONEX.Utils.Services.Get<AchievementService>();

		if (services.GetRewardState(id_a) == RB.AchievementService.AchievementService.State.Locked
				&& services.GetRewardState(id_b) != RB.AchievementService.AchievementService.State.Locked)
		{
			return -1;
		}

		if (services.GetRewardState(id_a) != RB.AchievementService.AchievementService.State.Locked
				&& services.GetRewardState(id_b) == RB.AchievementService.AchievementService.State.Locked)
		{
			return 1;
		}
		// Both ids are locked or both are not, so the id text decides.
		return (new CaseInsensitiveComparer()).Compare(id_a, id_b);
	}
}
}
