// Stand-in for Unity's coroutines and yield instructions: `yield return null` waits a frame, a nested
// IEnumerator, Coroutine or AsyncOperation is waited for, WaitForSeconds waits on Time.time.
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
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour m_owner;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        Func<bool> m_waiting;
        internal bool m_endOfFrame;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Push(routine);
        }

        internal bool isDone
        {
            get { return m_done; }
        }

        internal void Stop()
        {
            m_done = true;
            m_owner.m_coroutines.Remove(this);
        }

        // Runs the routine until it yields something that is not done yet.
        internal void Step()
        {
            if (m_done)
                return;
            if (m_owner == null || !m_owner.gameObject.activeInHierarchy)
            {
                Stop();
                return;
            }
            if (m_waiting != null && m_waiting())
                return;
            m_waiting = null;
            m_endOfFrame = false;
            while (m_stack.Count > 0)
            {
                IEnumerator top = m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (m_done)
                    return;
                if (!more)
                {
                    m_stack.Pop();
                    continue;
                }
                if (Wait(top.Current))
                    return;
            }
            Stop();
        }

        // Sets up the wait for what a routine yielded; returns false when it needs no wait.
        bool Wait(object yielded)
        {
            if (yielded == null)
            {
                m_waiting = PlayerLoop.NextFrame();
                return true;
            }
            WaitForSeconds seconds = yielded as WaitForSeconds;
            if (seconds != null)
            {
                float until = Time.time + seconds.m_seconds;
                m_waiting = () => Time.time < until;
                return true;
            }
            if (yielded is WaitForEndOfFrame)
            {
                m_endOfFrame = true;
                return true;
            }
            Coroutine co = yielded as Coroutine;
            if (co != null)
            {
                if (co.m_done)
                    return false;
                m_waiting = () => !co.m_done;
                return true;
            }
            AsyncOperation op = yielded as AsyncOperation;
            if (op != null)
            {
                if (op.isDone)
                    return false;
                m_waiting = () => !op.isDone;
                return true;
            }
            IEnumerator nested = yielded as IEnumerator;
            if (nested != null)
            {
                m_stack.Push(nested);
                return false;
            }
            m_waiting = PlayerLoop.NextFrame();
            return true;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool m_isDone;
        float m_progress;

        /// <summary>
        /// Nothing in this base class reads the flag. In Unity, a scene load with the flag false
        /// holds at 0.9 progress until the flag is set true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// A handler added after Finish has run is never called here. Unity calls a handler at once
        /// when it is added to an operation that has already completed.
        /// </summary>
        public event Action<AsyncOperation> completed;

        public bool isDone
        {
            get { return m_isDone; }
        }

        public float progress
        {
            get { return m_isDone ? 1f : m_progress; }
            protected set { m_progress = value; }
        }

        protected AsyncOperation()
        {
            PlayerLoop.s_operations.Add(this);
        }

        // Advances the operation once a frame; an operation finishes by calling Finish.
        protected internal virtual void Update()
        {
            Finish();
        }

        protected void Finish()
        {
            if (m_isDone)
                return;
            m_isDone = true;
            PlayerLoop.s_operations.Remove(this);
            if (completed != null)
                completed(this);
        }
    }
}
