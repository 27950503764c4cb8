/*
 * Drives one room entry in a join-match list through its UI element component. SetRoomValues
 * stores the room code, fills the labels and the join button's event data, and hides player slots
 * beyond the team size. SetPlayerValues then places each player into the next free slot of the red
 * ("1") or blue ("2") team and records the id, which UpdatePlayerLevel later uses to refresh
 * levels. SetWaittingPlayers and SetAIPlayers fill the remaining slots. AI filling skips slots
 * that hold a positive user id, so it belongs after the real players are set.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

public class JoinMatchItem
{
    /// <summary>
    /// Empty until SetRoomValues runs; GetRoomCode hands it back.
    /// </summary>
    private string m_roomCode = string.Empty;
    private JoinMatchItemElements m_uiElements;
    /// <summary>
    /// User ids in the order SetPlayerValues received them for each team, kept even when the team
    /// had no free slot; UpdatePlayerLevel reads them.
    /// </summary>
    private List<long> redPlayerIdList = new List<long>();
    private List<long> bluePlayerIdList = new List<long>();
    /// <summary>
    /// Next free slot for each team; each index only advances, one step per placed player.
    /// </summary>
    private int blueTeamIndex;
    private int redTeamIndex;
    /// <summary>
    /// Highest slot index, so each team has three slots; the slot loops index up to it directly.
    /// </summary>
    private const int MaxTeamIndex = 2;

    public JoinMatchItem(JoinMatchItemElements elements)
    {
        this.m_uiElements = elements;
    }

    public void DestoryElements()
    {
        if (null != m_uiElements)
        {
            GameObject.Destroy(m_uiElements.gameObject);
        }
    }

    public string GetRoomCode() {
        return m_roomCode;
    }

    public void SetRoomValues(string roomCode, int teamSize, string teamSizeText, string mapName, string matchDuration)
    {
        if (null == m_uiElements) {
            RiDebug.LogError("Missing UI Element");
            return;
        }
        m_roomCode = roomCode;
        if (null != m_uiElements.MatchIdTitle)
        {
            m_uiElements.MatchIdTitle.text = ELNONEX.LocalizationManager.Localize(1064) + " : ";
        }
        if (null != m_uiElements.MatchId)
        {
            m_uiElements.MatchId.text = roomCode;
        }
        if (null != m_uiElements.ButtonJoin) {
            // The room code becomes the button's event data, so a click carries which room to
            // join.
            var btnAction = m_uiElements.ButtonJoin.GetComponent<RIButtonAction>();
            if (null != btnAction) {
                btnAction.EventData = roomCode;
            }
        }
        if (null != m_uiElements.RoomDetail)
        {
            // Joins the three parts with slashes, e.g. "2v2", "Arena", "5 min" gives "2v2 / Arena
            // / 5 min".
            string detailText = string.Format("{0} / {1} / {2}", teamSizeText, mapName, matchDuration);
            m_uiElements.RoomDetail.SetText(detailText);
        }
        ShowTameSlots(teamSize);
    }

    public void SetPlayerValues(string teamType, long userid, string userName, int level)
    {
        JoinMatchPlayer matchPlayer = null;
        if (null == m_uiElements.PlayersRedTeam || null == m_uiElements.PlayersBlueTeam)
        {
            RiDebug.LogError("Missing Join Match player reference");
            return;
        }
        // Team "1" is red and "2" is blue; any other value places nothing, records no id, and
        // SetPlayerValue below ignores the null slot.
        if (teamType.Equals("1"))
        {
            if (redTeamIndex >= 0 && redTeamIndex < m_uiElements.PlayersRedTeam.Length)
            {
                matchPlayer = m_uiElements.PlayersRedTeam[redTeamIndex];
                ++redTeamIndex;
            }
            else
            {
                // Once the index reaches the array length, e.g. a fourth player on a three-slot
                // team, no slot is filled but the id below is still recorded.
                RiDebug.LogError("Too many players in red team!!!");
            }
            redPlayerIdList.Add(userid);
        }
        else if (teamType.Equals("2"))
        {
            if (blueTeamIndex >= 0 && blueTeamIndex < m_uiElements.PlayersBlueTeam.Length)
            {
                matchPlayer = m_uiElements.PlayersBlueTeam[blueTeamIndex];
                ++blueTeamIndex;
            }
            else
            {
                RiDebug.LogError("Too many players in blue team!!!");
            }
            bluePlayerIdList.Add(userid);
        }
        SetPlayerValue(matchPlayer, userid, userName, level);
    }

    /// <summary>
    /// Marks the last waittingNumbers slots as waiting, e.g. for 2 slots 2 and 1, and none for 0; a
    /// count outside 0 to 3 marks all three slots.
    /// </summary>
    public void SetWaittingPlayers(string teamType, int waittingNumbers)
    {
        int startIndex = 0;
        JoinMatchPlayer[] teamJoinmatchPlayer = null;
        // Any value other than "1" selects the blue team here, unlike SetPlayerValues.
        if (teamType.Equals("1"))
        {
            teamJoinmatchPlayer = m_uiElements.PlayersRedTeam;
        }
        else
        {
            teamJoinmatchPlayer = m_uiElements.PlayersBlueTeam;
        }

        if (teamJoinmatchPlayer == null) { return;}

        //Max three players pre team, will make sure every player can get the corresponding 
        //empty slots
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
        // Walks down from the last slot, so waiting markers take the end slots first; startIndex 3
        // skips the loop.
        for (int i = MaxTeamIndex; i >= startIndex; i--)
        {
            if (null != teamJoinmatchPlayer[i])
            {
                // User id 0 leaves the slot open for SetAIPlayers, which only skips ids above 0.
                teamJoinmatchPlayer[i].SetValues(0, ELNONEX.LocalizationManager.Localize(1066), -1);
                teamJoinmatchPlayer[i].SetWaittingImage();
            }
        }
    }

    public void SetAIPlayers(string teamType, int aiNumbers)
    {
        int startIndex = 0;
        JoinMatchPlayer[] teamJoinmatchPlayer = null;
        if (teamType.Equals("1"))
        {
            teamJoinmatchPlayer = m_uiElements.PlayersRedTeam;
        }
        else
        {
            teamJoinmatchPlayer = m_uiElements.PlayersBlueTeam;
        }

        if (teamJoinmatchPlayer == null) { return; }

        // Fills open slots from the front until aiNumbers is used up, e.g. ids 55, 0, 0 with one
        // AI turns only the middle slot into AI.
        for (int i = 0; i < teamJoinmatchPlayer.Length; i++)
        {
			if( aiNumbers <= 0)
			{
				break;
			}

			if (null != teamJoinmatchPlayer[i])
            {
				if (teamJoinmatchPlayer[i].GetUserId() > 0)
				{
					continue;
				}
                teamJoinmatchPlayer[i].SetValues(0, "AI", -1);
                teamJoinmatchPlayer[i].SetAIImage();
				aiNumbers --;
            }
        }
    }

    public void UpdatePlayerLevel(Dictionary<long, int> levelsData)
    {
        // Only ids recorded by SetPlayerValues and present in levelsData are refreshed; other
        // entries in levelsData are ignored.
        for (int i = 0; i < redPlayerIdList.Count; i++)
        {
            long userid = redPlayerIdList[i];
            if (levelsData.ContainsKey(userid))
            {
                UpdatePlayerLevel(userid, levelsData[userid], m_uiElements.PlayersRedTeam);
            }
        }
        for (int j = 0; j < bluePlayerIdList.Count; j++)
        {
            long userid = bluePlayerIdList[j];
            if (levelsData.ContainsKey(userid))
            {
                UpdatePlayerLevel(userid, levelsData[userid], m_uiElements.PlayersBlueTeam);
            }
        }
    }

    private void UpdatePlayerLevel(long userid, int level, JoinMatchPlayer[] matchPlayers)
    {
        if (null != m_uiElements.PlayersRedTeam)
        {
            // Every slot with a matching user id gets the level, not just the first.
            for (int i = 0; i < matchPlayers.Length; i++)
            {
                if (null != matchPlayers[i] && matchPlayers[i].GetUserId() == userid)
                {
                    matchPlayers[i].SetLevelText(level);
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

    private void ShowTameSlots(int teamSize)
    {
        int startIndex = 0;
        // teamSize 1, 2 and 3 give startIndex 0, 1 and 2; any other value keeps 0 and behaves like
        // 1.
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
        // Hides slots above startIndex in both teams, e.g. teamSize 2 hides only slot 2 and
        // teamSize 3 hides none; no slot is reactivated here.
        for (int i = MaxTeamIndex; i > startIndex; i--)
        {
            m_uiElements.PlayersRedTeam[i].PlayerObject.SetActive(false);
            m_uiElements.PlayersBlueTeam[i].PlayerObject.SetActive(false);
        }
    }
}
