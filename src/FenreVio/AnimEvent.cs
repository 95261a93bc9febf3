/*
 * Fires timed gfx and sound events while an entity's animations play. AnimEventManager reacts to
 * play, loop and stop events by keeping one AnimEventExector per animation name, held both in a
 * name dictionary and in a list that OnAnimUpdate walks every frame. Each executor adds up elapsed
 * time and fires each static event whose CreateTime, scaled by animRate, has passed, through the
 * owner's PlayGfx or PlaySound. Once every event has fired it reports completion, and the manager
 * drops it and returns it to the pool. When an event has GrpFlag set and AreaGroup is positive,
 * the asset path gets a group suffix from AnimEventStringCache.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FenreVio
{
    internal static class AnimEventStringCache
    {
        /// <summary>
        /// Returns path + "_" + grp, e.g. ("fx/hit", 2) gives "fx/hit_2". The result is cached per
        /// path and group, so repeat calls return the stored string instead of formatting a new
        /// one.
        /// </summary>
        public static string BuildRealPath(string path, int grp)
        {
            var real = path;
            Dictionary<int, string> groupPaths = null;
            if(!s_cache.TryGetValue(path, out groupPaths))
            {
                real = string.Format("{0}_{1}", path, grp);
                groupPaths = new Dictionary<int, string>();
                groupPaths.Add(grp, real);
                s_cache.Add(path, groupPaths);
            }
            else if(!groupPaths.TryGetValue(grp, out real))
            {
                real = string.Format("{0}_{1}", path, grp);   
                groupPaths.Add(grp, real);
            }
            return real;
        }

        /// <summary>
        /// Grows by one entry for each distinct path and group seen; nothing shown ever clears it.
        /// </summary>
        private static Dictionary<string, Dictionary<int, string>> s_cache =
            new Dictionary<string, Dictionary<int, string>>();
    }

    internal class AnimEventExector : INoKeyPoolObj
    {
        public List<IAnimEventStatic> stList;
        public int nextIdx;
        public AnimEventManager mgr;
        public string anim;
        public float animRate = 1f;
        private float timePass;


        /// <summary>
        /// nextIdx moves to one past the last due event found in this pass. Any earlier event that
        /// is not yet due is then skipped for good; when the list is in CreateTime order, this
        /// cannot happen.
        /// </summary>
        public bool OnUpdate(float deltaTime)
        {
            timePass += deltaTime;
            for (int i = nextIdx; i < stList.Count; ++i)
            {
                var item = stList[i];
                // Dividing by animRate follows playback speed: an event at CreateTime 1.0 with a
                // rate of 2 fires after 0.5 s.
                if (timePass >= item.CreateTime/animRate)
                {
                    nextIdx = i + 1;
                    // Matches exact types only, so a subclass of either static type fires nothing.
                    if (item.GetType() == typeof (GfxEventStatic))
                    {
                        GfxEventStatic sItem = (GfxEventStatic) item;
                        var path = sItem.m_gfxPath;
                        if (item.GrpFlag && mgr.AreaGroup > 0)
                        {
                            path = AnimEventStringCache.BuildRealPath(sItem.m_gfxPath, mgr.AreaGroup);
                        }

                        mgr.owner.PlayGfx(path, sItem.m_mountPt, 0, sItem.m_offset,
                            sItem.m_euler, 1.0f, sItem.m_duration, sItem.m_isFollow, true);
                    }
                    else if (item.GetType() == typeof (AudioEventStatic))
                    {
                        AudioEventStatic sItem = (AudioEventStatic) item;
                        var path = sItem.m_audioPath;

                        if (item.GrpFlag && mgr.AreaGroup > 0)
                        {
                            path = AnimEventStringCache.BuildRealPath(sItem.m_audioPath, mgr.AreaGroup);
                        }

                        mgr.owner.PlaySound(path, 5.0f, sItem.m_isFollow,
                            sItem.m_volume);
                    }
                }
            }

            // True once every event has fired; an empty list finishes on its first update.
            return nextIdx >= stList.Count ? true : false;
        }

        public void ShutDown()
        {
            reset();
        }

        /// <summary>
        /// Rewinds to the first event with a new rate, so a looping animation fires its events
        /// again.
        /// </summary>
        public void Loop(float rate)
        {
            nextIdx = 0;
            timePass = 0f;
            animRate = rate;
        }

        #region INoKeyPoolObj

        /// <summary>
        /// animRate is not reset here, but AllocExe sets it on every reuse.
        /// </summary>
        public void reset()
        {
            mgr = null;
            stList = null;
            anim = null;
            nextIdx = 0;
            timePass = 0f;
        }

        public void destory()
        {
        }

        #endregion
    }

    internal class AnimEventManager
    {
        public Entity owner
        {
            get { return m_owner; }
        }

        public int AreaGroup
        {
            get { return m_curAreaGrp; }
            set { m_curAreaGrp = value; }
        }

        public AnimEventManager()
        {
        }

        public void Init(Entity owner)
        {
            m_owner = owner;
        }

        AnimEventExector AllocExe(string anim, float speed, List<IAnimEventStatic> stList)
        {
            // When the pool yields no AnimEventExector, a new one is created. timePass is zero
            // either way, because recycled executors were reset in ShutDown.
            var e = m_pool.alloc() as AnimEventExector;
            if (e == null)
            {
                e = new AnimEventExector();
            }

            e.mgr = this;
            e.animRate = speed;
            e.stList = stList;
            e.nextIdx = 0;
            e.anim = anim;


            return e;
        }

        #region event

        /// <summary>
        /// Playing or looping an animation that already has an executor restarts it instead of
        /// adding a second one. Animations with no static events get no executor at all.
        /// </summary>
        public void OnAnimPlay(string anim, float speed)
        {
            AnimEventExector e;
            if (m_queryExe.TryGetValue(anim, out e))
            {
                e.Loop(speed);
                return;
            }

            var stList = AnimEventStaticManager.GetAnimEvents(anim);

            if (stList == null)
                return;

            e = AllocExe(anim, speed, stList);
            m_queryExe.Add(anim, e);
            m_exeBreathList.Add(e);
        }

        public void OnAnimStop(string anim)
        {
            AnimEventExector e;
            if (!m_queryExe.TryGetValue(anim, out e))
                return;

            // Removed from both collections before recycling, so OnAnimUpdate can no longer reach
            // it.
            m_queryExe.Remove(anim);
            m_exeBreathList.Remove(e);

            e.ShutDown();
            m_pool.recycle(e);
        }

        public void OnAnimUpdate(float deltaTime)
        {
            // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
            for (int i = m_exeBreathList.Count - 1; i >= 0; i--)
            {
                var exe = m_exeBreathList[i];
                if (exe.OnUpdate(deltaTime))
                {
                    m_exeBreathList.RemoveAt(i);
                    m_queryExe.Remove(exe.anim);
                    exe.ShutDown();
                    m_pool.recycle(exe);
                }
            }
        }

        public void OnAnimEvent(AnimEvent evt, string anim, float speed)
        {
            // A single global switch that turns event handling off for every entity.
            if (!AnimEventStaticManager.enableAnimEvent)
            {
                return;
            }

            if (evt == AnimEvent.e_AnimPlay)
            {
                OnAnimPlay(anim, speed);
            }
            else if (evt == AnimEvent.e_AnimLoop)
            {
                OnAnimPlay(anim, speed);
            }
            else if (evt == AnimEvent.e_AnimStop)
            {
                OnAnimStop(anim);
            }
            // other event not cared
        }

        #endregion

        #region var

        private Entity m_owner;
        private int m_curAreaGrp;
        StackObjPool m_pool = new StackObjPool(100);

        /// <summary>
        /// Holds the same executors as m_exeBreathList, keyed by animation name; every add and
        /// remove updates both.
        /// </summary>
        Dictionary<string, AnimEventExector> m_queryExe =
            new Dictionary<string, AnimEventExector>();

        List<AnimEventExector> m_exeBreathList = new List<AnimEventExector>();

        #endregion
    } // AnimEventManager
}
