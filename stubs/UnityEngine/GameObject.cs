// Stand-in for Unity's UnityEngine.GameObject: holds a Transform and components, is active or not, and is found by
// name or tag among the live objects. A blank placeholder (a prefab no file holds) adds a component asked of it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        internal bool m_Placeholder;   // blank stand-in for a prefab or wired object that no file holds
        internal bool m_Asset;         // a loaded prefab: not in the scene, its scripts don't run until instantiated
        internal bool m_Building;      // being cloned: scripts wake once the whole tree is built
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            Transform t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            EngineRuntime.Register(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
                AddComponent(type);
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_Asset = asset;
            Transform t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            if (!asset)
                EngineRuntime.Register(this);
        }

        public Transform transform
        {
            get { return (Transform)m_Components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any value is stored; Unity accepts only layers 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer { get; set; }

        public bool isStatic { get; set; }

        public string tag
        {
            get { return m_Tag; }
            // Any string is accepted and null becomes Untagged here; Unity throws for a tag not
            // defined in the project's tag list.
            set { m_Tag = value ?? "Untagged"; }
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return ActiveChain && !IsAsset; }
        }

        internal bool ActiveChain
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf)
                        return false;
                return true;
            }
        }

        internal bool IsAsset
        {
            get { return transform.root.m_GameObject.m_Asset; }
        }

        internal bool IsPlaceholder
        {
            get { return m_Placeholder; }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            m_ActiveSelf = value;
            EngineRuntime.RefreshTree(this);
        }

        public Component AddComponent(Type componentType)
        {
            return AddComponent(componentType, 0);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T), 0);
        }

        internal Component AddComponent(Type componentType, int placeholderDepth)
        {
            if (componentType == typeof(Transform))
                return transform;
            if (typeof(RectTransform).IsAssignableFrom(componentType))
            {
                EnsureRectTransform();
                return transform;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (FindComponent(require.m_Type0) == null)
                    AddComponent(require.m_Type0, placeholderDepth);
            if (EngineRuntime.WantsRectTransform(componentType))
                EnsureRectTransform();
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.m_GameObject = this;
            m_Components.Add(component);
            Placeholders.FillReferences(component, placeholderDepth);
            if (m_Placeholder && Host.PrefabContent.TryGetValue(componentType, out Action<Component> fillAsPrefab))
                fillAsPrefab(component);
            if (component is MonoBehaviour script && !m_Building && !component.m_Destroyed)
                EngineRuntime.RefreshScript(script, activeInHierarchy);
            return component;
        }

        internal void EnsureRectTransform()
        {
            Transform old = transform;
            if (old is RectTransform)
                return;
            RectTransform rect = new RectTransform();
            rect.m_GameObject = this;
            rect.CopyFrom(old);
            m_Components[0] = rect;
            old.m_Destroyed = true;
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        // A blank placeholder gets the component it is asked for, so that the screens built on it open.
        Component FindOrAddOnPlaceholder(Type type)
        {
            Component found = FindComponent(type);
            if (found == null && m_Placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
                found = AddComponent(type, 1);
            return found;
        }

        public T GetComponent<T>()
        {
            object found = FindOrAddOnPlaceholder(typeof(T));
            return found == null ? default(T) : (T)found;
        }

        public Component GetComponent(Type type)
        {
            return FindOrAddOnPlaceholder(type);
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                    if (t.Name == type)
                        return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> results = new List<T>();
            GetComponents(results);
            return results.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in m_Components)
                if (c is T t)
                    results.Add(t);
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> results = new List<Component>();
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c))
                    results.Add(c);
            return results.ToArray();
        }

        static bool Searchable(GameObject go, bool includeInactive)
        {
            return includeInactive || go.ActiveChain;
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            object found = GetComponentInChildren(typeof(T), includeInactive);
            return found == null ? default(T) : (T)found;
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (GameObject go in EngineRuntime.Subtree(this))
                if (Searchable(go, includeInactive))
                {
                    Component c = go.FindComponent(type);
                    if (c != null)
                        return c;
                }
            // Unlike Unity, which only searches, a blank placeholder that passes the search gets
            // the component added when nothing in its subtree holds one.
            return Searchable(this, includeInactive) ? FindOrAddOnPlaceholder(type) : null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> results = new List<T>();
            GetComponentsInChildren(includeInactive, results);
            return results.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            GetComponentsInChildren(false, results);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (GameObject go in EngineRuntime.Subtree(this))
                if (Searchable(go, includeInactive))
                    foreach (Component c in go.m_Components)
                        if (c is T t)
                            results.Add(t);
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return GetComponentsInChildren(type, false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> results = new List<Component>();
            foreach (GameObject go in EngineRuntime.Subtree(this))
                if (Searchable(go, includeInactive))
                    foreach (Component c in go.m_Components)
                        if (type.IsInstanceOfType(c))
                            results.Add(c);
            return results.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            object found = GetComponentInParent(typeof(T));
            return found == null ? default(T) : (T)found;
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; t != null; t = t.m_Parent)
                if (t.m_GameObject.ActiveChain)
                {
                    Component c = t.m_GameObject.FindComponent(type);
                    if (c != null)
                        return c;
                }
            return null;
        }

        public T[] GetComponentsInParent<T>()
        {
            return GetComponentsInParent<T>(false);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> results = new List<T>();
            for (Transform t = transform; t != null; t = t.m_Parent)
                if (Searchable(t.m_GameObject, includeInactive))
                    foreach (Component c in t.m_GameObject.m_Components)
                        if (c is T found)
                            results.Add(found);
            return results.ToArray();
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!EngineRuntime.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (GameObject go in EngineRuntime.Subtree(this))
                if (go.activeInHierarchy)
                    received |= EngineRuntime.SendMessage(go, methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name == null)
                return null;
            string[] path = name.Trim('/').Split('/');
            bool fromRoot = name.StartsWith("/");
            foreach (GameObject go in EngineRuntime.LiveObjects())
            {
                if (!go.activeInHierarchy || go.name != path[0])
                    continue;
                if (fromRoot && go.transform.m_Parent != null)
                    continue;
                if (path.Length == 1)
                    return go;
                Transform found = go.transform.Find(string.Join("/", path, 1, path.Length - 1));
                if (found != null && found.gameObject.activeInHierarchy)
                    return found.gameObject;
            }
            return null;
        }

        /// <summary>
        /// An unknown tag simply matches nothing here; Unity throws for a tag not defined in the
        /// project.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in EngineRuntime.LiveObjects())
                if (go.activeInHierarchy && go.m_Tag == tag)
                    return go;
            return null;
        }
    }
}
