/*
 * Lets any thread hand work to the game thread, where tasks are queued and started as coroutines.
 * AsyncRun enqueues and returns at once. SyncRun wraps the task so that a finish flag is set when
 * it ends, then sleeps in 19 ms steps until the flag is set. Tick, through UpdateTasks, empties
 * the queue and starts each task on GameEngine.Instance.Ep. An Action is turned into a one-step
 * iterator whose first MoveNext runs it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System;
using UnityEngine;

public class CITC
{
    private Queue<IEnumerator> m_taskQueue = new Queue<IEnumerator>();

    // For IEnumerator
    public void SyncRun(IEnumerator task)
    {
        if (null == task)
            return;

        // A blocking wait on the game thread would never end, because only the game thread runs
        // queued tasks, so the call is refused with a warning.
        if (CThread.IsInGameThread())
        {
            CLog.LogFormat(e_LogLevel.Warning, null, "Failed to call CITC.SyncRun from game thread");
            return;
        }

        var finishFlag = new CFinishFlag();
        lock (m_taskQueue)
        {
            m_taskQueue.Enqueue(ToTask(task, finishFlag));
        }

        while (!finishFlag.IsFinished)
            Thread.Sleep(19);
    }

    public void SyncRun(Action callback)
    {
        if (null == callback)
            return;

        if (CThread.IsInGameThread())
        {
            callback();
            return;
        }

        SyncRun(ToTask(callback));
    }

    public void AsyncRun(IEnumerator task)
    {
        if (null == task)
            return;

        lock (m_taskQueue)
        {
            m_taskQueue.Enqueue(task);
        }
    }

    public void AsyncRun(Action callback)
    {
        if (null == callback)
            return;

        AsyncRun(ToTask(callback));
    }

    public void Tick(float DeltaTime)
    {
        UpdateTasks();
    }

    void UpdateTasks()
    {
        while (true)
        {
            IEnumerator task = null;
            lock (m_taskQueue)
            {
                // The lock is held only for the check and the dequeue, so StartCoroutine runs
                // outside it and enqueuing threads are not blocked meanwhile.
                if (0 == m_taskQueue.Count)
                    break;

                task = m_taskQueue.Dequeue();
            }

            GameEngine.Instance.Ep.StartCoroutine(task);
        }
    }

    private IEnumerator ToTask(Action callback)
    {
        callback();
        yield break;
    }

    private IEnumerator ToTask(IEnumerator task, CFinishFlag finishFlag)
    {
        try
        {
            while (task.MoveNext())
                yield return task.Current;
        }
        finally
        {
            // The finally sets the flag whether the task finishes or throws, so SyncRun stops
            // waiting in both cases.
            finishFlag.IsFinished = true;
        }
    }

    private class CFinishFlag
    {
        /// <summary>
        /// Volatile makes the write on the game thread visible to the waiting thread's loop.
        /// </summary>
        public volatile bool IsFinished;
    }
}
