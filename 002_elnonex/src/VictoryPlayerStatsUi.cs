using UnityEngine;
using ELNONEX.Networking.Messages;

/// <summary>
/// The post-match stats panel of the victory results: one VictoryFullStatsElements row a player
/// of the blue and the orange team (rows past a team's players are hidden), and the mark of the
/// winning team.
/// </summary>
public class VictoryPlayerStatsUi : MonoBehaviour
{
    [SerializeField]
    private VictoryFullStatsElements[] m_blueTeamRows;

    [SerializeField]
    private VictoryFullStatsElements[] m_orangeTeamRows;

    [SerializeField]
    private GameObject m_blueWinMark;

    [SerializeField]
    private GameObject m_orangeWinMark;

    public void Setup(GamePlayerStats.PlayerData[] p_blueTeam, GamePlayerStats.PlayerData[] p_orangeTeam)
    {
        SetupTeam(m_blueTeamRows, p_blueTeam);
        SetupTeam(m_orangeTeamRows, p_orangeTeam);
    }

    public void SetWinner(bool isBlueWin)
    {
        m_blueWinMark.SetActive(isBlueWin);
        m_orangeWinMark.SetActive(!isBlueWin);
    }

    private void SetupTeam(VictoryFullStatsElements[] rows, GamePlayerStats.PlayerData[] players)
    {
        for (int i = 0; i < rows.Length; i++)
        {
            bool hasPlayer = players != null && i < players.Length;
            rows[i].Root.SetActive(hasPlayer);
            if (!hasPlayer)
            {
                continue;
            }

            GamePlayerStats.PlayerData player = players[i];
            rows[i].NameText.text = player.name;
            rows[i].ScoreText.text = player.score.ToString();
            rows[i].GoalText.text = player.goals.ToString();
            rows[i].AssistText.text = player.assists.ToString();
            rows[i].SaveText.text = player.saves.ToString();
            rows[i].ShotText.text = player.shots.ToString();
            rows[i].DestructText.text = player.destroyOthers.ToString();
        }
    }
}
