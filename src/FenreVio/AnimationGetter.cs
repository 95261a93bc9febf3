/*
 * Resolves a clip name for one character's Animation component. A cached clip is attached
 * directly. Otherwise the clip loads under models/anim/<prefix>/<name> by the cluster's load
 * strategy: synchronously by default, or asynchronously while a default clip stands in. Init
 * attaches every cached clip the cluster lists; Reset drops the references.
 */
using System.Collections.Generic;

using UnityEngine;
namespace FenreVio
{
    class AnimationGetter
    {
        public Animation m_animPlayer;
        public AnimationCluster m_animCluster;
        public string m_prefix;
        public string m_animRootPath;

        public AnimationGetter()
        {
        }

        public void Init(AnimationCluster animCluster, string prefix, Animation animPlayer)
        {
            m_animCluster = animCluster;
            m_animPlayer = animPlayer;
            m_prefix = prefix;
            m_animRootPath = string.Format("{0}/{1}", AnimationConst.animRootPath, prefix);
            Dictionary<string, int>.Enumerator ite = m_animCluster.m_animToStrategyMap.GetEnumerator();
            while (ite.MoveNext())
            {
                AnimationClipCache.TryAddClipTo(ite.Current.Key, m_animPlayer);
            }
        }

        public string GetAnimation(string animName)
        {
            if (animName == null)
            {
                return null;
            }
            if (AnimationClipCache.TryAddClipTo(animName, m_animPlayer))
            {
                return animName;
            }

            // Names missing from the strategy map, or with an index outside m_loadStrategy, fall
            // back to SyncLoad.
            int strategyIdx = -1;
            LoadStrategy ls = LoadStrategy.SyncLoad;
            if (m_animCluster.m_animToStrategyMap.TryGetValue(animName, out strategyIdx)
                && strategyIdx >= 0 && strategyIdx < m_animCluster.m_loadStrategy.Length)
            {
                ls = m_animCluster.m_loadStrategy[strategyIdx].eStrategy;
            }

            string animPATH = string.Format("{0}/{1}", m_animRootPath, animName);

            // Starts the async load and meanwhile returns the default clip, resolving it
            // recursively if needed. The requested clip appears only on a later call, after it has
            // been cached.
            if (ls == LoadStrategy.AyncLoadDefaultAnim)
            {
                AnimationClipLoader.Instance.AsyncLoadAnim(animPATH, animName);
                string defaultAnim = m_animCluster.m_loadStrategy[strategyIdx].defalutAnim;
                if (m_animPlayer.GetClip(defaultAnim))
                    return defaultAnim;
                return GetAnimation(defaultAnim);
            }
            else 
            {
                // Returns null when the sync load fails, so AnimStateMachine plays nothing for
                // that name.
                if (!AnimationClipLoader.Instance.SyncLoadAnim(animPATH, animName))
                {
                    return null;
                }
                // Attaches the newly cached clip and counts it as held by this component.
                AnimationClipCache.TryAddClipTo(animName, m_animPlayer);
                return animName;
            }
        }

        public void Reset()
        {
            m_animPlayer = null;
            m_animCluster = null;
            m_animRootPath = null;			
            m_prefix = null;
        }
    }
}
