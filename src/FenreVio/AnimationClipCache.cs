/*
 * Static store of loaded AnimationClips keyed by clip name. It counts how many times each clip has
 * been attached to a component and not yet recycled. CacheAnimClip adds entries, and the first
 * clip stored under a name wins. TryAddClipTo attaches a cached clip to a component and counts it.
 * RecycleClip strips every clip from a component and uncounts the cached ones. ClearCache unloads
 * either everything or only clips with no holders.
 */
using System.Collections.Generic;

using UnityEngine;

namespace FenreVio
{
    /// <summary>
    /// 动作缓存，该类负责将加载的动作缓存到一起，并且完全控制缓存的动作引用
    /// 所以ClearCache的清理不一定会把所有的动作清除
    /// </summary>
    public class AnimationClipCache
    {
        private class AnimationClipInfo
        {
            public AnimationClip ac;
            /// <summary>
            /// Raised by TryAddClipTo and lowered by RecycleClip. ClearCache(false) keeps entries
            /// while it is above zero.
            /// </summary>
            public int refCount;
        }
        static Dictionary<string, AnimationClipInfo> m_acInfoCache = new Dictionary<string, AnimationClipInfo>();

        public static void CacheAnimClip(string name, AnimationClip ac)
        {
            if (m_acInfoCache.ContainsKey(name))
                return;
            AnimationClipInfo ai = new AnimationClipInfo();
            ai.ac = ac;
            ai.refCount = 0;
            m_acInfoCache.Add(name, ai);
        }

        /// <summary>
        /// Returns true without counting when the component already has a clip under that name, so
        /// repeated calls for one component count once. Returns false when the name is not cached.
        /// </summary>
        public static bool TryAddClipTo(string name, Animation animPlayer)
        {
            if (animPlayer == null)
                return false;

            if (animPlayer.GetClip(name))
                return true;

            AnimationClipInfo acInfo = null;
            if (!m_acInfoCache.TryGetValue(name, out acInfo))
            {
                return false;
            }
            animPlayer.AddClip(acInfo.ac, name);
            acInfo.refCount++;

            return true;
        }

        public static void RecycleClip(Animation animPlayer)
        {
            if (animPlayer == null)
                return;

            // Names are gathered first so that the component is not changed while it is being
            // enumerated.
            List<string> removeLst = new List<string>();
            foreach (AnimationState animState in animPlayer)
            {
                removeLst.Add(animState.name);
            }

            for (int i = 0; i < removeLst.Count; ++i)
            {
                // The clip is fetched before removal so that it can be compared with the cached
                // clip by identity.
                AnimationClip clip = animPlayer.GetClip(removeLst[i]);
                animPlayer.RemoveClip(removeLst[i]);
                AnimationClipInfo acInfo = null;
                // Only the cached clips are decremented; clips that came from elsewhere, even under
                // a cached name, are simply removed.
                if (m_acInfoCache.TryGetValue(removeLst[i], out acInfo) && acInfo.ac == clip)
                {
                    acInfo.refCount--;
                }
            }
        }

        public static bool Contains(string name)
        {
            return m_acInfoCache.ContainsKey(name);
        }

        /// <summary>
        /// 清楚缓存
        /// </summary>
        /// <param name="all">是否清理所有的动作</param>
        public static void ClearCache(bool all)
        {
            // With all set, every cached clip is unloaded regardless of its count.
            if (all)
            {
                Dictionary<string, AnimationClipInfo>.Enumerator ite = m_acInfoCache.GetEnumerator();
                while (ite.MoveNext())
                {
                    ResourcesManager.Instance.UnLoadResource(ite.Current.Value.ac);
                }
                m_acInfoCache.Clear();
            }
            else
            {
                // Keys are gathered and removed after the loop, because the dictionary cannot
                // change while it is being enumerated.
                List<string> keyLst = new List<string>();
                Dictionary<string, AnimationClipInfo>.Enumerator ite = m_acInfoCache.GetEnumerator();
                while (ite.MoveNext())
                {
                    AnimationClipInfo ai = ite.Current.Value;
                    if (ite.Current.Value.refCount > 0)
                    {
                        continue;
                    }
                    keyLst.Add(ite.Current.Key);
                    ResourcesManager.Instance.UnLoadResource(ai.ac);
                }
                for (int i = 0; i < keyLst.Count; ++i)
                {
                    m_acInfoCache.Remove(keyLst[i]);
                }
            }
        }

        /// <summary>
        /// Lists each cached name with its count, and logs the list when output is set.
        /// </summary>
        public static string DebugInfo(bool output)
        {
            string info = "AnimCache:";
            Dictionary<string, AnimationClipInfo>.Enumerator ite = m_acInfoCache.GetEnumerator();
            while (ite.MoveNext())
            {
                info = string.Format("{0}\n\tname: {1} count:{2}", info, ite.Current.Key, ite.Current.Value.refCount);
            }
            if (output)
            {
                Debug.Log(info);
            }
            return info;
        }
    }
}
