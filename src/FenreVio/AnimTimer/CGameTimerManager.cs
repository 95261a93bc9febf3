/*
 * Owns every CGameTimer, handing out integer ids and pooling timer objects. New timers wait in
 * DelayAddDictionary and join GlobalTimerDictionary only in LateTick, so the dictionary that Tick
 * enumerates never changes during the loop. Stopped or expired timers are only marked. LateTick
 * purges them when DictionaryDirty is set and returns their ids and objects. Per frame, call Tick
 * then LateTick. A timer allocated during a frame first ticks on the Tick after the next LateTick.
 */
using System.Collections.Generic;

namespace FenreVio.AnimTimer
{
    public class CGameTimerManager
    {
        private readonly StackObjPool _mTimerPool = new StackObjPool(100);
        private readonly IDAllocer_Int32 _mTimerAllocerInt32 = new IDAllocer_Int32(1);

        /// <summary>
        /// Timers that Tick advances; it is changed only in LateTick.
        /// </summary>
        public Dictionary<int, CGameTimer> GlobalTimerDictionary = new Dictionary<int, CGameTimer>();
        /// <summary>
        /// Timers allocated since the last LateTick.
        /// </summary>
        public Dictionary<int, CGameTimer> DelayAddDictionary = new Dictionary<int, CGameTimer>(); 
        public bool DictionaryDirty;
        public bool AddDirty;

        private readonly List<int> _toDeleteList = new List<int>();

        public static CGameTimerManager Instance
        {
            // Created on first use.
            get{ return _minstance ?? (_minstance = new CGameTimerManager()); }
        }

        /// <summary>
        /// Replaces the instance outright; existing timers and ids go with the old one.
        /// </summary>
        public static void Init()
        {
            _minstance = new CGameTimerManager();
        }

        /// <summary>
        /// A pending timer was never ticked, so it is stopped and released at once. A running one
        /// is only marked, and LateTick removes it.
        /// </summary>
        public void StopTimer(int id)
        {
            if (!GlobalTimerDictionary.ContainsKey(id))
            {
                if (!DelayAddDictionary.ContainsKey(id))
                {
                    return;
                }
                DelayAddDictionary[id].Stop();
                _mTimerAllocerInt32.Collect(DelayAddDictionary[id].id);

                _mTimerPool.recycle(DelayAddDictionary[id]);
                DelayAddDictionary.Remove(id);
                return;
            }
            GlobalTimerDictionary[id].Stop();
            DictionaryDirty = true;
        }

        public int AllocTimer()
        {
            return AllocTimer(null);
        }

        /// <summary>
        /// The timer starts with IsWork true but no events. Call InitTimer before its first Tick,
        /// because Tick reads Events.
        /// </summary>
        public int AllocTimer(object owner)
        {
            // Builds a new timer when the pool is empty or yields another type.
            CGameTimer timer = _mTimerPool.alloc() as CGameTimer ?? new CGameTimer();
            
            timer.id = _mTimerAllocerInt32.AllocID();
            timer.IsWork = true;
            timer.Owner = owner;
            AddDirty = true;
            DelayAddDictionary.Add(timer.id, timer);
            return timer.id;
        }

        public void Tick(float deltaTime)
        {
            foreach(KeyValuePair<int, CGameTimer> p in GlobalTimerDictionary)
            {
                CGameTimer timer = p.Value;
                timer.Tick(deltaTime);
            }
        }

        /// <summary>
        /// Merges pending timers first, so that a timer stopped or expired this frame is also found
        /// by the purge below.
        /// </summary>
        public void LateTick(float deltaTime)
        {
            if (AddDirty)
            {
                foreach(KeyValuePair<int, CGameTimer> p in DelayAddDictionary)
                {
                    GlobalTimerDictionary.Add(p.Key, p.Value);
                }
                AddDirty = false;
                DelayAddDictionary.Clear();
            }

            if (!DictionaryDirty)
            {
                return;
            }

            // Ids are collected first and removed afterwards, because a Dictionary cannot be
            // changed while it is enumerated.
            foreach (KeyValuePair<int, CGameTimer> p in GlobalTimerDictionary)
            {
                CGameTimer timer = p.Value;
                if (timer.IsWork == false)
                {
                    _toDeleteList.Add(timer.id);
                }
            }

            foreach (int each in _toDeleteList)
            {
                _mTimerAllocerInt32.Collect(GlobalTimerDictionary[each].id);

                _mTimerPool.recycle(GlobalTimerDictionary[each]);
                GlobalTimerDictionary.Remove(each);
            }
            _toDeleteList.Clear();
            DictionaryDirty = false;
        }

        /// <summary>
        /// Unknown ids are ignored. Both the pending and running dictionaries are searched.
        /// </summary>
        public void InitTimer(int id, float length, List<TimerEvent> events, float vel = 1.0f, bool limitGfx = false)
        {
            if (DelayAddDictionary.ContainsKey(id))
            {
                DelayAddDictionary[id].Init(length, events, vel, limitGfx);
                return;
            }
            if (GlobalTimerDictionary.ContainsKey(id))
            {
                GlobalTimerDictionary[id].Init(length, events, vel, limitGfx);                
            }

        }

        public void AddTimerEvt(int id, TimerEvent evt)
        {
            // A timer allocated in this frame still waits in DelayAddDictionary and takes its
            // events there.
            if (DelayAddDictionary.ContainsKey(id))
            {
                DelayAddDictionary[id].AddEvent(evt);
                return;
            }
            // Unknown ids are ignored.
            if (!GlobalTimerDictionary.ContainsKey(id))
                return;
            GlobalTimerDictionary[id].AddEvent(evt);
        }

        private static CGameTimerManager _minstance = null;
    }
}
