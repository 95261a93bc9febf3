using System.Collections.Generic;

/// <summary>
/// Idle lists for reuse; a recycled list is emptied, and alloc gives null when none is left.
/// </summary>
public class ListPool<T>
{
    private Stack<List<T>> m_pool = new Stack<List<T>>();

    public List<T> alloc()
    {
        if (m_pool.Count == 0)
        {
            return null;
        }
        return m_pool.Pop();
    }

    public void recycle(List<T> l)
    {
        l.Clear();
        m_pool.Push(l);
    }
}
