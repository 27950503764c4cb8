/*
 * Referral reward data giving separate coins and bills amounts for the referred side and the
 * referrer side, using two classes with the same shape.
 */
namespace ELNONEX.RB.Data
{
	[System.Serializable]
    public class ReferralRewardDataRoot
    {
        public ReferredData referred;
        public ReferrerData referrer;
	}

	[System.Serializable]
	public class ReferredData
	{
		public int coins;
		public int bills;
	}

	[System.Serializable]
	public class ReferrerData
	{
		public int coins;
		public int bills;
	}
}
