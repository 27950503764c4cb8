using UnityEngine;

namespace ELNONEX.Utils
{
    /// <summary>
    /// Finds and arranges the children of a GameObject. Each method is also an extension method,
    /// so root.FindChildByPath("a/b") and GameObjectUtils.FindChildByPath(root, "a/b") are the same
    /// call. A child that is not found gives null.
    /// </summary>
    public static class GameObjectUtils
    {
        /// <summary>
        /// The child at the given path below root, e.g. "scale/BoostNodes/Node4".
        /// </summary>
        public static GameObject FindChildByPath(this GameObject root, string path)
        {
            if (root == null)
            {
                return null;
            }

            Transform child = root.transform.Find(path);
            return child != null ? child.gameObject : null;
        }

        /// <summary>
        /// The first child with the given name at any depth below root.
        /// </summary>
        public static GameObject FindChild(this GameObject root, string name)
        {
            if (root == null)
            {
                return null;
            }

            Transform child = FindChild(root.transform, name);
            if (child == null)
            {
                // Then by Transform.Find, which also gives the named child of a blank placeholder prefab.
                child = root.transform.Find(name);
            }
            return child != null ? child.gameObject : null;
        }

        public static T GetChildComponent<T>(this GameObject root, string name) where T : Component
        {
            GameObject child = FindChild(root, name);
            return child != null ? child.GetComponent<T>() : null;
        }

        public static T GetChildComponentByPath<T>(this GameObject root, string path) where T : Component
        {
            GameObject child = FindChildByPath(root, path);
            return child != null ? child.GetComponent<T>() : null;
        }

        /// <summary>
        /// Puts root and everything below it on the named layer.
        /// </summary>
        public static void ChangeLayer(this GameObject root, string layerName)
        {
            int layer = LayerMask.NameToLayer(layerName);
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = layer;
            }
        }

        /// <summary>
        /// Parents child to parent, keeping the child's local position, rotation and scale.
        /// </summary>
        public static void AddChild(this GameObject parent, GameObject child)
        {
            child.transform.SetParent(parent.transform, false);
        }

        public static void DeleteAllChilds(this GameObject root)
        {
            for (int i = root.transform.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(root.transform.GetChild(i).gameObject);
            }
        }

        private static Transform FindChild(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name)
                {
                    return child;
                }

                Transform found = FindChild(child, name);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
