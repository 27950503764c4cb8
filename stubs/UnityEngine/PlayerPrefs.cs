// Stand-in for Unity's UnityEngine.PlayerPrefs: keeps values in memory and saves them to a file
// (playerprefs.txt) under Application.persistentDataPath; loaded from there on first use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                        foreach (string line in File.ReadAllLines(FilePath))
                            Parse(line);
                }
                return s_Values;
            }
        }

        // One line a key: kind (i/f/s), tab, base64 key, tab, value (strings base64).
        static void Parse(string line)
        {
            string[] parts = line.Split('\t');
            if (parts.Length != 3)
                return;
            string key = Encoding.UTF8.GetString(Convert.FromBase64String(parts[1]));
            switch (parts[0])
            {
                case "i": s_Values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture); break;
                case "f": s_Values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture); break;
                case "s": s_Values[key] = Encoding.UTF8.GetString(Convert.FromBase64String(parts[2])); break;
            }
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string key = Convert.ToBase64String(Encoding.UTF8.GetBytes(pair.Key));
                if (pair.Value is int i)
                    text.Append("i\t").Append(key).Append('\t').Append(i.ToString(CultureInfo.InvariantCulture)).Append('\n');
                else if (pair.Value is float f)
                    text.Append("f\t").Append(key).Append('\t').Append(f.ToString("R", CultureInfo.InvariantCulture)).Append('\n');
                else
                    text.Append("s\t").Append(key).Append('\t').Append(Convert.ToBase64String(Encoding.UTF8.GetBytes((string)pair.Value))).Append('\n');
            }
            File.WriteAllText(FilePath, text.ToString());
        }

        // Forgets the values held in memory; they are read again from the file on next use.
        internal static void Reload()
        {
            s_Values = null;
        }
    }
}
