/*
 * Holds the server's stadium list and answers questions about it by name, or by id once
 * PostProcess has built m_dataMap. StadiumResDataRoot.CombineServerData reads that map, so
 * PostProcess has to run before it. Entries in the map and in the data array are the same objects,
 * so a change made through one is visible through the other. Lookups by name scan the array in
 * order.
 */
using System.Collections.Generic;

[System.Serializable]
public class StadiumDataRoot
{
    public int code;
    public StadiumData[] data;
	/// <summary>
	/// Stays empty until PostProcess fills it from data, keyed by each entry's id.
	/// </summary>
	public Dictionary<int,StadiumData> m_dataMap = new Dictionary<int, StadiumData>();

    public void PostProcess()
    {
        // Clearing first lets PostProcess run again without failing, although Add still throws if
        // two entries share an id.
        m_dataMap.Clear();
        for(int i=0; i<data.Length; ++i)
        {
			m_dataMap.Add(data[i].id, data[i]);
        }
    }

    /// <summary>
    /// Returns false only if an entry with this exact name has the permission "play" in exactly
    /// that case. An unknown name or null permissions counts as locked, and every entry with the
    /// name is checked.
    /// </summary>
    public bool IsStadiumLocked(string p_arenaName)
    {
        for(int i=0; i<data.Length; ++i)
        {
            if( data[i].name == p_arenaName &&
                data[i].permissions != null)
            {
                for(int j=0; j<data[i].permissions.Length; ++j)
                {
                    if( "play" == data[i].permissions[j])
                        return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns the first entry whose name matches exactly, or null.
    /// </summary>
    public StadiumData GetStadiumData(string p_arenaName)
    {
        for (int i = 0; i < data.Length; ++i)
        {
            if (data[i].name == p_arenaName)
                return data[i];
        }

        return null;
    }
}

[System.Serializable]
public class StadiumData
{
    public int id;
    public string name;
    public string category;
    public string[] permissions;
    public SingleStadiumData data;
    public SingleStadiumTranslatedData translated;
}

[System.Serializable]
public class SingleStadiumData
{
    public int entry_fee;
    public int hard_currency_fee;
    public int winning_cut_percent;
    public int humans_only;
    public int roundTimeInMin;
    public int roundtimeinsecs;
    /// <summary>
    /// The entry fee as a share of the player's coins (below 1).
    /// </summary>
    public float entry_percentage;
    public int unlock_cost;
    public Client_BattleArenas.Tier tier;
    /// <summary>
    /// Seconds a challenge to this arena stays open.
    /// </summary>
    public int match_making_time;
}

[System.Serializable]
public class SingleStadiumTranslatedData
{
}

public class UnlockStadiumDataRoot
{
    public int code;
    public bool data;
}
