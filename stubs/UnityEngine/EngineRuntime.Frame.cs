// Part of the Unity stand-in: one frame (fixed steps, Start, Update, Invokes, coroutines, LateUpdate, end of frame,
// destroys) and the coroutine runner behind StartCoroutine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal static partial class EngineRuntime
    {
        sealed class InvokeEntry
        {
            public MonoBehaviour m_Target;
            public string m_Method;
            public float m_Time;
            public float m_Repeat;
            public bool m_Cancelled;
        }

        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Task> s_PendingTasks = new List<Task>();
        static readonly List<Action> s_NextFrame = new List<Action>();
        internal static string s_PendingScene;

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            coroutine.m_Stack.Push(routine);
            s_Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Coroutines)
                if (c.m_Owner == (object)owner && !c.m_Done && match(c))
                    c.m_Done = true;
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Advance(Coroutine c)
        {
            c.m_StepFrame = Time.frameCount;
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0)
                {
                    c.m_Done = true;
                    break;
                }
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.m_Done = true;
                    break;
                }
                if (c.m_Done)
                    break;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is WaitForSeconds seconds)
                {
                    c.m_Wait = Coroutine.WaitKind.Seconds;
                    c.m_WaitUntil = Time.time + seconds.m_Seconds;
                }
                else if (yielded is WaitForEndOfFrame)
                    c.m_Wait = Coroutine.WaitKind.EndOfFrame;
                else if (yielded is WaitForFixedUpdate)
                    c.m_Wait = Coroutine.WaitKind.FixedUpdate;
                else if (yielded is Coroutine other)
                {
                    if (other.m_Done)
                        continue;
                    c.m_Wait = Coroutine.WaitKind.Other;
                    c.m_WaitOn = other;
                }
                else if (yielded is AsyncOperation operation)
                {
                    if (operation.isDone)
                        continue;
                    c.m_Wait = Coroutine.WaitKind.Other;
                    c.m_WaitOn = operation;
                }
                else if (yielded is IEnumerator nested)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                else
                    c.m_Wait = Coroutine.WaitKind.NextFrame;
                return;
            }
        }

        static void ResumeCoroutines(Coroutine.WaitKind phase)
        {
            int frame = Time.frameCount;
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done)
                    continue;
                if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.activeInHierarchy)
                {
                    c.m_Done = true;
                    continue;
                }
                bool ready;
                switch (c.m_Wait)
                {
                    case Coroutine.WaitKind.NextFrame:
                        ready = phase == Coroutine.WaitKind.NextFrame && c.m_StepFrame != frame;
                        break;
                    case Coroutine.WaitKind.Seconds:
                        ready = phase == Coroutine.WaitKind.NextFrame && c.m_StepFrame != frame && Time.time >= c.m_WaitUntil;
                        break;
                    case Coroutine.WaitKind.Other:
                        ready = phase == Coroutine.WaitKind.NextFrame
                            && (c.m_WaitOn is Coroutine other ? other.m_Done : ((AsyncOperation)c.m_WaitOn).isDone);
                        break;
                    default:
                        ready = phase == c.m_Wait;
                        break;
                }
                if (ready)
                    Advance(c);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { m_Target = target, m_Method = method, m_Time = Time.time + delay, m_Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            foreach (InvokeEntry entry in s_Invokes)
                if (entry.m_Target == (object)target && (method == null || entry.m_Method == method))
                    entry.m_Cancelled = true;
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            foreach (InvokeEntry entry in s_Invokes)
                if (!entry.m_Cancelled && entry.m_Target == (object)target && (method == null || entry.m_Method == method))
                    return true;
            return false;
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry entry in s_Invokes.ToArray())
            {
                if (entry.m_Cancelled || Time.time < entry.m_Time)
                    continue;
                if (entry.m_Target.m_Destroyed)
                {
                    entry.m_Cancelled = true;
                    continue;
                }
                if (entry.m_Repeat > 0f)
                    entry.m_Time = Math.Max(entry.m_Time + entry.m_Repeat, Time.time + 1E-06f);
                else
                    entry.m_Cancelled = true;
                var method = ScriptMethods.FindByName(entry.m_Target.GetType(), entry.m_Method, 0);
                if (method == null)
                    Debug.LogError("Trying to Invoke method: " + entry.m_Target.GetType().Name + "." + entry.m_Method + " couldn't be called.");
                else
                    Call(entry.m_Target, method);
            }
            s_Invokes.RemoveAll(e => e.m_Cancelled);
        }

        // Work that a service stand-in answers with on the next frame (the engine calls such listeners later, too).
        internal static void RunNextFrame(Action action)
        {
            lock (s_NextFrame)
                s_NextFrame.Add(action);
        }

        static void RunQueued()
        {
            Action[] actions;
            lock (s_NextFrame)
            {
                actions = s_NextFrame.ToArray();
                s_NextFrame.Clear();
            }
            foreach (Action action in actions)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // Work running off the main thread (HTTP, the lines of a server in this process); a frame waits a little for
        // it so that it lands in few frames, as a device's frame takes its time while the work goes on.
        internal static void AddPendingTask(Task task)
        {
            lock (s_PendingTasks)
                s_PendingTasks.Add(task);
        }

        static readonly List<Func<bool>> s_PendingWork = new List<Func<bool>>();

        internal static void AddPendingWork(Func<bool> busy)
        {
            lock (s_PendingWork)
                s_PendingWork.Add(busy);
        }

        static void WaitForPendingTasks()
        {
            Task[] tasks;
            lock (s_PendingTasks)
            {
                s_PendingTasks.RemoveAll(t => t.IsCompleted);
                tasks = s_PendingTasks.ToArray();
            }
            int frame = Math.Max(1, (int)(Host.FrameDeltaTime * 1000f));
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            if (tasks.Length > 0)
                Task.WaitAny(tasks, frame);
            Func<bool>[] work;
            lock (s_PendingWork)
                work = s_PendingWork.ToArray();
            while (clock.ElapsedMilliseconds < frame && Array.Exists(work, busy => busy()))
                System.Threading.Thread.Sleep(1);
        }

        static void ForEachStartedScript(Func<ScriptMethods, System.Reflection.MethodInfo> select)
        {
            foreach (MonoBehaviour script in s_Scripts.ToArray())
                if (!script.m_Destroyed && script.m_Started && script.isActiveAndEnabled)
                    Call(script, select(ScriptMethods.For(script.GetType())));
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour script in s_Scripts.ToArray())
            {
                if (script.m_Destroyed || script.m_Started || !script.isActiveAndEnabled)
                    continue;
                script.m_Started = true;
                if (Call(script, ScriptMethods.For(script.GetType()).Start) is IEnumerator routine && !script.m_Destroyed)
                    StartCoroutine(script, routine, "Start");
            }
        }

        internal static void Step()
        {
            WaitForPendingTasks();
            float frame = Host.FrameDeltaTime;
            Time.s_FrameCount++;
            Time.s_UnscaledDeltaTime = frame;
            Time.s_Realtime += frame;
            // Unity caps deltaTime at Time.maximumDeltaTime, which also limits how much fixed-step
            // time runs per frame; this stub takes the host's frame time uncapped, so the loop
            // below runs every fixed step that fits.
            Time.s_DeltaTime = frame * Time.timeScale;
            Time.s_Time += Time.s_DeltaTime;

            Time.s_InFixedStep = true;
            try
            {
                while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1E-05f)
                {
                    Time.s_FixedTime += Time.fixedDeltaTime;
                    RunStarts();
                    ForEachStartedScript(m => m.FixedUpdate);
                    ResumeCoroutines(Coroutine.WaitKind.FixedUpdate);
                }
            }
            finally
            {
                Time.s_InFixedStep = false;
            }

            RunStarts();
            ForEachStartedScript(m => m.Update);
            RunInvokes();
            RunQueued();
            ResumeCoroutines(Coroutine.WaitKind.NextFrame);
            ForEachStartedScript(m => m.LateUpdate);
            ResumeCoroutines(Coroutine.WaitKind.EndOfFrame);
            ProcessDestroys(false);

            if (s_PendingScene != null)
            {
                string scene = s_PendingScene;
                s_PendingScene = null;
                Host.LoadScene(scene);
            }
        }
    }
}
