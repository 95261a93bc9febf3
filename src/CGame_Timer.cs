/*
 * Pooled timer that CGame_TimerMgr advances each frame: Tick adds deltaTime times velocity to
 * curTick, fires in order every TimerEvent whose frame has been reached, and when curTick reaches
 * Life either rewinds for another loop or stops, runs AfterEndEvent and asks the manager to remove
 * it. Init must run before Tick or AddEvent, since it creates the event list. reset hands the id
 * back to the manager's allocator and releases the events so the object can be reused from the
 * pool.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class CGame_Timer : INoKeyPoolObj
{
    public int id;
    private bool isWork;
    private float Life;
    private float StartTick;
    private float curTick;
    private float velocity;
    private uint loop;

    /// <summary>
    /// Index of the next event not yet fired; events before it have already run in the current
    /// loop.
    /// </summary>
    private int eventIndex;

    private List<TimerEvent> timerEvents;

    public delegate void AfterEndHandler();
    public AfterEndHandler AfterEndEvent;

    public CGame_Timer()
    {
    }

    public bool AddEvent(TimerEvent new_event)
    {
        insetEvt(new_event);
        return true;
    }

    public void Tick(float deltaTime)
    {
        if (!isWork)
        {
            return;
        }

        curTick += deltaTime * velocity;

        // Every event that is due fires in this Tick, before the timer ends or loops.
        while (timerEvents.Count > eventIndex && timerEvents[eventIndex].frame <= curTick)
        {
            timerEvents[eventIndex].OnTime();
            ++eventIndex;
        }

        // A Life of -1 never ends. With Life 2 and loop 2, the first time curTick reaches 2, loop
        // drops to 1 and curTick and eventIndex restart at 0; the second time, loop reaches 0 and
        // the timer stops.
        if (curTick >= Life && Life != -1.0f)
        {
            --loop;
            if (loop > 0)
            {
                eventIndex = 0;
                curTick = 0;
            }
            else
            {
                isWork = false;
                if (AfterEndEvent != null)
                {
                    AfterEndEvent();
                }
                // RemoveTimer only queues the timer, so it stays registered until the manager's
                // EndLateTick.
                CGame_TimerMgr.Instance.RemoveTimer(id);
            }
        }
    }

    public void Init(float _start, float length, TimerEvent[] events, AfterEndHandler handler = null, float rate = 1.0f, uint _loop = 1)
    {
        isWork = true;
        StartTick = _start;
        Life = length;
        AfterEndEvent = handler;
        eventIndex = 0;
        velocity = rate;
        loop = _loop;

        timerEvents = new List<TimerEvent>();
        if (events != null)
        {
            timerEvents.AddRange(events);
            // Tick stops at the first event that is not yet due, so it depends on this sort
            // putting events in frame order through TimerEvent's own comparison.
            timerEvents.Sort();
        }
    }

    public void SetVelocity(float new_rate)
    {
        velocity = new_rate;
    }
    public void PauseWork()
    {
        isWork = false;
    }

    public void ReStartWork()
    {
        isWork = true;
    }

    /// <summary>
    /// Stops the timer and calls OnKilled on every event, fired or not; it does not remove the
    /// timer from the manager.
    /// </summary>
    public void EndWork()
    {
        isWork = false;
        for (int i = 0; i < timerEvents.Count; ++i)
        {
            timerEvents[i].OnKilled();
        }
    }

    void insetEvt(TimerEvent evt)
    {
        // Scanning from the end places a new event after others with the same frame, so events
        // with equal frames keep the order they were added; it never goes before a fired event.
        for (int k = timerEvents.Count - 1; k >= eventIndex; --k)
        {
            if (timerEvents[k].frame <= evt.frame)
            {
                timerEvents.Insert(k + 1, evt);
                return;
            }
        }
        timerEvents.Insert(eventIndex, evt);
    }

    void ReleaseEvent()
    {
        foreach (TimerEvent evt in timerEvents)
        {
            evt.Release();
        }
    }

    /// <summary>
    /// eventIndex and loop are left for the next Init to set.
    /// </summary>
    public void reset()
    {
        if (id != -1)
        {
            CGame_TimerMgr.Instance.t_id_allocer.Collect(id);
        }

        id = -1;

        Life = 0.0f;
        StartTick = 0.0f;
        curTick = 0.0f;
        velocity = 1.0f;

        ReleaseEvent();
        timerEvents.Clear();

        isWork = false;
        AfterEndEvent = null;
    }

    public void destory()
    {
        reset();
    }
}
