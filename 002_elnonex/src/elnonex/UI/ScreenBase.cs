using UnityEngine;
using ELNONEX.Utils;

namespace ELNONEX.UI
{
    /// <summary>
    /// Base of the code-built screens a UITask manages: loads one prefab as its Root, parents it to
    /// the canvas it names, and shows or hides it through Visible.
    /// </summary>
    public class ScreenBase
    {
        private GameObject m_root;
        private bool m_visible;

        public GameObject Root
        {
            get { return m_root; }
        }

        public virtual bool Visible
        {
            get { return m_visible; }
            set
            {
                m_visible = value;
                if (m_root != null)
                {
                    m_root.SetActive(value);
                }
                OnEnable(value);
            }
        }

        /// <summary>
        /// Loads the prefab from its asset bundle (or from Resources when fromBundle is false or the
        /// bundle lacks it) and instantiates it as Root under the canvas of the given type.
        /// </summary>
        protected void LoadScreen(string path, CanvasType canvasType = CanvasType.Normal, bool fromBundle = true, string bundleName = "ui_prefabs")
        {
            Object prefab = fromBundle ? Services.Get<ResourceManager>().Load(path, bundleName) : Services.Get<ResourceManager>().Load(path);
            if (prefab == null)
            {
                RiDebug.LogErrorFormat("ScreenBase: unable to load screen {0}", path);
                return;
            }

            m_root = Object.Instantiate(prefab) as GameObject;
            if (m_root == null)
            {
                return;
            }

            if (MainUiManager.Instance != null)
            {
                Transform canvas = canvasType == CanvasType.Popup ? MainUiManager.Instance.UiPopupCanvas : MainUiManager.Instance.UiCanvas;
                if (canvas != null)
                {
                    m_root.transform.SetParent(canvas, false);
                }
            }
            m_visible = m_root.activeSelf;
        }

        /// <summary>
        /// Called each time Visible is set, after Root's active flag has changed.
        /// </summary>
        protected virtual void OnEnable(bool enable)
        {
        }

        /// <summary>
        /// Binds a click on the child of root with the given name (searched at any depth).
        /// </summary>
        protected void SetEventOnClick(GameObject root, string childName, UIEventListener.VoidDelegate callback)
        {
            Transform child = FindChild(root.transform, childName);
            if (child == null)
            {
                RiDebug.LogErrorFormat("ScreenBase: no child {0} under {1}", childName, root.name);
                return;
            }
            UIEventListener.Get(child.gameObject).onClick = callback;
        }

        /// <summary>
        /// Binds a click on the child of Root at the given path.
        /// </summary>
        protected void SetOnClickedCallback(string path, UIEventListener.VoidDelegate callback)
        {
            Transform child = m_root.transform.Find(path);
            if (child == null)
            {
                RiDebug.LogErrorFormat("ScreenBase: no child {0} under {1}", path, m_root.name);
                return;
            }
            UIEventListener.Get(child.gameObject).onClick = callback;
        }

        /// <summary>
        /// Binds a click on obj to a callback that receives the clicked object.
        /// </summary>
        protected void SetOnClickedObjCallback(GameObject obj, UIEventListener.GameObjectDelegate callback)
        {
            UIEventListener.Get(obj).onClickGameObject = callback;
        }

        public virtual void Destroy()
        {
            if (m_root != null)
            {
                Object.Destroy(m_root);
                m_root = null;
            }
        }

        private static Transform FindChild(Transform parent, string childName)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == childName)
                {
                    return child;
                }
                Transform found = FindChild(child, childName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
