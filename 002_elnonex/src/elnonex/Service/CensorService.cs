using UnityEngine;

namespace ELNONEX.Service
{
    /// <summary>
    /// Masks banned words in chat text with the Censor built from the word lists in the resources
    /// folder (one lowercase word a line). Missing lists leave every text as it is.
    /// </summary>
    public class CensorService
    {
        private const string CENSOR_WORDS_PATH = "Data/CensorWords";
        private const string CHINESE_CENSOR_WORDS_PATH = "Data/ChineseCensorWords";

        private Censor m_censor;

        public void SetupCensor()
        {
            string censorText = LoadText(CENSOR_WORDS_PATH);
            string chineseCensorText = LoadText(CHINESE_CENSOR_WORDS_PATH);
            m_censor = new Censor(ref censorText, ref chineseCensorText);
        }

        /// <summary>
        /// Before SetupCensor has run the text comes back unchanged.
        /// </summary>
        public string CensorText(ref string text)
        {
            if (m_censor == null)
            {
                return text;
            }
            return m_censor.CensorText(ref text);
        }

        private static string LoadText(string path)
        {
            TextAsset asset = Resources.Load<TextAsset>(path);
            return asset != null ? asset.text : string.Empty;
        }
    }
}
