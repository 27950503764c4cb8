// Stand-in for Unity's UnityEngine.MonoBehaviour: the base of the game's scripts. EngineRuntime calls their
// Awake/OnEnable/Start/FixedUpdate/Update/LateUpdate/OnDisable/OnDestroy and runs their coroutines and Invokes.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_OnEnableCalled;
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                return null;
            return EngineRuntime.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = ScriptMethods.FindByName(GetType(), methodName, value != null ? 1 : 0);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started on " + name);
                return null;
            }
            IEnumerator routine = method.Invoke(this, value != null ? new[] { value } : null) as IEnumerator;
            return routine == null ? null : EngineRuntime.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            EngineRuntime.StopCoroutines(this, c => c == routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            EngineRuntime.StopCoroutines(this, c => c.m_Root == routine);
        }

        public void StopCoroutine(string methodName)
        {
            EngineRuntime.StopCoroutines(this, c => c.m_MethodName == methodName);
        }

        public void StopAllCoroutines()
        {
            EngineRuntime.StopCoroutines(this, c => true);
        }

        public void Invoke(string methodName, float time)
        {
            EngineRuntime.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineRuntime.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            EngineRuntime.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            EngineRuntime.CancelInvoke(this, methodName);
        }

        public bool IsInvoking()
        {
            return EngineRuntime.IsInvoking(this, null);
        }

        public bool IsInvoking(string methodName)
        {
            return EngineRuntime.IsInvoking(this, methodName);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
