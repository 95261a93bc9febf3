/*
 * Holds objects that wait on asynchronous loads. On each UpdateWaitResources call it polls them in
 * insertion order through UpdateforWait, and it removes and detaches each one that reports no
 * remaining waits.
 */
using System.Collections.Generic;
using FenreVio;

public class AsyncObjectQueue : Singleton<AsyncObjectQueue>
{
	LinkedList<IAsyncObject> m_asyncObjList = new LinkedList<IAsyncObject>();

	public AsyncObjectQueue()
    {

    }

	public void AddAyncObject(IAsyncObject obj)
    {
		m_asyncObjList.AddLast(obj);
	}

	public void RemoveAyncObject(IAsyncObject obj)
    {
		m_asyncObjList.Remove(obj);
	}

	public void UpdateWaitResources()
    {
		LinkedListNode<IAsyncObject> node = m_asyncObjList.First;
		LinkedListNode<IAsyncObject> pnode = null;
		while (node != null)
        {
			IAsyncObject obj = node.Value;
			if (obj.UpdateforWait())
            {
				obj.m_queue = null;
				m_asyncObjList.Remove(node);
				
				// pnode is never assigned, so after each removal the walk resumes from the head of
				// the list.
				if (pnode == null)
                    node = m_asyncObjList.First;
				else
					node = pnode.Next;
			} 
            else 
            {
				node = node.Next;
			}
		}
	}
}
