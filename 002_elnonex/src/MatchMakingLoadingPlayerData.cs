/// <summary>
/// Holds one player's entry for the matchmaking loading screen: user ID, display name, car ID,
/// topper and wheel SKUs, and team. The constructor copies each argument into its matching public
/// field unchanged.
/// </summary>
public class MatchMakingLoadingPlayerData
{
    public int UserID;
    public string PlayerName;
    public int SelectCarId;
    public string SelectedTopperSku;
    public string SelectedWheelSku;
    public ri.MainGame.TeamType Team;

    public MatchMakingLoadingPlayerData(int userID, string playerName, int selectCarId, string selectedTopperSku, string selectedWheelSku, ri.MainGame.TeamType team)
    {
        UserID = userID;
        PlayerName = playerName;
        SelectCarId = selectCarId;
        SelectedTopperSku = selectedTopperSku;
        SelectedWheelSku = selectedWheelSku;
        Team = team;
    }
}
