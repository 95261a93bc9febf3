/*
 * Prepares an entity's initial animation clips. Init sorts the names from AnimDB's list into two
 * groups: clips already in AnimationClipCache, queued to be added, and asset paths that still need
 * loading. Loading is done either with DoSyncLoad, or with DoAsyncLoad followed by
 * OnAnimClipLoaded for each finished clip. CheckReady is true once no paths remain, and
 * AddAllClipToAnimation then attaches the queued clips to an Animation component and empties the
 * queue.
 */
using FenreVio;
using System.Collections.Generic;
using UnityEngine;

namespace FenreVio
{
    class AnimIniter
    {
        public AnimIniter()
        {
        }

        public void Init(int initAnimListID, string prefix)
        {
            // Clears both collections, so calling Init again starts from scratch.
            Reset();
            var initAnimList = AnimDB.GetInitAnimSet(initAnimListID);

            if (initAnimList == null)
                return;

            var etr = initAnimList.GetEnumerator();
            while (etr.MoveNext())
            {
                var name = etr.Current;
                if (AnimationClipCache.Contains(name))
                {
                    m_animToAdd.Add(name);
                }
                else
                {
                    // For prefix "hero" and name "run", the path is animRootPath + "/hero/run".
                    m_animPathToLoad.Add(string.Format("{0}/{1}/{2}", AnimationConst.animRootPath, prefix, name));
                }
            }

            etr.Dispose();
        }

        public void AddAllClipToAnimation( Animation animPlayer )
        {
            if ( animPlayer == null )
                return;

            var etr = m_animToAdd.GetEnumerator();
            while ( etr.MoveNext() )
            {
                AnimationClipCache.TryAddClipTo(etr.Current, animPlayer);
            }

            etr.Dispose();
            m_animToAdd.Clear();
        }

        public void OnAnimClipLoaded(AnimationClip ac, string path)
        {
            // The clip is cached and queued under its own name, but removal uses the path
            // argument. That path must equal the queued one, or CheckReady stays false.
            AnimationClipCache.CacheAnimClip(ac.name, ac);
            m_animToAdd.Add(ac.name);
            m_animPathToLoad.Remove(path);
        }

        public bool CheckReady()
        {
            return m_animPathToLoad.Count == 0 ? true : false;
        }

        public void Reset()
        {
            m_animPathToLoad.Clear();
            m_animToAdd.Clear();
        }

        #region LoadRes

        /// <summary>
        /// Starts one load per pending path. Paths stay in the set until OnAnimClipLoaded removes
        /// them.
        /// </summary>
        public void DoAsyncLoad(IAsyncObject owner)
        {
            var etr = m_animPathToLoad.GetEnumerator();
            while ( etr.MoveNext() )
            {
                var loadInfo = ResourcesManager.Instance.AsyncLoadResource<AnimationClip>(etr.Current,
                    AnimationConst.animExt,
                    LoadPriority.eHigh, AssetBundleSystem.AssetBundleUnloadMode.Early, false);
                owner.WaitforResource(Singleton<AsyncObjectQueue>.instance, loadInfo);
            }

            etr.Dispose();
        }

        public void DoSyncLoad()
        {
            var etr = m_animPathToLoad.GetEnumerator();
            while (etr.MoveNext())
            {
                var path = etr.Current;

                var ac = ResourcesManager.Instance.LoadResource<AnimationClip>(etr.Current,
                    AnimationConst.animExt,
                    AssetBundleSystem.AssetBundleUnloadMode.Early, false);

                // A failed load is logged and dropped, and the set is cleared after the loop.
                // CheckReady therefore reports true even if some clips never loaded.
                if (ac != null)
                {
                    var name = ac.name;
                    AnimationClipCache.CacheAnimClip(name, ac);
                    m_animToAdd.Add(name);
                }
                else
                {
                    Debug.LogError(string.Format("load anim {0} failed !", path));
                }
            }

            etr.Dispose();
            m_animPathToLoad.Clear();
        }


        #endregion

        /// <summary>
        /// A set, so the same path is queued only once.
        /// </summary>
        private HashSet<string> m_animPathToLoad = new HashSet<string>();
        private List<string> m_animToAdd = new List<string>();

    } // AnimIniter
}
