using System.Collections.Generic;

/// <summary>
/// One stack of idle objects per type key, each holding up to capacityPerKey objects.
/// </summary>
public class ObjArrayPool
{
    private Stack<IKeyPoolObj>[] m_pools;
    private int m_capacity;

    public ObjArrayPool(int keyCount, int capacityPerKey)
    {
        m_pools = new Stack<IKeyPoolObj>[keyCount];
        for (int i = 0; i < keyCount; ++i)
        {
            m_pools[i] = new Stack<IKeyPoolObj>();
        }
        m_capacity = capacityPerKey;
    }

    public object alloc(int key)
    {
        if (m_pools[key].Count == 0)
        {
            return null;
        }
        return m_pools[key].Pop();
    }

    /// <summary>
    /// The object is reset and kept under its own key. One already pooled is skipped, because
    /// callers may recycle the same object twice.
    /// </summary>
    public void recycle(IKeyPoolObj o)
    {
        Stack<IKeyPoolObj> pool = m_pools[o.ObjType];
        if (pool.Contains(o))
        {
            return;
        }
        o.reset();
        if (pool.Count < m_capacity)
        {
            pool.Push(o);
        }
        else
        {
            o.destory();
        }
    }
}
