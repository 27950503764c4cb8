/*
 * Holds a single integer value under the key facebook.
 */
using System;

namespace ELNONEX.RB.Data
{
	[Serializable]
	public class IncentData
	{
		public int facebook;
	}
}
