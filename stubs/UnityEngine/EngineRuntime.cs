// Part of the Unity stand-in: the live objects and the life of scripts (Awake/OnEnable/OnDisable/OnDestroy,
// SendMessage, Destroy at the end of the frame). EngineRuntime.Frame.cs steps the frames.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static partial class EngineRuntime
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Scripts = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroys = new List<KeyValuePair<Object, float>>();

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && !go.IsAsset)
                    yield return go;
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            AddSubtree(root.transform, list);
            return list;
        }

        static void AddSubtree(Transform t, List<GameObject> list)
        {
            list.Add(t.m_GameObject);
            foreach (Transform child in t.m_Children)
                AddSubtree(child, list);
        }

        internal static int RootIndex(Transform t)
        {
            int index = 0;
            foreach (GameObject go in s_Objects)
            {
                if (go.transform == t)
                    return index;
                if (!go.m_Destroyed && go.transform.m_Parent == null)
                    index++;
            }
            return 0;
        }

        /// <summary>
        /// Only game objects and their components are walked, so an object of another kind, such as
        /// a ScriptableObject, is never found here, while Unity's FindObjectsOfType also returns
        /// loaded objects of that kind.
        /// </summary>
        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.m_Components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                        yield return c;
            }
        }

        internal static bool WantsRectTransform(Type type)
        {
            string ns = type.Namespace ?? "";
            return ns == "UnityEngine.UI" || ns.StartsWith("UnityEngine.UI.") || ns == "TMPro"
                || type == typeof(Canvas) || type == typeof(CanvasGroup);
        }

        internal static object Call(object target, MethodInfo method, params object[] args)
        {
            if (method == null)
                return null;
            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length == 0)
                args = null;
            else if (args == null || args.Length != parameters.Length)
            {
                // a message sent without a value: the receiver gets its parameter's default
                args = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                    args[i] = parameters[i].ParameterType.IsValueType ? Activator.CreateInstance(parameters[i].ParameterType) : null;
            }
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static void RefreshTree(GameObject go)
        {
            if (go.m_Destroyed || go.m_Building)
                return;
            bool active = go.activeInHierarchy;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour script)
                    RefreshScript(script, active);
            foreach (Transform child in go.transform.m_Children.ToArray())
                RefreshTree(child.m_GameObject);
        }

        // Brings one script to the state its object's activity and its own enabled flag ask for.
        internal static void RefreshScript(MonoBehaviour script, bool objectActive)
        {
            if (script.m_Destroyed || script.m_GameObject == null || script.m_GameObject.m_Building)
                return;
            ScriptMethods methods = ScriptMethods.For(script.GetType());
            if (objectActive && !script.m_Awoken)
            {
                script.m_Awoken = true;
                s_Scripts.Add(script);
                Call(script, methods.Awake);
                if (script.m_Destroyed)
                    return;
                objectActive = script.m_GameObject.activeInHierarchy;
            }
            bool wanted = objectActive && script.m_Enabled && script.m_Awoken;
            if (wanted && !script.m_OnEnableCalled)
            {
                script.m_OnEnableCalled = true;
                Call(script, methods.OnEnable);
            }
            else if (!wanted && script.m_OnEnableCalled)
            {
                script.m_OnEnableCalled = false;
                Call(script, methods.OnDisable);
            }
            if (!objectActive)
                StopCoroutines(script, c => true);
        }

        internal static bool SendMessage(GameObject go, string methodName, object value)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed)
                    continue;
                MethodInfo method = ScriptMethods.FindByName(c.GetType(), methodName, value != null ? 1 : 0);
                if (method == null || method.GetParameters().Length > 1)
                    continue;
                received = true;
                Call(c, method, new[] { value });
            }
            return received;
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if ((object)obj == null || obj.m_Destroyed)
                return;
            s_PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void ProcessDestroys(bool all)
        {
            List<Object> due = new List<Object>();
            s_PendingDestroys.RemoveAll(pending =>
            {
                if (!all && pending.Value > Time.time)
                    return false;
                due.Add(pending.Key);
                return true;
            });
            foreach (Object obj in due)
                DestroyNow(obj);
            s_Scripts.RemoveAll(s => s.m_Destroyed);
            s_Objects.RemoveAll(g => g.m_Destroyed);
        }

        static readonly HashSet<Object> s_Destroying = new HashSet<Object>();

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed || !s_Destroying.Add(obj))
                return;
            try
            {
                DestroyObject(obj);
            }
            finally
            {
                s_Destroying.Remove(obj);
            }
        }

        static void DestroyObject(Object obj)
        {
            if (obj is GameObject go)
                DestroyGameObject(go);
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component component)
                DestroyComponent(component);
            else
                obj.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = Subtree(go);
            foreach (GameObject g in tree)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour script && script.m_OnEnableCalled)
                    {
                        script.m_OnEnableCalled = false;
                        Call(script, ScriptMethods.For(script.GetType()).OnDisable);
                    }
            foreach (GameObject g in tree)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour script && script.m_Awoken && !script.m_Destroyed)
                        Call(script, ScriptMethods.For(script.GetType()).OnDestroy);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour script)
                        ForgetScript(script);
                }
                g.m_Destroyed = true;
            }
            go.transform.m_Parent?.m_Children.Remove(go.transform);
        }

        static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour script)
            {
                ScriptMethods methods = ScriptMethods.For(script.GetType());
                if (script.m_OnEnableCalled)
                {
                    script.m_OnEnableCalled = false;
                    Call(script, methods.OnDisable);
                }
                if (script.m_Awoken)
                    Call(script, methods.OnDestroy);
                ForgetScript(script);
            }
            component.m_Destroyed = true;
            component.m_GameObject?.m_Components.Remove(component);
        }

        static void ForgetScript(MonoBehaviour script)
        {
            StopCoroutines(script, c => true);
            CancelInvoke(script, null);
        }

        internal static void BroadcastToScripts(Func<ScriptMethods, MethodInfo> select, params object[] args)
        {
            foreach (MonoBehaviour script in s_Scripts.ToArray())
                if (!script.m_Destroyed && script.m_Awoken)
                    Call(script, select(ScriptMethods.For(script.GetType())), args);
        }

        internal static void DestroyAll(bool keepDontDestroyOnLoad)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || go.transform.m_Parent != null)
                    continue;
                if (keepDontDestroyOnLoad && (go.m_DontDestroyOnLoad || go.m_Asset))
                    continue;
                DestroyNow(go);
            }
            s_Scripts.RemoveAll(s => s.m_Destroyed);
            s_Objects.RemoveAll(g => g.m_Destroyed);
        }

        internal static void ResetAll()
        {
            DestroyAll(false);
            s_Objects.Clear();
            s_Scripts.Clear();
            s_PendingDestroys.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_PendingTasks.Clear();
            lock (s_NextFrame)
                s_NextFrame.Clear();
        }
    }
}
