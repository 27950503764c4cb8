/*
 * Post-match results: the win flag, the currency and score earned, the point breakdown, and the
 * updated totals and weekly score.
 */
using System;

[Serializable]
public class PostMatchData
{
    public bool matchWon;

    public int currencyFromMatch;

    public int scoreFromMatch;

    public int basePoints;

    public int goalPoints;

    public int diffPoints;

    public int totalCurrency;

    public int totalScore;

    public int weeklyScore;

    public PostMatchData()
    {
    }
}
