/*
 * Keeps a block list that maps each user id to the server epoch time when its block ends, and
 * saves it as JSON in PlayerPrefs. The constructor loads the saved map. AddBlock sets an end time
 * BLOCK_TIME past the current server time, and HasBlock reports whether that end time is still
 * ahead. Expired entries are dropped only when HasBlock meets one or when AddBlock prunes the
 * whole map, and every change rewrites the whole saved string.
 */
using System.Collections.Generic;
using ELNONEX.Networking.Realtime;
using ELNONEX.Utils;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

public class InviteRoomBlockCtrl
{
    private const string INVITE_ROOM_BLOCK_KEY = "INVITE_ROOM_BLOCK_KEY";
    /// <summary>
    /// Added directly to the server epoch time, so it is in that clock's units; GetBlockTime hands
    /// the same value to callers.
    /// </summary>
    private const int BLOCK_TIME = 300000;
   
    /// <summary>
    /// User id mapped to the server epoch time at which its block ends.
    /// </summary>
    private Dictionary<long, long> m_blockDatas = new Dictionary<long, long>();

    public InviteRoomBlockCtrl()
    {
        string saveInfo = PlayerPrefs.GetString(INVITE_ROOM_BLOCK_KEY, string.Empty);

        if(saveInfo == string.Empty){
            return;
        }

        Dictionary<object,object> data = JsonReader.Deserialize<Dictionary<object,object>>(saveInfo);
        long keyResult = 0;
        long valueResult = 0;
        foreach (KeyValuePair<object, object> item in data)
        {
            // Keys arrive as strings. TryParse leaves 0 when parsing fails, so unparsable keys are
            // skipped, and so is a real id of 0.
            long.TryParse((string)item.Key, out keyResult);
            if(keyResult == 0){
                continue;
            }
            valueResult = (long)item.Value;
            m_blockDatas[keyResult] = valueResult;
        }
    }

    public bool HasBlock(long userId)
    {       
        if(!m_blockDatas.ContainsKey(userId))
        {
            return false;
        }

        long now = Services.Get<RTAService>().GetServerEpocTime();
        long blockTime = m_blockDatas[userId];

        // The block lifts at exactly its end time: added at 1000, it ends at 301000, and a check
        // at 301000 returns false.
        if(now >= blockTime)
        {
            m_blockDatas.Remove(userId);   
            SaveData();
            return false;
        }
        
        return true;       
    }

    public void AddBlock(long userId)
    {
        long now = Services.Get<RTAService>().GetServerEpocTime();
        // Calling again for a blocked user overwrites the end time, so the full period starts over
        // rather than adding to the time left.
        m_blockDatas[userId] = now + BLOCK_TIME;
        RemoveUnusedData();
        SaveData();       
    }

    public int GetBlockTime()
    {
        return BLOCK_TIME;
    }

    private void RemoveUnusedData()
    {
        long now = Services.Get<RTAService>().GetServerEpocTime();
        List<long> expiredKeys = new List<long>();
        // Keys are collected first because a Dictionary cannot be changed while it is being
        // enumerated.
        foreach (KeyValuePair<long, long> item in m_blockDatas)
        {
            long blockTime = item.Value;
             if(now >= blockTime)
             {
                 expiredKeys.Add(item.Key);
             }
        }
        foreach (long key in expiredKeys)
        {
            m_blockDatas.Remove(key);
        }
        SaveData();
    }

    private void SaveData()
    {
        PlayerPrefs.SetString(INVITE_ROOM_BLOCK_KEY, JsonWriter.Serialize(m_blockDatas));
    }
}
