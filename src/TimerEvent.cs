/*
 * Timed events ordered by their fire time, frame, with hooks for firing (OnTime), cancelling
 * (OnKilled) and going back to a pool (Release). The graphics subclass plays an effect at an
 * entity's mount point, the sound subclass plays a 3D sound at or following an entity, and the Lua
 * subclass calls Lua callbacks with a skill table. TimerEventPool hands these subclasses out,
 * filling them through Init and giving each an id. Release sends an event back, and reset returns
 * the id and clears references.
 */
using FenreVio;

public class TimerEvent : ITimer, System.IComparable<TimerEvent>
{
    public float frame;
    /// <summary>
    /// -1 marks an event that holds no allocator id, either after reset or before one is assigned.
    /// </summary>
    public int id;

    public TimerEvent()
    {
    }

    public TimerEvent(float time)
    {
        frame = time;
    }

    public virtual void OnTime()
    {
    }

    public virtual void OnKilled()
    {
    }

    public virtual void Release()
    {
    }

    /// <summary>
    /// Equal frames compare as 0 and there is no tie-break on id, so the sort decides the order
    /// among them. A null obj throws.
    /// </summary>
    public int CompareTo(TimerEvent obj)
    {
        if (frame == obj.frame)
            return 0;
        return frame > obj.frame ? 1 : -1;
    }


}

public class GfxTimerEvent : TimerEvent, INoKeyPoolObj
{
    public Entity entity;
    public int gfxPlayerID = -1;
    public OutLivedGFXParam param;
    public bool limited;

    public GfxTimerEvent()
    {
    }

    public GfxTimerEvent(OutLivedGFXParam param, float time, Entity obj)
        : base(time)
    {
        this.param = param;
        entity = obj;
    }

    public void Init(OutLivedGFXParam param, float time, bool limited, Entity obj)
    {
        this.param = param;
        frame = time;
        entity = obj;
        this.limited = limited;
    }

    public override void OnTime()
    {
        // Exceptions from the mount point lookup or the play call are caught and dropped.
        try
        {
            // When limited is set and the manager reports it is full, nothing plays, and
            // gfxPlayerID keeps its current value, which is -1 after reset.
            if (!limited || !GfxManager.Instance.IsFull)
                gfxPlayerID = GfxManager.Instance.PlayGfx(param.strFilePath, entity.GetMountPoint(param.parentName, param.tag, param.isLink), param.vPos, param.vRot, 1f, param.length, !param.isStatic, param.rotate);
            base.OnTime();
        }
        catch (System.Exception)
        {
        }
    }

    public override void OnKilled()
    {
        // Stops the effect only if OnTime started one.
        if (gfxPlayerID != -1)
        {
            GfxManager.Instance.OnDisplayerStop(gfxPlayerID);
        }
        base.OnKilled();
    }

    public override void Release()
    {
        TimerEventPool.Instance.Recycle(this);
    }

    /// <summary>
    /// Gives the id back to the shared allocator before setting it to -1, so a second reset does
    /// not return it twice. limited is left unchanged because Init overwrites it.
    /// </summary>
    public void reset()
    {
        if (id != -1)
            TimerEventPool.Instance.m_IDAllocer.Collect(id);
        gfxPlayerID = -1;
        entity = null;
        param = null;
        frame = 0f;
        id = -1;
    }

    public void destory()
    {
        reset();
    }
}

public class SfxTimerEvent : TimerEvent, INoKeyPoolObj
{
    public Entity entity;
    public OutLivedSoundParam param;
    public int soundID = -1;

    public SfxTimerEvent()
    {
    }

    public SfxTimerEvent(OutLivedSoundParam param, float time, Entity obj)
        : base(time)
    {
        this.param = param;
        entity = obj;
    }

    public void Init(OutLivedSoundParam param, float time, Entity obj)
    {
        this.param = param;
        frame = time;
        entity = obj;
    }

    public override void OnTime()
    {
        try
        {
            // The sound follows the entity's transform only when isFollow is set; otherwise it
            // plays at the entity's position at firing time.
            soundID = AudioManager.Instance.Play3DSound(param.strFilePath, entity.Position, 10f, param.isFollow ? entity.gameObject.transform : null, 1f);
            base.OnTime();
        }
        catch (System.Exception)
        {
        }
    }

    public override void OnKilled()
    {
        AudioManager.Instance.Stop3DSound(soundID);
        base.OnKilled();
    }

    public override void Release()
    {
        TimerEventPool.Instance.Recycle(this);
    }

    public void reset()
    {
        if (id != -1)
            TimerEventPool.Instance.m_IDAllocer.Collect(id);

        param = null;
        entity = null;
        frame = 0f;
        id = -1;
        soundID = -1;
    }

    public void destory()
    {
        reset();
    }
}


public class LuaSkillTimerEvent : TimerEvent, INoKeyPoolObj
{
    public LuaInterface.LuaFunction onTime;
    public LuaInterface.LuaFunction onKill;
    public LuaInterface.LuaTable skillTab;


    public LuaSkillTimerEvent()
    {

    }

    public void Init(LuaInterface.LuaFunction ontime, LuaInterface.LuaFunction onkill, LuaInterface.LuaTable tab, float time)
    {
        onTime = ontime;
        onKill = onkill;
        skillTab = tab;
        frame = time;
    }


    public override void OnTime()
    {
        // Both callbacks receive skillTab as their only argument and are skipped when unset.
        if (onTime != null)
        {
            onTime.Call(skillTab);
        }
    }

    public override void OnKilled()
    {
        if (onKill != null)
        {
            onKill.Call(skillTab);
        }
    }

    public override void Release()
    {
        TimerEventPool.Instance.Recycle(this);
    }

    public void reset()
    {
        // Each Lua reference is disposed before it is dropped, which releases its hold on the Lua
        // object; then the id is handed back.
        if (skillTab != null)
        {
            skillTab.Dispose();
        }

        skillTab = null;

        if (onTime != null)
        {
            onTime.Dispose();
        }
        onTime = null;
        if (onKill != null)
        {
            onKill.Dispose();
        }
        onKill = null;

        frame = 0f;
        if (id != -1)
            TimerEventPool.Instance.m_IDAllocer.Collect(id);
        id = -1;

    }

    public void destory()
    {
        reset();
    }
}
