// Stand-in for Unity's coroutine types (YieldInstruction, WaitForSeconds, WaitForEndOfFrame,
// WaitForFixedUpdate, WaitUntil, WaitWhile, WaitForSecondsRealtime, CustomYieldInstruction,
// Coroutine, AsyncOperation) and the runner that steps coroutines in the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// There is no physics step: the coroutine goes on in the next frame.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>
    /// A yield value that waits while keepWaiting is true (checked once a frame).
    /// </summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_Seconds;
        private double m_WaitUntil = -1.0;

        public WaitForSecondsRealtime(float time)
        {
            m_Seconds = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0.0)
                {
                    // This reads the same clock as WaitForSeconds. In Unity this class uses
                    // unscaled time, so the two differ there whenever Time.timeScale is not 1.
                    m_WaitUntil = EngineLoop.s_Time + m_Seconds;
                }
                if (EngineLoop.s_Time + 1e-6 < m_WaitUntil)
                {
                    return true;
                }
                m_WaitUntil = -1.0;
                return false;
            }
        }
    }

    /// <summary>
    /// A running coroutine; yielding it waits until it has finished.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal int m_ReadyFrame;
        internal double m_ResumeTime;
        internal object m_WaitFor;

        internal Coroutine()
        {
        }
    }

    /// <summary>
    /// A background operation (scene load, web request ...); yielding it waits until isDone.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool m_IsDone;
        private float m_Progress;
        private Action<AsyncOperation> m_Completed;

        public bool isDone { get { return m_IsDone; } }

        public float progress { get { return m_Progress; } }

        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone)
                {
                    value(this);
                }
                else
                {
                    m_Completed += value;
                }
            }
            remove
            {
                m_Completed -= value;
            }
        }

        internal void SetProgress(float value)
        {
            m_Progress = value;
        }

        /// <summary>
        /// Marks the operation done (progress 1) and calls the completed listeners.
        /// </summary>
        internal void Complete()
        {
            if (m_IsDone)
            {
                return;
            }
            m_Progress = 1f;
            m_IsDone = true;
            Action<AsyncOperation> listeners = m_Completed;
            m_Completed = null;
            if (listeners != null)
            {
                listeners(this);
            }
        }
    }

    /// <summary>
    /// Steps coroutines: each resumes in the frame its yield value allows, nested enumerators
    /// run inside their parent, and a coroutine ends with its object's deactivation or destruction.
    /// </summary>
    internal static class CoroutineRunner
    {
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Routine = routine;
            co.m_MethodName = methodName;
            co.m_Stack.Push(routine);
            EngineLoop.s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in EngineLoop.s_Coroutines)
            {
                if (ReferenceEquals(co.m_Owner, owner) && match(co))
                {
                    co.m_Done = true;
                }
            }
            EngineLoop.s_Coroutines.RemoveAll(c => c.m_Done);
            EngineLoop.s_EndOfFrame.RemoveAll(c => c.m_Done);
        }

        /// <summary>
        /// Ends the coroutine; those waiting on it go on at once, as in Unity.
        /// </summary>
        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            EngineLoop.s_Coroutines.Remove(co);
            foreach (Coroutine waiter in EngineLoop.s_Coroutines.ToArray())
            {
                if (!waiter.m_Done && ReferenceEquals(waiter.m_WaitFor, co) && IsOwnerRunning(waiter))
                {
                    Step(waiter);
                }
            }
        }

        private static void Step(Coroutine co)
        {
            co.m_WaitFor = null;
            co.m_ResumeTime = 0.0;
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    EngineLoop.ReportException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                co.m_ReadyFrame = EngineLoop.s_FrameCount + 1;
                if (current is Coroutine finished && finished.m_Done)
                {
                    continue;
                }
                if (current is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds wait)
                {
                    co.m_ResumeTime = EngineLoop.s_Time + wait.m_Seconds;
                }
                else if (current is WaitForEndOfFrame)
                {
                    co.m_ReadyFrame = int.MaxValue;
                    EngineLoop.s_EndOfFrame.Add(co);
                }
                else if (current is Coroutine || current is AsyncOperation)
                {
                    co.m_WaitFor = current;
                }
                return;
            }
        }

        private static bool IsOwnerRunning(Coroutine co)
        {
            MonoBehaviour owner = co.m_Owner;
            return !owner.m_Destroyed && owner.m_GameObject.activeInHierarchy;
        }

        private static bool IsReady(Coroutine co)
        {
            if (co.m_ReadyFrame > EngineLoop.s_FrameCount)
            {
                return false;
            }
            if (co.m_WaitFor is Coroutine other)
            {
                return other.m_Done;
            }
            if (co.m_WaitFor is AsyncOperation operation)
            {
                return operation.isDone;
            }
            return EngineLoop.s_Time + 1e-6 >= co.m_ResumeTime;
        }

        internal static void RunReady()
        {
            foreach (Coroutine co in EngineLoop.s_Coroutines.ToArray())
            {
                if (co.m_Done)
                {
                    continue;
                }
                if (!IsOwnerRunning(co))
                {
                    co.m_Done = true;
                    continue;
                }
                if (IsReady(co))
                {
                    Step(co);
                }
            }
            EngineLoop.s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void RunEndOfFrame()
        {
            Coroutine[] waiting = EngineLoop.s_EndOfFrame.ToArray();
            EngineLoop.s_EndOfFrame.Clear();
            foreach (Coroutine co in waiting)
            {
                if (co.m_Done)
                {
                    continue;
                }
                if (!IsOwnerRunning(co))
                {
                    co.m_Done = true;
                    continue;
                }
                Step(co);
            }
            EngineLoop.s_Coroutines.RemoveAll(c => c.m_Done);
        }
    }
}
