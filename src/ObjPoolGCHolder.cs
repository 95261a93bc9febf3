using System;
using System.Collections.Generic;

/// <summary>
/// Knows every object pool (each registers when made, held weakly); GC destroys their idle objects.
/// </summary>
public class ObjPoolGCHolder : Singleton<ObjPoolGCHolder>
{
    private List<WeakReference<StackObjPool>> m_pools = new List<WeakReference<StackObjPool>>();

    public void Register(StackObjPool pool)
    {
        m_pools.Add(new WeakReference<StackObjPool>(pool));
    }

    public void GC()
    {
        StackObjPool pool;
        m_pools.RemoveAll(w => !w.TryGetTarget(out pool));
        foreach (var w in m_pools)
        {
            if (w.TryGetTarget(out pool))
                pool.gc();
        }
    }
}
