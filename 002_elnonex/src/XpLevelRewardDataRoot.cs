/// <summary>
/// Per-level reward rows with coins, bills and parts, plus the referrer's coins and bills.
/// </summary>
[System.Serializable]
public class XpLevelRewardDataRoot
{
	public XpLevelRewardData[] levels;
}

[System.Serializable]
public class XpLevelRewardData
{
	public int level;
	public int coins;
	public int bills;
	public int parts;
	public int referrer_coins;
	public int referrer_bills;

	public XpLevelRewardData()
	{
		
	}

	/// <summary>
	/// Sets only coins, bills and parts, leaving level and both referrer amounts at 0.
	/// </summary>
	public XpLevelRewardData(int coin, int bill, int part)
	{
		this.coins = coin;
		this.bills = bill;
		this.parts = part;
	}
}
