using System;
using System.Collections.Generic;
using System.IO;

namespace ELNONEX
{
    /// <summary>
    /// Looks texts up by key in the loaded language file. The file is plain text, one
    /// "key=value" a line (a line starting with # is a comment, "\n" in a value is a line break);
    /// a number key is looked up by its digits. A key the file does not hold gives the key itself.
    /// </summary>
    public static class LocalizationManager
    {
        public enum State
        {
            NotLoaded,
            Loading,
            Loaded,
            Failed
        }

        public const string HARD_CURRENCY = "HARD_CURRENCY";
        public const string SOFT_CURRENCY = "SOFT_CURRENCY";
        public const string PURCHASE_SUCCESS = "PURCHASE_SUCCESS";
        public const string PURCHASE_SUCCESS_MSG = "PURCHASE_SUCCESS_MSG";
        public const string SHOP_HUD_CONFIRM_POPUP_TITLE = "SHOP_HUD_CONFIRM_POPUP_TITLE";
        public const string SHOP_HUD_CONFIRM_POPUP_BODY = "SHOP_HUD_CONFIRM_POPUP_BODY";
        public const string SHOP_HUD_UNAVAILABLE_POPUP_TITLE = "SHOP_HUD_UNAVAILABLE_POPUP_TITLE";
        public const string TERM_SHOP_EXCHANGE_TITLE = "TERM_SHOP_EXCHANGE_TITLE";
        public const string TERM_SHOP_EXCHANGE_DESCRIPTION = "TERM_SHOP_EXCHANGE_DESCRIPTION";
        public const string TERM_SHOP_PURCHASE_TITLE = "TERM_SHOP_PURCHASE_TITLE";
        public const string TERM_SHOP_PURCHASE_DESCRIPTION = "TERM_SHOP_PURCHASE_DESCRIPTION";
        public const string TERM_SHOP_PURCHASE_MSG = "TERM_SHOP_PURCHASE_MSG";

        /// <summary>
        /// Where load messages go; null keeps them silent.
        /// </summary>
        public static Action<object> LogFunction;

        private static Dictionary<string, string> m_texts = new Dictionary<string, string>();
        private static State m_state = State.NotLoaded;
        private static string m_path;
        private static Action m_onLoaded;

        public static State getState()
        {
            return m_state;
        }

        /// <summary>
        /// Starts loading the language file at the path; Update reads it and then calls onLoaded.
        /// </summary>
        public static void StartLoad(string path, Action onLoaded = null)
        {
            m_path = path;
            m_onLoaded = onLoaded;
            m_state = State.Loading;
        }

        /// <summary>
        /// Loads the language's file from the "localization" asset bundle (a TextAsset named for
        /// the language); the texts loaded before stay when the bundle holds none.
        /// </summary>
        public static void StartLoadFromBundle(string language)
        {
            UnityEngine.TextAsset textAsset = null;
            if (ELNONEX.Utils.Services.Has<ResourceManager>())
            {
                textAsset = ELNONEX.Utils.Services.Get<ResourceManager>().Load("Localization/" + language, "localization") as UnityEngine.TextAsset;
            }

            if (textAsset == null || string.IsNullOrEmpty(textAsset.text))
            {
                Log("Localization: no bundle text for " + language);
                return;
            }

            Parse(textAsset.text);
            m_state = State.Loaded;
        }

        public static void Update()
        {
            if (m_state != State.Loading)
            {
                return;
            }

            if (!File.Exists(m_path))
            {
                Log("Localization: file not found " + m_path);
                m_state = State.Failed;
                return;
            }

            Parse(File.ReadAllText(m_path));
            m_state = State.Loaded;
            Log("Localization: loaded " + m_path);

            Action onLoaded = m_onLoaded;
            m_onLoaded = null;
            if (onLoaded != null)
            {
                onLoaded();
            }
        }

        public static string Localize(string key)
        {
            string text;
            if (key != null && m_texts.TryGetValue(key, out text))
            {
                return text;
            }
            return key;
        }

        public static string Localize(int id)
        {
            return Localize(id.ToString());
        }

        public static string Localize(int id, params object[] args)
        {
            return args.Length == 0 ? Localize(id) : string.Format(Localize(id), args);
        }

        public static string Localize(Enum key)
        {
            return Localize(key.ToString());
        }

        public static string LocalizeFormat(string key, params object[] args)
        {
            return string.Format(Localize(key), args);
        }

        public static string LocalizeFormat(int id, params object[] args)
        {
            return string.Format(Localize(id), args);
        }

        private static void Parse(string content)
        {
            m_texts.Clear();
            string[] lines = content.Split('\n');
            for (int i = 0; i < lines.Length; ++i)
            {
                string line = lines[i].TrimEnd('\r');
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }

                int separator = line.IndexOf('=');
                if (separator <= 0)
                {
                    continue;
                }

                m_texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Replace("\\n", "\n");
            }
        }

        private static void Log(string message)
        {
            if (LogFunction != null)
            {
                LogFunction(message);
            }
        }
    }
}
