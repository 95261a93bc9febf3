/*
 * Plays AnimSets on an entity and tracks each playback as a pooled AnimSetDisplayer.
 * AnimSetDisplayerHolder starts the animation clip, gets a displayer from AnimSetDisplayerManager
 * (which hands out pooled objects and reusable ids), and stores it by id. The displayer turns the
 * set's gfx and sfx entries into timer events and registers a timer with CGameTimerManager.
 * Finishing or stopping only marks the displayer dirty and sets the holder's ListDirty; the
 * holder's LateTick later recycles dirty displayers. The id returned by PlayAnimSet is the handle
 * that StopAnimSet takes.
 */
using System.Collections.Generic;
using FenreVio.AnimTimer;

namespace FenreVio.AnimSet
{
    public class AnimSetDisplayer : INoKeyPoolObj
    {
        public int id;
        public int TimerId;
        public string AnimSetName;
        public bool Iterator;
        public AnimSetDisplayerHolder OwnerHolder;
        public bool IsDirty;
        public string AnimName;
        public bool IsCached;
        public bool LimitGfx;

        #region INoKeyPoolObj

        public void destory()
        {
            reset();
        }

        /// <summary>
        /// IsCached true marks a pooled displayer, which TimeUp ignores; AllocDisplayer sets it
        /// back to false. LimitGfx is not cleared here.
        /// </summary>
        public void reset()
        {
            id = -1;
            TimerId = -1;
            AnimSetName = string.Empty;
            Iterator = false;
            OwnerHolder = null;
            IsDirty = false;
            AnimName = string.Empty;
            IsCached = true;
        }

        #endregion

        public int PlayAnimSet(string name, bool iterate = false, bool limitGfx = false)
        {
            AnimSetName = name;

            global::AnimSet animSet;
            try
            {
                // An unknown name makes the indexer throw. The displayer then marks itself dirty
                // and returns -1, but stays in the holder until LateTick.
                animSet = AnimSetMgr.Instance.anim_name_Dic[name];
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError(e.Message);
                IsDirty = true;
                OwnerHolder.ListDirty = true;
                return -1;
            }

            var tmpEvList = CreateTimerEvent(animSet, OwnerHolder.Owner, limitGfx);

            // A new timer is allocated on each call, including the restarts made from TimeUp.
            TimerId = CGameTimerManager.Instance.AllocTimer(this);
            Iterator = iterate;
            LimitGfx = limitGfx;

            //AnimSet持续的时间
            float time = GetLongestTime(animSet);

            // time is -1 when any gfx entry has inf set.
            CGameTimerManager.Instance.InitTimer(TimerId, time, tmpEvList, 1, limitGfx);

            // The same id is kept across repeats, so the caller's handle stays valid.
            return id;
        }

        private static List<TimerEvent> CreateTimerEvent( global::AnimSet animSet, Entity owner, bool limitGfx)
        {
            // Adds one timer event per gfx entry, then one per sfx entry, each carrying that
            // entry's offset time.
            var timerEvList = TimerEventPool.Instance.allocEvtList();

            for (int i = 0; i < animSet.gfx_list.Length; i++)
            {
                timerEvList.Add(TimerEventPool.Instance.GetGfxTimerEvent(
                    animSet.gfx_list[i].param,
                    animSet.gfx_list[i].time,
                    limitGfx,
                    owner));
            }
            for (int i = 0; i < animSet.sfx_list.Length; i++)
            {
                timerEvList.Add(TimerEventPool.Instance.GetSfxTimerEvent(
                    animSet.sfx_list[i].param,
                    animSet.sfx_list[i].time,
                    owner));
            }
            return timerEvList;
        }

        /// <summary>
        /// A repeating displayer that is not dirty replays the same set with the same limit flag. A
        /// non-repeating one marks itself for removal, and a dirty repeating one does nothing.
        /// </summary>
        public void TimeUp()
        {
            if (IsCached)
            {
                return;
            }

            if (Iterator && !IsDirty)
            {
                PlayAnimSet(AnimSetName, true, LimitGfx);
            }
            else if (!Iterator)
            {
                IsDirty = true;
                OwnerHolder.ListDirty = true;
            }
        }

        public void StopAnimSet()
        {
            if (OwnerHolder.Owner != null)
            {
                OwnerHolder.Owner.StopAnimation(AnimName);
            }

            CGameTimerManager.Instance.StopTimer(TimerId);
            // Removal happens later in the holder's LateTick.
            IsDirty = true;
            OwnerHolder.ListDirty = true;
        }

        /// <summary>
        /// The first gfx entry with inf returns -1 at once. Otherwise the first positive endTick
        /// (gfx entries before sfx) is returned. Otherwise the result is the largest gfx time +
        /// length or sfx time: gfx at 0.2 with length 1.0 and sfx at 0.5 give 1.2.
        /// </summary>
        private static float GetLongestTime(global::AnimSet set)
        {
            var longestTime = 0.0f;

            foreach (var gfx in set.gfx_list)
            {
                if (gfx.param.inf)
                {
                    return -1;
                }

                if (gfx.param.endTick > 0f)
                {
                    return gfx.param.endTick;
                }

                if (longestTime < gfx.time + gfx.param.length)
                {
                    longestTime = gfx.time + gfx.param.length;
                }
            }
            foreach (var sfx in set.sfx_list)
            {
                if (sfx.param.endTick > 0f)
                {
                    return sfx.param.endTick;
                }

                if (longestTime < sfx.time)
                {
                    longestTime = sfx.time;
                }
            }

            return longestTime;
        }
    }

    public class AnimSetDisplayerHolder
    {
        public Entity Owner;

        public Dictionary<int, AnimSetDisplayer> PlayerDictionary =
            new Dictionary<int, AnimSetDisplayer>();

        public bool ListDirty;

        private readonly List<int> _toDeleteList = new List<int>();

        /// <summary>
        /// Sets whose names contain "common" map their clip name through Owner.BuildRealAnimName.
        /// If the lookup or play throws, the error is logged and a displayer is still created; its
        /// own lookup then fails and the call returns -1.
        /// </summary>
        public int PlayAnimSet(string name, float fadeTime, bool iterate = false, bool limitGfx = false)
        {
            var animName = string.Empty;
            try
            {
                animName = AnimSetMgr.Instance.anim_name_Dic[name].anim;
                if (animName != string.Empty)
                {
                    if (name.Contains("common"))
                    {
                        animName = Owner.BuildRealAnimName(animName);
                    }
                    
                    Owner.PlayAnimation(animName, fadeTime);
                }
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError("PlayAnimSet error, " + name + " , " + e.Message);
            }

            var ad = AnimSetDisplayerManager.Instance.AllocDisplayer();
            ad.OwnerHolder = this;
            ad.IsDirty = false;
            ad.AnimName = animName;

            // Added before it plays, so a play that fails can still be found and removed by
            // LateTick.
            PlayerDictionary.Add(ad.id, ad);

            return ad.PlayAnimSet(name, iterate, limitGfx);
        }

        public void StopAnimSet(int playerId)
        {
            AnimSetDisplayer ad;

            if (PlayerDictionary.TryGetValue(playerId, out ad))
            {
                ad.StopAnimSet();
            }
        }

        public void LateTick(float deltaTime)
        {
            if (!ListDirty)
            {
                return;
            }

            // Ids are collected first, because removing from a dictionary while enumerating it
            // throws.
            foreach (var kv in PlayerDictionary)
            {
                var ad = kv.Value;
                if (ad.IsDirty)
                {
                    _toDeleteList.Add(ad.id);
                }
            }

            foreach (var id in _toDeleteList)
            {
                AnimSetDisplayerManager.Instance.RecycleDisplayer(PlayerDictionary[id]);
                PlayerDictionary.Remove(id);
            }

            _toDeleteList.Clear();
            ListDirty = false;
        }

        /// <summary>
        /// Stops and recycles every displayer at once, without waiting for LateTick.
        /// </summary>
        public void Release()
        {
            foreach (var kv in PlayerDictionary)
            {
                kv.Value.StopAnimSet();
                AnimSetDisplayerManager.Instance.RecycleDisplayer(kv.Value);
            }

            _toDeleteList.Clear();
            PlayerDictionary.Clear();
            Owner = null;
            ListDirty = false;
        }
    }

    public class AnimSetDisplayerManager
    {
        private static AnimSetDisplayerManager _mInstance;
        private readonly StackObjPool _mDisplayerPool = new StackObjPool(100);

        private readonly IDAllocer_Int32 _mDisplayerIdAllocer = new IDAllocer_Int32(1);

        public static AnimSetDisplayerManager Instance
        {
            get { return _mInstance ?? (_mInstance = new AnimSetDisplayerManager()); }
        }

        public AnimSetDisplayer AllocDisplayer()
        {
            var display = _mDisplayerPool.alloc() as AnimSetDisplayer ?? new AnimSetDisplayer();
            // Ids go back to the allocator on recycle and may be handed out again. A stale id kept
            // by a caller could then point at another displayer.
            display.id = _mDisplayerIdAllocer.AllocID();
            display.IsCached = false;

            return display;
        }

        public void RecycleDisplayer(AnimSetDisplayer ad)
        {
            _mDisplayerIdAllocer.Collect(ad.id);
            _mDisplayerPool.recycle(ad);
        }
    }
}
