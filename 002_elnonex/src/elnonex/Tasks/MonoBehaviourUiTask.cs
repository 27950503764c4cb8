/*
 * Wraps a MonoBehaviourUi screen fetched from MainUiManager by path. With createDirectly true the
 * screen is built once in the constructor and only hidden on Pause and shown on Resume. With
 * false, Pause destroys it and Resume rebuilds it, so it exists only while the task is active.
 * Every created screen gets a Canvas with overrideSorting, a GraphicRaycaster, and starts hidden;
 * Show and Update do nothing here.
 */
using ELNONEX.StateManagement;
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.Tasks
{
    public class MonoBehaviourUiTask<T> : Task
        where T : MonoBehaviourUi, new()
    {
        protected T m_screen;
        private string m_uiPath;
        /// <summary>
        /// True keeps the screen alive across pauses; false ties its lifetime to Resume and Pause.
        /// </summary>
        private bool m_createDirectly = true;

        public MonoBehaviourUiTask(string uiPath, bool createDirectly = true)
        {
            m_uiPath = uiPath;
            m_createDirectly = createDirectly;

            if (m_createDirectly)
            {
                CreateScreen();
            }
        }

        private void CreateScreen()
        {
            // Returns early when a screen already exists, so a second Resume never builds a
            // duplicate.
            if (null != m_screen)
            {
                return;
            }

            try
            {
                m_screen = MainUiManager.Instance.GetUi<T>(m_uiPath);
                if (null != m_screen)
                {
                    // overrideSorting lets this nested canvas use its own sort order; the
                    // GraphicRaycaster is added so a nested Canvas still receives pointer input.
                    if (null == m_screen.GetComponent<Canvas>())
                    {
                        m_screen.gameObject.AddComponent<Canvas>().overrideSorting = true;
                    }
                    else
                    {
                        m_screen.gameObject.GetComponent<Canvas>().overrideSorting = true;
                    }

                    if (null == m_screen.GetComponent<GraphicRaycaster>())
                    {
                        m_screen.gameObject.AddComponent<GraphicRaycaster>();
                    }

                    MainUiManager.Instance.HideUI(m_screen.transform);

                    m_screen.Hide();
                }
                else
                {
                    RiDebug.LogErrorFormat("[MonoBehaviourUiTask] Create {0} Failed!", m_uiPath);
                }
            }
            catch (System.Exception e)
            {
                // The exception is logged and not rethrown, so construction or Resume continues
                // with whatever m_screen holds.
                RiDebug.LogException(e);
            }
        }

        private void DestroyScreen() 
        {
            if (null != m_screen)
            {
                GameObject.Destroy(m_screen.gameObject);
                m_screen = null;
            }
        }

        public override void Destroy()
        {
            DestroyScreen();

            base.Destroy();
        }

        public override void Pause()
        {
            // In lazy mode the screen is destroyed first, which leaves m_screen null and skips the
            // hide below.
            if (!m_createDirectly)
            {
                DestroyScreen();
            }

            if (null != m_screen)
            {
                MainUiManager.Instance.HideUI(m_screen.transform);

                m_screen.Hide();
            }
        }

        public override void Resume()
        {
            if (!m_createDirectly)
            {
                CreateScreen();
            }

            if (null != m_screen)
            {
                MainUiManager.Instance.ShowUI(m_screen.transform);
                m_screen.Show();
            }
        }

        public override void Show(bool show)
        {
        }

        public override void Update(float deltaTime)
        {
        }
    }
}
