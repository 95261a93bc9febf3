using System.Collections.Generic;

/// <summary>
/// Hands out ids from first upwards, reusing collected ones; an id still in use is never given out.
/// </summary>
public class IDAllocer_Int32
{
    private int m_first;
    private int m_next;
    private Stack<int> m_free = new Stack<int>();
    private HashSet<int> m_used = new HashSet<int>();

    public IDAllocer_Int32(int first)
    {
        m_first = first;
        m_next = first;
    }

    public int AllocID()
    {
        int id = m_free.Count > 0 ? m_free.Pop() : m_next++;
        m_used.Add(id);
        return id;
    }

    /// <summary>
    /// Ids that are not in use (never given out, or already collected) are ignored.
    /// </summary>
    public void Collect(int id)
    {
        if (m_used.Remove(id))
        {
            m_free.Push(id);
        }
    }

    public void Clear()
    {
        m_next = m_first;
        m_free.Clear();
        m_used.Clear();
    }
}
