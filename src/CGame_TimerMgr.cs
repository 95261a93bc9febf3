/*
 * Lazily created singleton that owns every live CGame_Timer, keyed by id in t_Query. AddNewTimer
 * takes a timer from t_pool or creates one, gives it an id from t_id_allocer and starts it at
 * Time.time; Tick advances each registered timer. Removal is deferred: RemoveTimer only queues a
 * timer, and EndLateTick later drops queued timers from t_Query and recycles them into the pool,
 * so Tick then EndLateTick is the expected per-frame order.
 */
using System.Collections.Generic;
using UnityEngine;

class CGame_TimerMgr
{
    private static CGame_TimerMgr instance;

    public StackObjPool t_pool = new StackObjPool(100);
    public IDAllocer_Int32 t_id_allocer = new IDAllocer_Int32(1);

    private CGame_TimerMgr()
    {

    }

    public static CGame_TimerMgr Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new CGame_TimerMgr();
            }

            return instance;
        }
    }

    public List<CGame_Timer> to_delete_List = new List<CGame_Timer>();
    public Dictionary<int, CGame_Timer> t_Query = new Dictionary<int, CGame_Timer>();
    List<KeyValuePair<int, CGame_Timer>> tick_List = new List<KeyValuePair<int, CGame_Timer>>();
    /// <summary>
    /// Returns the new id, which is the key every other method here takes; no end handler is set. A
    /// duplicate id makes Dictionary.Add throw, and that is logged with the id and rethrown.
    /// </summary>
    public int AddNewTimer(float length, TimerEvent[] events, float velocity = 1.0f, uint loop = 1)
    {
        CGame_Timer timer = t_pool.alloc() as CGame_Timer;
        if (null == timer)
        {
            timer = new CGame_Timer();
        }
        timer.id = t_id_allocer.AllocID();
        timer.Init(Time.time, length, events, null, velocity, loop);

        try
        {
            t_Query.Add(timer.id, timer);

        }
        catch (System.Exception e)

        {

            Debug.Log(string.Format(" id : {0}\n message : {1}\n traceback :{2}", timer.id, e.Message, e.StackTrace));

            throw;

        }
        return timer.id;
    }

    public void SetTimerVelocity(int id, float rate)
    {
        // Unknown ids are ignored here and in StopTimer, ReStartTimer and AddTimerEvt.
        if (!t_Query.ContainsKey(id))
        {
            return;
        }
        t_Query[id].SetVelocity(rate);
    }

    public void StopTimer(int id)
    {
        if (!t_Query.ContainsKey(id))
        {
            return;
        }
        t_Query[id].PauseWork();
    }

    public void ReStartTimer(int id)
    {
        if (!t_Query.ContainsKey(id))
        {
            return;
        }
        t_Query[id].ReStartWork();
    }

    public void Tick(float deltaTime)
    {
        // The loop runs over a copy, since an event or end handler may add a timer; RemoveTimer
        // only queues them.
        tick_List.Clear();
        tick_List.AddRange(t_Query);
        foreach (KeyValuePair<int, CGame_Timer> item in tick_List)
        {
            item.Value.Tick(deltaTime);
        }
    }

    public void EndLateTick(float deltaTime)
    {
        DeleteTimer();
    }
    /// <summary>
    /// An id of -1, or one not in t_Query, is ignored. Queuing the same timer twice is harmless,
    /// because DeleteTimer removes and recycles it only while t_Query still holds its id.
    /// </summary>
    public void RemoveTimer(int id)
    {
        if (-1 != id && t_Query.ContainsKey(id))
        {
            to_delete_List.Add(t_Query[id]);
        }
    }

    void DeleteTimer()
    {
        for (int k = 0; k < to_delete_List.Count; ++k)
        {
            if (t_Query.ContainsKey(to_delete_List[k].id))
            {
                t_Query.Remove(to_delete_List[k].id);
                t_pool.recycle(to_delete_List[k]);
            }
        }
        to_delete_List.Clear();
    }

    /// <summary>
    /// Clears the queue, pool, id allocator and timer table without calling EndWork on the live
    /// timers or recycling them.
    /// </summary>
    public void Release()
    {
        to_delete_List.Clear();



        t_pool.gc();
        t_id_allocer.Clear();
        t_Query.Clear();
    }

    public void AddTimerEvt(int id, TimerEvent evt)
    {
        if (!t_Query.ContainsKey(id))
        {
            return;
        }
        t_Query[id].AddEvent(evt);
    }

}
