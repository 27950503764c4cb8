/*
 * Streak state: saves, a state string, a streak count and drop points.
 */
using System;

[Serializable]
public class StreakData
{
    public int saves;

    public string state;

    public int streaks;

    public int dropPoints;
}
