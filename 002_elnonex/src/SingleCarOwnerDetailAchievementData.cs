/// <summary>
/// Achievement counters, one int per event name. GetAchievemtByName returns the counter for an
/// exact, case-sensitive name, for ten of them: GOAL, QUICK_MATCH_COINS_WON, VICTOR, MVP,
/// DESTRUCTION, ASSIST, FIRST_TOUCH, SAVE, OVERTIME_GOAL and HAT_TRICK. CENTER, DESTROY,
/// MATCH_FINISHED, MATCH_WON, QUICK_MATCH_PLAYED and QUICK_MATCH_WON have no mapped name, so they
/// read as 0. That is the same result as an unknown or null name, and "goal" in lower case also
/// gives 0.
/// </summary>
[System.Serializable]
public class SingleCarOwnerDetailAchievementData
{
    public int CENTER;

    public int DESTROY;

    public int FIRST_TOUCH;

    public int GOAL;

    public int MATCH_FINISHED;

    public int MATCH_WON;

    public int QUICK_MATCH_COINS_WON;

    public int QUICK_MATCH_PLAYED;

    public int QUICK_MATCH_WON;

    public int MVP;

    public int DESTRUCTION;

    public int ASSIST;

    public int SAVE;

    public int OVERTIME_GOAL;

    public int VICTOR;

    public int HAT_TRICK;

    public SingleCarOwnerDetailAchievementData()
    {
    }

    public int GetAchievemtByName(string name)
    {
        if (name == "GOAL")
        {
            return this.GOAL;
        }
        if (name == "QUICK_MATCH_COINS_WON")
        {
            return this.QUICK_MATCH_COINS_WON;
        }
        if (name == "VICTOR")
        {
            return this.VICTOR;
        }
        if (name == "MVP")
        {
            return this.MVP;
        }
        if (name == "DESTRUCTION")
        {
            return this.DESTRUCTION;
        }
        if (name == "ASSIST")
        {
            return this.ASSIST;
        }
        if (name == "FIRST_TOUCH")
        {
            return this.FIRST_TOUCH;
        }
        if (name == "SAVE")
        {
            return this.SAVE;
        }
        if (name == "OVERTIME_GOAL")
        {
            return this.OVERTIME_GOAL;
        }
        if (name == "HAT_TRICK")
        {
            return this.HAT_TRICK;
        }
        return 0;
    }
}
