/*
 * Default tutorial step that the flow manager drives through Init, Update and Destroy. Init runs
 * SetupStep before RegisterCompleteTrigger. The base registration creates a fresh event listener
 * that subclasses add their handlers to, and Destroy tears that listener down.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;
using ri.ftue;

namespace ELNONEX.FTUE {
    public class BaseFtueStep : IFtueStep, IUpdatable {

        protected GameEventListener m_eventListener;

        public void Init()
        {
            SetupStep();
            RegisterCompleteTrigger();
        }

        public GameObject LoadFTUEBillObj()
        {
            // The instance is announced through FINISH_DOWNLOAD_ASSET_BUNDLE, but this step does
            // not track it, so Destroy does not remove it.
            GameObject res = Object.Instantiate(Services.Get<ResourceManager>().Load("FTUE/BillAward")) as GameObject;
            Services.Get<EventManager>().SendEvent(EGameEvents.FINISH_DOWNLOAD_ASSET_BUNDLE, res);
            return res;
        }

        public virtual void SetupStep() {}

        public virtual void RegisterCompleteTrigger() {
            m_eventListener = new GameEventListener();
        }

        public virtual EventResult OnStepComplete(object eventData) {
            return null;
        }

        public virtual void Destroy() {
            if (m_eventListener != null)
            {
                m_eventListener.Destroy();
                m_eventListener = null;
            }
        }

        #region IUpdatable implementation

        public virtual void Update (float deltaTime)
        {
            
        }

        #endregion
    }
}
