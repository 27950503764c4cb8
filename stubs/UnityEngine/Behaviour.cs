// Stand-in for Unity's UnityEngine.Behaviour: a component that can be enabled; scripts get OnEnable/OnDisable.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (this is MonoBehaviour script && m_GameObject != null)
                    EngineRuntime.RefreshScript(script, m_GameObject.activeInHierarchy);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; }
        }
    }
}
