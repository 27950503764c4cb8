using UnityEngine;
using System;

/// <summary>
/// Object that contains datas from json file.
/// </summary>
[System.Serializable]
public class FlipTrailTable
{
    public FlipTrailData[] list;
}

/// <summary>
/// Entry that contains flip trail details.
/// </summary>
[Serializable]
public class FlipTrailData
{
    public string id;
    public string bundleName;
    public string resPath;
}

public class FlipTrailService
{
    private FlipTrailData[] m_flipTrailList;


    public FlipTrailService() { }

    public void SetData(FlipTrailTable data)
    {
        m_flipTrailList = data.list;
    }

    public FlipTrailData[] GetFlipTrailList()
    {
        return m_flipTrailList;
    }

    public int GetBoostEffectCount()
    {
        FlipTrailData[] dataList = GetFlipTrailList();
        return dataList.Length;
    }

    public FlipTrailData GetRandomFlipTrailData()
    {
        int randomIndex = UnityEngine.Random.Range(0, m_flipTrailList.Length);
        return m_flipTrailList[randomIndex];
    }
}
