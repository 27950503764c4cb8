/*
 * Collects debug log lines per key while recording is on, and writes each key's lines to its own
 * text file when recording stops. Init subscribes to two game events: one registers a key, the
 * other appends a line under a key. Recording is toggled by SetStartLog or by the T and Y keys,
 * and Save runs on each stop. Lines stay in memory after saving, so every later save writes them
 * again.
 */
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Utils;
using System.IO;
using UnityEngine;

/// <summary>
/// 用來收集Debug的Log檔,設定Start開始紀錄，到設定Start到false時，他才會開始存檔
/// </summary>
public class BulletVehicleDebugCollect : MonoBehaviour
{
    private bool StartLog = false;
    private GameEventListener eventListener;

    //這個變數是用email當Key，log紀錄陣列為值，存下log檔
    private Dictionary<string, List<string>> m_DebugMaps = new Dictionary<string, List<string>>();

    public void Init()
    {
        eventListener = new GameEventListener();
        eventListener.ListenForEvent(EGameEvents.Bullet_DebugCollect_AddDebugKey, HandleAddDebugKey);
        eventListener.ListenForEvent(EGameEvents.Bullet_DebugCollect_AddLog, HandleAddLog);
    }

    private EventResult HandleAddDebugKey(object eventData)
    {
        AddDebugKey((string)eventData);
        return null;
    }

    private EventResult HandleAddLog(object eventData)
    {
        GameEventTypes.DebugCollect data = (GameEventTypes.DebugCollect)eventData;
        AddLog(data.key, data.log);
        return null;
    }

    /// <summary>
    /// 新增Log的紀錄KEY。
    /// </summary>
    /// <param name="key"></param>
    public void AddDebugKey(string key)
    {
        // Assigning a new list resets any lines already held for a repeated key.
        m_DebugMaps[key] = new List<string>();
    }

    private void AddLog(string key, string log)
    {
        // Lines sent while not recording are dropped, as are lines for keys that were never
        // registered.
        if (StartLog == false)
        {
            return;
        }
        if (m_DebugMaps.ContainsKey(key) == false)
        {
            RiDebug.LogError(string.Format("no this Key = {0} in Debug map", key));
            return;
        }
        m_DebugMaps[key].Add(log);
    }

    private void Save()
    {
        foreach (var log in m_DebugMaps)
        {
            // The file name is the key plus .txt, relative to the working directory; an existing
            // file is overwritten.
            using (StreamWriter outputFile = new StreamWriter(string.Format("{0}.txt", log.Key)))
            {
                for (int i = 0; i <  log.Value.Count; ++i)
                {
                    outputFile.WriteLine(log.Value[i]);
                }
                outputFile.Close();
            }            
        }
        RiDebug.Log("Save debug file finish");
    }

    /// <summary>
    ///  這個值由Update裡的Start和Stop來控制。
    ///  當Start設定為false時，會開始寫檔。
    ///  否則就會繼續紀錄。 
    ///  沒有寫檔之前，資料會一直存在。
    /// </summary>
    /// <param name="start"></param>
    public void SetStartLog(bool start)
    {   
        StartLog = start;
        if (start == false)
        {
            Save();
        }
    }

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.T))
        {
            StartLog = true;
        }
        if (Input.GetKeyDown(KeyCode.Y))
        {
            StartLog = false;
            Save();
        }
    }
}
