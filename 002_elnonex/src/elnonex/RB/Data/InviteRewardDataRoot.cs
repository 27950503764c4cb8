/*
 * The invite reward amount with the daily friend limit and its bonus.
 */
using System;

namespace ELNONEX.RB.Data
{
	[Serializable]
	public class InviteRewardDataRoot
	{
		public int invite_reward;

		public int daily_friend_limit;

		public int daily_friend_limit_bonus;
	}
}
