/*
 * A singleton, created on first use, that recycles timer events, with one stack pool for each
 * event subclass plus a pool of event lists. Each Get method reuses a pooled event or builds a new
 * one, fills it through Init and assigns an id from m_IDAllocer, which the event's reset hands
 * back. Recycle puts an event back into the pool for its type.
 */
using System.Collections.Generic;
using FenreVio;

public class TimerEventPool
{
    static TimerEventPool m_instance;
    public IDAllocer_Int32 m_IDAllocer = new IDAllocer_Int32(1);
    StackObjPool gfx_Pool = new StackObjPool(100);
    StackObjPool sfx_Pool = new StackObjPool(40);

    StackObjPool luaSkill_Pool = new StackObjPool(40);

    ListPool<TimerEvent> timerEvtListPool = new ListPool<TimerEvent>();

    public static TimerEventPool Instance
    {
        get
        {
            if (m_instance == null)
                m_instance = new TimerEventPool();
            return m_instance;
        }
    }

    public TimerEventPool()
    {
    }

    public GfxTimerEvent GetGfxTimerEvent(OutLivedGFXParam param, float time, bool limitGfx, Entity obj)
    {
        // A null result from the pool or from the cast leads to a new event being built.
        GfxTimerEvent gfxTimerEvent = gfx_Pool.alloc() as GfxTimerEvent;
        if (gfxTimerEvent == null)
        {
            gfxTimerEvent = new GfxTimerEvent();
        }
        gfxTimerEvent.Init(param, time, limitGfx, obj);
        // Each event handed out gets a fresh id, which the event's reset later returns to
        // m_IDAllocer.
        gfxTimerEvent.id = m_IDAllocer.AllocID();

        return gfxTimerEvent;
    }

    public SfxTimerEvent GetSfxTimerEvent(OutLivedSoundParam param, float time, Entity obj)
    {
        SfxTimerEvent sfxTimerEvent = sfx_Pool.alloc() as SfxTimerEvent;
        if (sfxTimerEvent == null)
        {
            sfxTimerEvent = new SfxTimerEvent();
        }
        sfxTimerEvent.Init(param, time, obj);
        sfxTimerEvent.id = m_IDAllocer.AllocID();
        return sfxTimerEvent;
    }

    public LuaSkillTimerEvent GetLuaSkillTimerEvent( LuaInterface.LuaFunction ontime, LuaInterface.LuaFunction onkill, LuaInterface.LuaTable tab, float time)
    {
        LuaSkillTimerEvent luaSkillTimerEvent = luaSkill_Pool.alloc() as LuaSkillTimerEvent;
        if (luaSkillTimerEvent == null)
        {
            luaSkillTimerEvent = new LuaSkillTimerEvent();
        }
        luaSkillTimerEvent.Init(ontime, onkill, tab,time);
        luaSkillTimerEvent.id = m_IDAllocer.AllocID();
        return luaSkillTimerEvent;

    }


    /// <summary>
    /// Sends each event to the pool for its runtime type; any other TimerEvent is ignored.
    /// </summary>
    public void Recycle(TimerEvent te)
    {
        if (te is GfxTimerEvent)
        {
            gfx_Pool.recycle(te as GfxTimerEvent);
        }
        else if (te is SfxTimerEvent)
        {
            sfx_Pool.recycle(te as SfxTimerEvent);
        }
        else if (te is LuaSkillTimerEvent)
        {
            luaSkill_Pool.recycle(te as LuaSkillTimerEvent);
        }
    }

    public List<TimerEvent> allocEvtList()
    {
        List<TimerEvent> ev = timerEvtListPool.alloc();
        // A null from the list pool leads to a new list.
        if (ev == null)
            ev = new List<TimerEvent>();
        return ev;
    }

    public void RecycleEvtList(List<TimerEvent> l)
    {
        timerEvtListPool.recycle(l);
    }
}
