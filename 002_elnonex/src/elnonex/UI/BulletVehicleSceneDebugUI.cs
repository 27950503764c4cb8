/*
 * Debug overlay that loads a screen prefab and reacts to game events. Key/value pairs sent by
 * event are collected in a dictionary. On every main-game update the whole set is redrawn and
 * frame-rate statistics are recomputed from that update's delta time. A separate event writes the
 * FPS label directly, and an offline-simulation-finished event marks the next update's frame rate
 * for recording. Destroy unsubscribes the handlers before the base screen is torn down.
 */
using TMPro;
using System.Text;
using ELNONEX.Utils;
using System.Collections.Generic;
using ELNONEX.Event;

namespace ELNONEX.UI
{
    public class BulletVehicleSceneDebugUI : ScreenBase
    {
        public TextMeshProUGUI m_fpsTxt;
        public TextMeshProUGUI m_debugTxt;
        GameEventListener m_eventListener;

        float m_maxFPS;
        int m_fpsCount;
        float m_currentFPSCount;
        float m_minFps = 10000f;

        bool m_isSimulateFinish;
        float m_currentSimulateFPS = default;

        private Dictionary<string, string> m_debugMaps = new Dictionary<string, string>();

        StringBuilder m_tempStr = new StringBuilder();

        public BulletVehicleSceneDebugUI() : base()
        {
            LoadScreen("Prefabs/BulletVehicleSceneDebugUI", CanvasType.Normal, false, "ui_prefabs");

            m_fpsTxt = Root.GetChildComponent<TextMeshProUGUI>("ShowFPS");
            m_debugTxt = Root.GetChildComponent<TextMeshProUGUI>("DebugMsg");

            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.Bullet_DebugUI_SetDebugInfo, HandleSetDebugInfo);
            m_eventListener.ListenForEvent(EGameEvents.Bullet_DebugUI_ShowFPS, HandleShowFPS);
            m_eventListener.ListenForEvent(EGameEvents.MainGame_Update, (eventData) => 
            {
                // Drawing runs before the FPS stats are stored, so the "FPS" entry shown lags one
                // update behind.
                this.ShowDebugInfo();
                this.ShowFPS((float)eventData);
                return null;
            });

            m_eventListener.ListenForEvent(EGameEvents.Bullet_OnOfflineSimulateFinish, (eventData)=>
            {
                m_isSimulateFinish = true;
                return null;
            });
            // The debug text starts hidden, so the collected entries only become visible once
            // something activates it.
            m_debugTxt.gameObject.SetActive(false);
        }

        public override void Destroy()
        {
            if (m_eventListener != null)
            {
                m_eventListener.Destroy();
                m_eventListener = null;
            }
            base.Destroy();
        }

        EventResult HandleSetDebugInfo(object eventData)
        {
            GameEventTypes.BulletSetDebugInfo msg = (GameEventTypes.BulletSetDebugInfo)eventData;

            SetDebugInfo(msg.key, msg.value);
            return null;
        }

        EventResult HandleShowFPS(object eventData)
        {
            // Reuses the set-debug-info payload type; only its value is shown, and the key is
            // ignored.
            GameEventTypes.BulletSetDebugInfo msg = (GameEventTypes.BulletSetDebugInfo)eventData;
            m_fpsTxt.text = msg.value;
            return null;
        }

        void ShowFPS(int aveFPS, int minFPS, int maxFPS, int simulateFPS)
        {
            SetDebugInfo("FPS", string.Format("{0} , Simulate: {1} \nmin FPS: {2} max FPS: {3}", aveFPS, simulateFPS, minFPS, maxFPS));
        }


        private void ShowDebugInfo()
        {
            m_tempStr.Length = 0;
            foreach (var item in m_debugMaps)
            {
                this.m_tempStr.AppendFormat("{0}: {1}\n", item.Key, item.Value);
            }

            m_debugTxt.text = this.m_tempStr.ToString();
        }

        void SetDebugInfo(string key, string value)
        {
           // Setting an existing key overwrites its previous value, so each key appears once.
           m_debugMaps[key] = value;
        }
        void ShowFPS(float deltaTime)
        {
            // Example: a deltaTime of 0.02 gives 50. The minimum starts at 10000 and the maximum
            // at 0, so the first sample sets both.
            var nowFPS = 1 / deltaTime;

            if (nowFPS < this.m_minFps)
            {
                this.m_minFps = nowFPS;
            }

            if (nowFPS > this.m_maxFPS)
            {
                m_maxFPS = nowFPS;
            }

            m_fpsCount++;
            m_currentFPSCount += nowFPS;


            if (this.m_isSimulateFinish)
            {
                this.m_isSimulateFinish = false;
                this.m_currentSimulateFPS = nowFPS;
            }

            // The average is the running sum divided by the sample count since creation. Integer
            // casts truncate, so 59.9 shows as 59.
            ShowFPS((int)(m_currentFPSCount / m_fpsCount), (int)m_minFps, (int)m_maxFPS, (int)this.m_currentSimulateFPS);
        }

    }

}
