using SimpleUnitTesting;
using ELNONEX.Utils;

namespace ELNONEX
{
    /// <summary>
    /// The main-menu debug panel (SC_DebugUI, kept by MainUiManager): lists the actions of the test
    /// components under it, and registers the ScDebugDataManager they write to.
    /// </summary>
    public class SCDebugUI : UnitTestPanel
    {
        void Awake()
        {
            if (!Services.Has<ScDebugDataManager>())
            {
                Services.Set(new ScDebugDataManager());
            }
        }

        public void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }
    }
}
