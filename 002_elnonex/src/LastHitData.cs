/*
 * Records which car transform last touched the ball, when, and the achievement type of that touch.
 * The constructor stamps the current real time, while ReBuild takes an explicit time.
 */
using UnityEngine;
using ELNONEX;

public class LastHitData
{
	public Transform LastHitCar;
	public float LastHitTime;
    public ELNONEX.RB.Data.AchievementSettings.AchievementType HitType;

	public LastHitData(Transform lastHitCar, ELNONEX.RB.Data.AchievementSettings.AchievementType achievementType)
	{
		LastHitCar = lastHitCar;
		LastHitTime = RiTime.RealTime;
        HitType = achievementType;
	}

	public void ReBuild(Transform hitCar, float hitTime, ELNONEX.RB.Data.AchievementSettings.AchievementType achievementType)
	{
		LastHitCar = hitCar;
		LastHitTime = hitTime;
        HitType = achievementType;
	}
}
