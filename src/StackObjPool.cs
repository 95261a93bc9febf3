using System.Collections.Generic;

/// <summary>
/// Keeps up to capacity idle objects; alloc hands back the last one recycled, or null when empty.
/// </summary>
public class StackObjPool
{
    private Stack<INoKeyPoolObj> m_pool = new Stack<INoKeyPoolObj>();
    private int m_capacity;

    public StackObjPool(int capacity)
    {
        m_capacity = capacity;
        ObjPoolGCHolder.instance.Register(this);
    }

    public object alloc()
    {
        if (m_pool.Count == 0)
        {
            return null;
        }
        return m_pool.Pop();
    }

    /// <summary>
    /// The object is reset here; one that does not fit is destroyed.
    /// </summary>
    public void recycle(INoKeyPoolObj o)
    {
        o.reset();
        if (m_pool.Count < m_capacity)
        {
            m_pool.Push(o);
        }
        else
        {
            o.destory();
        }
    }

    public void gc()
    {
        while (m_pool.Count > 0)
        {
            m_pool.Pop().destory();
        }
    }
}
