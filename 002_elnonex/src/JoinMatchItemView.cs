/*
 * Fills one row of a join-match list with the room code, room details and up to three player slots
 * each for a red and a blue team. SetRoomValues sets the texts, gives the join button the room
 * code as its event data and hides slots beyond the team size. SetPlayerValues fills slots from
 * the front in call order, SetWaittingPlayers marks slots from the back as waiting, and
 * SetAIPlayers puts AI into the first slots without a positive user id. The ids recorded by
 * SetPlayerValues let UpdatePlayerLevel refresh level text later.
 */
using ELNONEX;
using ELNONEX.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JoinMatchItemView : MonoBehaviour
{
    [SerializeField]
    private LayoutElement m_layoutElement;
    [SerializeField]
    private Text m_matchIdTitle;
    [SerializeField]
    private Text m_matchId;
    [SerializeField]
    private Text m_roomDetail;
    [SerializeField]
    private Button m_buttonJoin;
    [SerializeField]
    private JoinMatchPlayer[] m_playersBlueTeam;
    [SerializeField]
    private JoinMatchPlayer[] m_playersRedTeam;

    /// <summary>
    /// Next free slot for each team. SetPlayerValues increments these, and nothing here resets
    /// them.
    /// </summary>
    private int blueTeamIndex;
    private int redTeamIndex;
    /// <summary>
    /// Highest slot index. The loops that use it read slots 0 to 2 of each team array.
    /// </summary>
    private const int MaxTeamIndex = 2;
    private string m_roomCode = string.Empty;

    /// <summary>
    /// Ids in the order SetPlayerValues received them, kept so UpdatePlayerLevel knows which team
    /// array to search.
    /// </summary>
    private List<long> redPlayerIdList = new List<long>();
    private List<long> bluePlayerIdList = new List<long>();

    public void Destory()
    {       
        Destroy(gameObject);
    }

    public string GetRoomCode()
    {
        return m_roomCode;
    }

    public void SetRoomValues(string roomCode, int teamSize, string teamSizeText, string mapName, string matchDuration)
    {
        m_roomCode = roomCode;
        if (null != m_matchIdTitle)
        {
            m_matchIdTitle.text = ELNONEX.LocalizationManager.Localize(1064) + " : ";
        }
        if (null != m_matchId)
        {
            m_matchId.text = roomCode;
        }
        if (null != m_buttonJoin)
        {
            var buttonAction = m_buttonJoin.GetComponent<RIButtonAction>();
            if (null != buttonAction)
            {
                // Clicking the join button sends its UI event with this room code as the data.
                buttonAction.EventData = roomCode;
            }                    
        }
        if(null != m_roomDetail)
        {
            var text = string.Format("{0} / {1} / {2}", teamSizeText, mapName, matchDuration);
            m_roomDetail.text = text;
        }

        ShowTameSlots(teamSize);
    }

    public void SetPlayerValues(string teamType, long userid, string userName, int level)
    {
        JoinMatchPlayer matchPlayer = null;
        if (null == m_playersRedTeam || null == m_playersBlueTeam)
        {
            RiDebug.LogError("Missing Join Match player reference");
            return;
        }

        // "1" is red and "2" is blue. Any other value fills no slot and records no id.
        if (teamType.Equals("1"))
        {
            if (redTeamIndex >= 0 && redTeamIndex < m_playersRedTeam.Length)
            {
                matchPlayer = m_playersRedTeam[redTeamIndex];
                redTeamIndex++;
            }
            else
            {
                RiDebug.LogError("Too many players in red team!!!");
            }

            // The id is recorded even when the team is full, while matchPlayer stays null and
            // SetPlayerValue ignores it.
            redPlayerIdList.Add(userid);
        }
        else if (teamType.Equals("2"))
        {
            if (blueTeamIndex >= 0 && blueTeamIndex < m_playersBlueTeam.Length)
            {
                matchPlayer = m_playersBlueTeam[blueTeamIndex];
                blueTeamIndex++;
            }
            else
            {
                RiDebug.LogError("Too many players in blue team!!!");
            }

            bluePlayerIdList.Add(userid);
        }
        SetPlayerValue(matchPlayer, userid, userName, level);
    }

    public void SetWaittingPlayers(string teamType, int waittingNumbers)
    {
        int startIndex = 0;
        JoinMatchPlayer[] matchPlayers = null;

        // Any value other than "1" selects the blue team here.
        if (teamType.Equals("1"))
        {
            matchPlayers = m_playersRedTeam;
        }
        else
        {
            matchPlayers = m_playersBlueTeam;
        }

        if (null == matchPlayers)
        {
            return;
        }

        // A count of 3 marks slots 0 to 2, 2 marks slots 1 to 2, 1 marks slot 2 only, and 0 marks
        // none. Any other count starts at 0 and marks all three.
        switch (waittingNumbers)
        {
            case 0:
                startIndex = MaxTeamIndex + 1;
                break;
            case 3:
                startIndex = 0;
                break;
            case 2:
                startIndex = 1;
                break;
            case 1:
                startIndex = 2;
                break;
        }

        // Counts down from the last slot, so waiting slots sit at the end of the team. With
        // startIndex 3 the loop never runs.
        for (int i = MaxTeamIndex; i >= startIndex; i--)
        {
            if (null != matchPlayers[i])
            {
                // User id 0 and level -1 leave the slot with no owner and a blank level, so
                // SetAIPlayers may later fill it with AI.
                matchPlayers[i].SetValues(0, ELNONEX.LocalizationManager.Localize(1066), -1);
                matchPlayers[i].SetWaittingImage();
            }
        }
    }

    public void SetAIPlayers(string teamType, int aiNumbers)
    {
        JoinMatchPlayer[] matchPlayers = null;
        if (teamType.Equals("1"))
        {
            matchPlayers = m_playersRedTeam;
        }
        else
        {
            matchPlayers = m_playersBlueTeam;
        }

        if (null == matchPlayers)
        {
            return;
        }

        // Example: slots holding user 42, waiting, waiting, with aiNumbers 1, make slot 1 AI and
        // leave slot 2 waiting.
        for (int i = 0; i < matchPlayers.Length; i++)
        {
            if (aiNumbers <= 0)
            {
                break;
            }

            if (null != matchPlayers[i])
            {
                // Slots that already hold a real player are skipped, and they do not use up an AI.
                if (matchPlayers[i].GetUserId() > 0)
                {
                    continue;
                }

                matchPlayers[i].SetValues(0, "AI", -1);
                matchPlayers[i].SetAIImage();
                aiNumbers--;
            }
        }
    }

    public void UpdatePlayerLevel(Dictionary<long, int> levelsData)
    {
        for(int i = 0; i < redPlayerIdList.Count; i++)
        {
            var userId = redPlayerIdList[i];
            if(levelsData.ContainsKey(userId))
            {
                UpdatePlayerLevel(userId, levelsData[userId], m_playersRedTeam);
            }
        }

        for (int i = 0; i < bluePlayerIdList.Count; i++)
        {
            var userId = bluePlayerIdList[i];
            if (levelsData.ContainsKey(userId))
            {
                UpdatePlayerLevel(userId, levelsData[userId], m_playersBlueTeam);
            }
        }
    }

    /// <summary>
    /// Sets the level text on every slot in the given array whose user id matches.
    /// </summary>
    private void UpdatePlayerLevel(long userid, int level, JoinMatchPlayer[] matchPlayers)
    {
        if (null != m_playersRedTeam)
        {
            for (int i = 0; i < matchPlayers.Length; i++)
            {
                if (null != matchPlayers[i])
                {
                    if (matchPlayers[i].GetUserId() == userid)
                    {
                        matchPlayers[i].SetLevelText(level);
                    }                    
                }
            }
        }
    }

    private void SetPlayerValue(JoinMatchPlayer matchPlayer, long userid, string userName, int level)
    {
        if (null == matchPlayer)
        {
            return;
        }

        matchPlayer.SetValues(userid, userName, level);
    }

    /// <summary>
    /// teamSize 1 hides slots 2 and 1, 2 hides slot 2 only, and 3 hides none. Any other size keeps
    /// startIndex 0 and hides slots 1 and 2.
    /// </summary>
    private void ShowTameSlots(int teamSize)
    {
        var startIndex = 0;
        switch (teamSize)
        {
            case 1:
                startIndex = 0;
                break;
            case 2:
                startIndex = 1;
                break;
            case 3:
                startIndex = 2;
                break;
        }

        for (int i = MaxTeamIndex; i > startIndex; i--)
        {
               m_playersRedTeam[i].PlayerObject.SetActive(false);
               m_playersBlueTeam[i].PlayerObject.SetActive(false);
        }
    }
}
