/*
 * Pooled timer that advances CurFrame by deltaTime times Velocity and fires its TimerEvents in
 * frame order as CurFrame passes them. Init must come first, since Tick, Stop and AddEvent read
 * Events. When CurFrame reaches Life, Tick clears IsWork, tells an AnimSetDisplayer owner the time
 * is up, and flags the manager to purge it. reset releases the events and returns the list to
 * TimerEventPool.
 */
using System;
using System.Collections.Generic;
using FenreVio.AnimSet;

namespace FenreVio.AnimTimer
{
    public class CGameTimer : INoKeyPoolObj
    {
        public int id;
        public bool IsWork;
        public float Life;
        public float CurFrame;
        public float Velocity;
        public int CurEventIndex;
        public bool LimitGfx;
        public List<TimerEvent> Events;
        public object Owner;

        public void destory()
        {
            reset();
        }
        /// <summary>
        /// The id becomes -1 here; the manager assigns a real one on the next allocation.
        /// </summary>
        public void reset()
        {
            id = -1;
            IsWork = false;
            Life = 0;
            CurFrame = 0;
            Velocity = 1;
            CurEventIndex = 0;
            if (Events != null)
            {
                for (int i = 0; i < Events.Count; i++)
                {
                    Events[i].Release();
                }
                TimerEventPool.Instance.RecycleEvtList(Events);
                Events = null;
            }
        }

        public void Init(float length, List<TimerEvent> events, float vel=1.0f, bool limitGfx = false)
        {
            Life = length;
            CurFrame = 0;
            Velocity = vel;
            CurEventIndex = 0;
            LimitGfx = limitGfx;
            
            if (events != null)
            {
                Events = events;
                // Sorts a caller's list in place, so AddEvent and Tick can rely on ascending
                // frames.
                Events.Sort();
            }
            else
            {
                Events = TimerEventPool.Instance.allocEvtList();
            }
        }

        /// <summary>
        /// Calls OnKilled on every event, fired or not, and clears IsWork. Removal is left to the
        /// manager.
        /// </summary>
        public void Stop()
        {
            IsWork = false;
            foreach (TimerEvent evt in Events)
            {
                evt.OnKilled();
            }

        }

        public void Tick(float deltaTime)
        {
            if (IsWork == false)
            {
                return;
            }
            CurFrame += deltaTime*Velocity;
            // A long tick can fire several events in a row. CurEventIndex makes sure each one
            // fires once.
            while (Events.Count > CurEventIndex && Events[CurEventIndex].frame <= CurFrame)
            {
                Events[CurEventIndex].OnTime();
                CurEventIndex++;
            }

            // A Life of -1, compared with a small tolerance, means the timer never expires on its
            // own.
            if (CurFrame >= Life && Math.Abs(Life - (-1)) > 0.0001f)
            {
                IsWork = false;
                var ads = Owner as AnimSetDisplayer;
                if (ads != null)
                    ads.TimeUp();

                CGameTimerManager.Instance.DictionaryDirty = true;
            }
        }
        /// <summary>
        /// Inserts after the last event whose frame is less than or equal to the new one, keeping
        /// the list sorted and equal frames in arrival order. Frames [1,3,3,5] plus 3 insert at
        /// index 3.
        /// </summary>
        public void AddEvent(TimerEvent evt)
        {

            for (int i = Events.Count - 1; i >= 0; i--)
            {
                if (Events[i].frame <= evt.frame)
                {
                    Events.Insert(i+1, evt);
                    return;
                }
            }
            Events.Insert(0, evt);
        }
    }
}
