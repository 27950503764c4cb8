/*
 * Sets a TextMeshPro text from a key, looked up in per-language string tables read from a CSV file
 * and formatted with stored arguments. The tables, the current language and a registry of live
 * instances are static and shared by all instances. The first instance to wake while no tables
 * exist loads them and selects English. SetLanguage switches the current table and refreshes every
 * registered instance, while SetKey changes one instance's key and arguments.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class LocalizationHelper : MonoBehaviour
{
    public const int LANG_EN = 1;
    public const int LANG_CH = 2;
    
	private static bool s_inited = false;
    private static Dictionary<int,Dictionary<string,string>> s_tables = null;
    private static int s_currentLanguage = 0;
    private static Dictionary<string,string> s_currentTable = null;

    public string m_textKey = string.Empty;
    public string[] m_textArgs = new string[0];

    private static Dictionary<int,LocalizationHelper> s_objectTable = new Dictionary<int, LocalizationHelper>();
    private static int s_index = 0;
    private TextMeshProUGUI m_textMesh;
    private int m_recordId = 0;

    private static void LoadTable(bool forced = false)
    {
        if(forced || null == s_tables)
        {
            List<List<string>> table = CSV.Read("Data/Localization");

            if(null != table)
            {
                s_tables = new Dictionary<int, Dictionary<string, string>>();
                // Row 0 is a header. Column 0 holds the keys, and each later column becomes a
                // language numbered by its column index, so column 1 is LANG_EN and column 2 is
                // LANG_CH. A key that appears again logs an error and then overwrites the earlier
                // values.
                if(table.Count > 0 && table[0].Count > 1)
                {
                    for(int langIdx = 1; langIdx < table[0].Count; ++langIdx)
                    {
                        s_tables[langIdx] = new Dictionary<string, string>();
                    }

                    for(int rowIdx = 1; rowIdx < table.Count; ++rowIdx)
                    {
                        List<string> row = table[rowIdx];
                        string key = row[0];
                        if(s_tables[LANG_EN].ContainsKey(key))
                        {
                            RiDebug.LogError("Localization key [" + key + "] duplicated.");
                        }

                        for(int langIdx = 1; langIdx < row.Count; ++langIdx)
                        {
                            s_tables[langIdx][key] = row[langIdx];
                        }
                    }
                }
            }
        }
    }

    private static void Register(int id,LocalizationHelper obj)
    {
        s_objectTable.Add(id, obj);
    }

    private static void Unregister(int id)
    {
        s_objectTable.Remove(id);
    }

    public static void SetLanguage(int lang)
    {
        RiDebug.Log("Language try set to ["+lang+"].");

        if(!s_tables.ContainsKey(lang))
        {
            RiDebug.LogError("Unrecognized language code ["+lang+"].");
            return;
        }

        s_currentLanguage = lang;
        s_currentTable = s_tables[s_currentLanguage];

        foreach(KeyValuePair<int,LocalizationHelper> kvp in s_objectTable)
        {
            kvp.Value.Refresh();
        }
    }

    public static int GetLanguage()
    {
        return s_currentLanguage;
    }

    private void Awake()
    {
        if(null == s_tables)
        {
            LoadTable(false);
            SetLanguage(LANG_EN);
        }

        m_textMesh = GetComponent<TextMeshProUGUI>();
        Refresh();
    }

    private void Start()
    {
        // Registration happens in Start, not Awake, so SetLanguage refreshes an instance only
        // after its Start has run. Ids come from an incrementing static counter, so each is unique
        // for the run.
        m_recordId = ++s_index;
        Register(m_recordId,this);
    }

    private void OnDestroy()
    {
        Unregister(m_recordId);
    }

    public void SetKey(string key,params string[] args)
    {
        if(null == s_currentTable)
        {
            return;
        }

        // An unknown key is rejected with an error, and the old key and arguments are kept.
        if(!s_currentTable.ContainsKey(key))
        {
            RiDebug.LogError("Unrecognized key ["+key+"] in language ["+s_currentLanguage+"]");
            return;
        }

        m_textKey = key;
        m_textArgs = args;

        Refresh();
    }

    public void Refresh()
    {
        if(null != m_textMesh)
        {
            string key = string.Empty;
            if(s_currentTable.TryGetValue(m_textKey,out key))
            {
                // The table value is a format string: with args {"5"}, the value "Score {0}"
                // becomes "Score 5". A key missing from the current table leaves the text
                // unchanged.
                m_textMesh.text = string.Format(key,m_textArgs);
            }
        }
    }
}
