[System.Serializable]
public class StadiumResDataRoot
{
    public StadiumResData[] stadiums;

    public StadiumDataRoot m_StadiumDataRoot;

    /// <summary>
    /// Links each local stadium to the server entry with the same id through m_dataMap, which is
    /// empty unless PostProcess has run. A stadium whose id is missing keeps whatever m_serverData
    /// it had before.
    /// </summary>
    public void CombineServerData(StadiumDataRoot p_data)
    {
        m_StadiumDataRoot = p_data;

        for (int i = 0; i < stadiums.Length; ++i)
        {
            if (p_data.m_dataMap.ContainsKey(stadiums[i].id))
                stadiums[i].m_serverData = p_data.m_dataMap[stadiums[i].id];
        }
    }
}

/// <summary>
/// Local display data for one stadium, such as names, images and score values, plus m_serverData,
/// which CombineServerData fills in.
/// </summary>
[System.Serializable]
public class StadiumResData
{
    public int id;
    public string displayName;
    public string arenaName;
    public string arenaShortName;
    public int arenaImageIndex;
    public int aiLevel;
    public string skybox;
    public int score_win;
    public int score_lose;
    public int per_goal_score;
    public int per_goal_diff;
    public string desc;
    public string titleLogo;
    public string backgroundImage;
    public string stadiumImage;
    public string stadiumImageAtlas;

    public StadiumData m_serverData;

    /// <summary>
    /// Unlike StadiumDataRoot.IsStadiumLocked, this lowercases each permission, so "Play" also
    /// unlocks. Without server data or permissions it reports locked.
    /// </summary>
    public bool IsLocked()
    {
		bool result = true;

        if( m_serverData != null &&
            m_serverData.permissions != null)
        {
            for(int i=0; i<m_serverData.permissions.Length; ++i)
            {
                if( "play"  == m_serverData.permissions[i].ToLower())
                {
                    result = false;
                    break;
                }
            }
        }



        return result;
    }

    /// <summary>
    /// Writes "play" into the first slot, replacing whatever was there, and creates a one-slot
    /// array if permissions are null or empty. The StadiumData object is shared with
    /// StadiumDataRoot, so IsStadiumLocked sees the unlock as well.
    /// </summary>
    public void SetUnlock()
    {
        if( m_serverData != null)
        {
            if (m_serverData.permissions == null || m_serverData.permissions.Length == 0)
                m_serverData.permissions = new string[1];

            m_serverData.permissions[0] = "play";
        }
    }

    /// <summary>
    /// The winner takes both entry fees less the arena's cut; 0 without server data.
    /// </summary>
    public int GetReward()
    {
        if (m_serverData == null || m_serverData.data == null)
        {
            return 0;
        }
        // Integer arithmetic truncates the result. A fee of 100 with a 10 percent cut gives
        // 100*2*90/100 = 180, and a fee of 15 with a 7 percent cut gives 2790/100 = 27.
        return m_serverData.data.entry_fee * 2 * (100 - m_serverData.data.winning_cut_percent) / 100;
    }
}
