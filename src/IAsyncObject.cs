/*
 * Base for objects that wait on a set of asynchronous loads before they can finish.
 * WaitforResource adds a load to a list kept in ascending priority and registers the object with
 * an AsyncObjectQueue, whose update calls UpdateforWait. UpdateforWait hands each finished load to
 * updateForItem or updateForBadResource and reports true once the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public abstract class IAsyncObject
{
    protected List<AsyncLoadInfo> m_waitResources = new List<AsyncLoadInfo>();

    public AsyncObjectQueue m_queue;

    protected bool m_isReady;

    protected IAsyncObject()
    {

    }

    /// <summary>
    /// 计数器+1，等待资源
    /// </summary>
    public virtual void WaitforResource(AsyncObjectQueue theQueue, AsyncLoadInfo loadInfo)
    {
        // Inserts after all entries with the same or lower priority. For example, priorities
        // [1,2,2,3] and a new 2 give index 3.
        int i = 0;
        foreach (var info in m_waitResources)
        {
            if (info.m_loadPriority > loadInfo.m_loadPriority)
                break;
            i++;
        }

        m_waitResources.Insert(i, loadInfo);

        if (theQueue != null)
        {
            m_queue = theQueue;
            // Each call that passes a queue adds this object to it again.
            theQueue.AddAyncObject(this);
        }

        m_isReady = false;
    }

    /// <summary>
	/// 计数器-1
	/// </summary>
    public virtual bool UpdateforWait()
    {
        // Walks backwards so RemoveAt does not shift entries not yet visited; loads still in
        // progress stay in the list for later calls.
        for (int i = m_waitResources.Count - 1; i >= 0; i--)
        {
            AsyncLoadInfo loadInfo = m_waitResources[i];
            if (loadInfo.m_state == LoadState.e_loaded || loadInfo.m_state == LoadState.e_invalid)
            {
                m_waitResources.RemoveAt(i);
                if (loadInfo.m_state == LoadState.e_loaded)
                {
                    updateForItem(loadInfo);
                }
                else
                {
                    updateForBadResource(loadInfo);
                }
            }

        }
        return (m_waitResources.Count == 0);
    }
	
    /// <summary>
    /// 停止等待该资源
    /// </summary>
	public virtual void CancelWaitResources(AsyncLoadInfo loadInfo)
    {
        m_waitResources.Remove(loadInfo);
    }
	
    /// <summary>
    /// 停止等待所有资源
    /// </summary>
	public virtual void CancelAllWaitResources()
    {
        m_waitResources.Clear();
    }

    public bool isProcessing
    {
        // True when nothing is being waited on.
        get { return (m_waitResources.Count == 0); }
    }

    public virtual bool isReady
    {
        get { return m_isReady; }
    }

    protected abstract void updateForItem(AsyncLoadInfo loadInfo);
    protected abstract void updateForBadResource(AsyncLoadInfo loadInfo);
}
