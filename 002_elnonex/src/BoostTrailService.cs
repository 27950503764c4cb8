using UnityEngine;
using System;
using ri.Data;

/// <summary>
/// Service that handles for boost trail assets.
/// </summary>
public class BoostTrailService
{
    private BoostEffectData[] m_boostTrailList;
    private int[] m_disableBoostIds = { 1000, 1014 };
    private const int m_defaultBoostItemId = 1003; // Energy
    private const string m_defaultBoostSku = "Energy";
    private string[] m_disableBoostSku = { "Lightning", "Yellowbeam", "Topper_test" };

    public BoostTrailService() { }

    public int GetDefaultBoostItemId()
    {
        return m_defaultBoostItemId;
    }

    public string GetDefaultBoostSku()
    {
        return m_defaultBoostSku;
    }

    public void SetData(BoostEffectTable data)
    {
        m_boostTrailList = data.list;
    }

    public BoostEffectData[] GetBoostTrailList()
    {
        return m_boostTrailList;
    }

    public BoostEffectData GetBoostTrailBySku(string sku)
    {
        if (m_boostTrailList != null)
        {
            for (int i = 0; i < m_boostTrailList.Length; i++)
            {
                if (string.Equals(m_boostTrailList[i].id, sku, StringComparison.CurrentCultureIgnoreCase))
                    return m_boostTrailList[i];
            }
        }
        return null;
    }

    public BoostEffectData GetBoostTrailByBoostItemId(int id)
    {
        if (m_boostTrailList != null)
        {
            for (int i = 0; i < m_boostTrailList.Length; i++)
            {
                if (m_boostTrailList[i].boost_item_id == id)
                    return m_boostTrailList[i];
            }
        }
        return null;
    }

    public int GetBoostEffectCount()
    {
        BoostEffectData[] dataList = GetBoostTrailList();
        return dataList.Length;
    }

    public BoostEffectData GetRandomBoostData()
    {
        int randomIndex = UnityEngine.Random.Range(0, m_boostTrailList.Length);
        return m_boostTrailList[randomIndex];
    }

    public bool IsDisableBoostTrail(string name)
    {
        for (int i = 0; i < m_disableBoostSku.Length; i++)
        {
            if (m_disableBoostSku[i] == name)
                return true;
        }

        return false;
    }

    public bool IsDisableBoostTrail(int id)
    {
        for (int i = 0; i < m_disableBoostIds.Length; i++)
        {
            if (m_disableBoostIds[i] == id)
                return true;
        }

        return false;
    }
}
