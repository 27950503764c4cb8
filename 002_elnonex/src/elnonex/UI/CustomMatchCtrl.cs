/*
 * Builds the custom match settings panel from a prefab. Create instantiates the panel, wraps each
 * option list from the custom-match settings in a LoopIndexer, and wires the option buttons. Each
 * click advances that option's indexer and writes the current value into the button's "Text"
 * child. The indexers are the only state, so the chosen values live there and not in the labels,
 * which change only on a click.
 */
using ELNONEX.RB.Data;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ELNONEX.UI
{
    /// <summary>
    /// 自訂對戰的設定
    /// </summary>
    public class CustomMatchCtrl
    {
        private GameObject m_root;
        private LoopIndexer<int> m_teamSizeIndexer;
        private LoopIndexer<int> m_aiLevelIndexer;
        private LoopIndexer<int> m_roundTimeIndexer;
        private LoopIndexer<string> m_skyboxIndexer;

        public CustomMatchCtrl()
        {
        }

        public GameObject Create(MatchSettings.Setting setting, MatchSettings.CustomMatch customMatchSetting)
        {
            // When nothing is instantiated, null is returned and no indexers or buttons are set
            // up.
            m_root = Object.Instantiate(Services.Get<ResourceManager>().Load("Assets/Bundles/UIPrefabs/Lobby/CustomMatch.prefab", "ui_prefabs")) as GameObject;
            if (m_root != null)
            {
                m_teamSizeIndexer = new LoopIndexer<int>(customMatchSetting.teamSizes);
                m_aiLevelIndexer = new LoopIndexer<int>(customMatchSetting.aiLevels);
                m_roundTimeIndexer = new LoopIndexer<int>(customMatchSetting.roundTimes);
                m_skyboxIndexer = new LoopIndexer<string>(customMatchSetting.skyboxs);
                
                // Passes m_root, and SetButtonClickCallback also searches m_root, so m_root must
                // be assigned before this call.
                SetupMatchGameObj(m_root, setting);
            }
            
            return m_root;
        }

        private void SetupMatchGameObj(GameObject gameObj, MatchSettings.Setting setting)
        {
            var title = GameObjectUtils.FindChildByPath(gameObj, "TextTitle");
            title.GetComponent<Text>().text = setting.displayName;

            // Paths are relative to the panel root. A missing button only logs a warning, and that
            // option then cannot be changed.
            SetButtonClickCallback("Properties/TeamSize/Button", OnTeamSizeClicked);
            SetButtonClickCallback("Properties/AILevel/Button", OnAILevelClicked);
            SetButtonClickCallback("Properties/RoundTime/Button", OnRoundTimeClicked);
            SetButtonClickCallback("Properties/Skybox/Button", OnSkyboxClicked);
            SetButtonClickCallback("ButtonEnter", OnEnterClicked);
        }

        private void SetButtonClickCallback(string buttonPath, UIEventListener.GameObjectDelegate callback)
        {
            GameObject button = GameObjectUtils.FindChildByPath(m_root, buttonPath);
            if(button != null)
            {
                UIEventListener.Get(button).onClickGameObject = callback;
            }
            else
            {
                RiDebug.LogWarning("Button Not Found! buttonPath=" + buttonPath);
            }
            return;
        }

        private void OnTeamSizeClicked(GameObject sender)
        {
            // The indexer is advanced before its value is read, so the label shows the value after
            // the move.
            m_teamSizeIndexer.MoveNext();
            GameObject textObj = GameObjectUtils.FindChildByPath(sender, "Text");
            if(textObj != null)
            {
                // A size of 2 reads "2 vs 2", while 0 is shown as "SOLO".
                string content = string.Format("{0} vs {0}", m_teamSizeIndexer.GetCurValue());
                if(m_teamSizeIndexer.GetCurValue() == 0)
                {
                    content = "SOLO";
                }
                textObj.GetComponent<Text>().text = content;
            }
        }

        private void OnAILevelClicked(GameObject sender)
        {
            m_aiLevelIndexer.MoveNext();
            GameObject textObj = GameObjectUtils.FindChildByPath(sender, "Text");
            if (textObj != null)
            {
                string content = m_aiLevelIndexer.GetCurValue().ToString();
                textObj.GetComponent<Text>().text = content;
            }
        }

        private void OnRoundTimeClicked(GameObject sender)
        {
            m_roundTimeIndexer.MoveNext();
            GameObject textObj = GameObjectUtils.FindChildByPath(sender, "Text");
            if (textObj != null)
            {
                // Minutes get a suffix, e.g. 5 becomes "5 mins".
                string content = m_roundTimeIndexer.GetCurValue().ToString() + " mins";
                textObj.GetComponent<Text>().text = content;
            }
        }

        private void OnSkyboxClicked(GameObject sender)
        {
            m_skyboxIndexer.MoveNext();
            GameObject textObj = GameObjectUtils.FindChildByPath(sender, "Text");
            if (textObj != null)
            {
                // Skybox entries are strings and are shown unchanged.
                string content = m_skyboxIndexer.GetCurValue();
                textObj.GetComponent<Text>().text = content;
            }
        }

        private void OnEnterClicked(GameObject sender)
        {
        }
    }
}
