namespace ri.GameMatch
{
    /// <summary>
    /// Index of the team size of the current scenario, sent with the matchmaking stats request.
    /// </summary>
    public enum ScenarioTeamSizeIndex
    {
        NOW_TEAM_SIZE
    }
}
