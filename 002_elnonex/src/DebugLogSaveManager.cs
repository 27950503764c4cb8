/*
 * Buffers the messages Unity reports through Application.logMessageReceived and writes them to a
 * timestamped text file in a Debug folder under the persistent data path. OnEnable subscribes
 * HandleLog and fixes the file path. HandleLog only queues entries. SaveLog turns the queue into
 * text through GetLog, which empties it, so each save writes only the entries that arrived since
 * the previous save. Saves happen when the app pauses or quits, or when SaveLog is called
 * directly, and they rely on OnEnable having set the path first.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class DebugLogSaveManager : MonoBehaviour
{
    /// <summary>
    /// Marked serializable so JsonUtility.ToJson in GetLog writes its three public fields as one
    /// JSON object.
    /// </summary>
    [System.Serializable]
    public class DebugData
    {
        public string logString, stackTrace;
        public LogType type;
        public DebugData(string logString, string stackTrace, LogType type)
        {
            this.logString = logString;
            this.stackTrace = stackTrace;
            this.type = type;
        }
    }

    string m_fileRoot;
    string m_fileName;
    string m_filePath;

    /// <summary>
    /// Appended after every entry, including the last, so a reader splits the file on this marker
    /// rather than on newlines.
    /// </summary>
    const string SPLIT_TEXT = "sdf$werfds";

    List<DebugData> m_debugDatas = new List<DebugData>();
    StringBuilder m_stringBuilder = new StringBuilder();

    void OnEnable()
    {
        Application.logMessageReceived += HandleLog;

        // determine file root, name and full path
        m_fileRoot = Application.persistentDataPath + "/Debug";
        // The timestamp has one-second resolution and is taken again on each OnEnable, so
        // re-enabling within the same second reuses the name and later saves append to that file.
        m_fileName = "/" + System.DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_DebugLog.txt";
        m_filePath = m_fileRoot + m_fileName;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        // The stack trace is the one Unity passes in with the message.
        m_debugDatas.Add(new DebugData(logString, stackTrace, type));
    }

    public void SaveLog()
    {
        // determine file root
        if (!Directory.Exists(m_fileRoot))
        {
            Directory.CreateDirectory(m_fileRoot);
        }

        // create new file or append
        if (File.Exists(m_fileRoot + m_fileName))
        {
            // Appending keeps the output of earlier saves in the file, and both branches drain the
            // buffer through GetLog.
            File.AppendAllText(m_filePath, GetLog());
        }
        else
        {
            File.WriteAllText(m_filePath, GetLog());
        }
    }

    string GetLog()
    {
        // Setting Length to zero reuses the single builder instead of allocating a new one on each
        // save.
        m_stringBuilder.Length = 0; // reset
        // loop and append
        for(int i = 0; i < m_debugDatas.Count; ++i)
        {
            // transfer to json data
            string jsonData = JsonUtility.ToJson(m_debugDatas[i]);
            // Append Data
            m_stringBuilder.Append(jsonData + SPLIT_TEXT);
        }
        // clear log
        m_debugDatas.Clear();

        // The list was cleared above, so a second call with no new log entries returns an empty
        // string and the file stays unchanged.
        return m_stringBuilder.ToString();
    }

    void OnApplicationPause(bool pause)
    {
        // Saves only when the app is paused, not when it resumes.
        if (pause)
        {
            SaveLog();
        }
    }

    void OnApplicationQuit()
    {
        SaveLog();
    }
}
