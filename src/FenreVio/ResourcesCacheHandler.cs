/*
 * Caches loaded resources under a path key and counts references to each one, reachable both by
 * path and by the object itself through two dictionaries kept in step. Callers register an object
 * with CacheRes and then raise or lower its count. ClearCache unloads through ResourcesManager,
 * either every entry or only those whose count is zero or less. DebugInfo groups entries by
 * runtime type and lists each group from highest to lowest count.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using System.Collections.Generic;

namespace FenreVio
{
    class ResourcesCacheHandler : Singleton<ResourcesCacheHandler>
    {
        /// <summary>
        /// Both maps point at the same info objects, and every add and remove touches both so path
        /// and object lookups stay consistent.
        /// </summary>
        protected Dictionary<string, ResourceCacheInfo> m_cacheData = new Dictionary<string, ResourceCacheInfo>();
        protected Dictionary<Object, ResourceCacheInfo> m_objToInfo = new Dictionary<Object, ResourceCacheInfo>();

        /// <summary>
        /// Reused scratch list of keys to drop, because m_cacheData cannot be changed while it is
        /// being enumerated.
        /// </summary>
        List<string> _toRemove = new List<string>();

        public ResourceCacheInfo CacheRes(string lowPath, Object obj)
        {
            ResourceCacheInfo outV = null;
            // An existing entry is returned as is and obj is ignored, so the first object cached
            // for a path wins.
            if (m_cacheData.TryGetValue(lowPath, out outV))
            {
                return outV;
            }

            outV = new ResourceCacheInfo();
            outV.m_lowPath = lowPath;
            outV.m_res = obj;
            m_cacheData.Add(lowPath, outV);
            // Throws if obj is already cached under another path, after the path entry has already
            // been added.
            m_objToInfo.Add(obj, outV);

            return outV;
        }

        /// <summary> 路径和Object两种方式增加引用计数 </summary>
        public int increaseReferenceCount(string lowPath)
        {
            ResourceCacheInfo outV = null;
            // An unknown path or object returns 0 without creating an entry, in this and the other
            // three count methods, so a 0 cannot tell a missing entry from a count that reached
            // zero.
            if (!m_cacheData.TryGetValue(lowPath, out outV))
                return 0;

            return outV.increaseReferenceCount();
        }

        public int increaseReferenceCount(Object res)
        {
            ResourceCacheInfo outV = null;
            if (!m_objToInfo.TryGetValue(res, out outV))
                return 0;

            return outV.increaseReferenceCount();
        }

        /// <summary> 路径和Object两种方式减少引用计数 </summary>
        public int decreaseReferenceCount(string lowPath)
        {
            ResourceCacheInfo outV = null;
            if (!m_cacheData.TryGetValue(lowPath, out outV))
                return 0;

            return outV.decreaseReferenceCount();
        }

        public int decreaseReferenceCount(Object res)
        {
            ResourceCacheInfo outV = null;
            if (!m_objToInfo.TryGetValue(res, out outV))
                return 0;

            return outV.decreaseReferenceCount();
        }

        public bool Contains(string lowPath)
        {
            return m_cacheData.ContainsKey(lowPath);
        }

        public ResourceCacheInfo TryGetCache(string lowPath)
        {
            ResourceCacheInfo info;
            m_cacheData.TryGetValue(lowPath, out info);
            return info;
        }

        public void ClearCache(bool all)
        {
            if (all)
            {
                // Unloads every entry regardless of its count.
                foreach (var itm in m_cacheData)
                    ResourcesManager.Instance.UnLoadResource(itm.Value.m_res);
                m_cacheData.Clear();
                m_objToInfo.Clear();
            }
            else {

                _toRemove.Clear();

                foreach (var itm in m_cacheData)
                {
                    var res = itm.Value;
                    // Only entries whose count is zero or negative are released; entries still
                    // held stay cached.
                    if (itm.Value.getReferenceCount() > 0)
                        continue;

                    _toRemove.Add(itm.Key);
                    m_objToInfo.Remove(res.m_res);
                    ResourcesManager.Instance.UnLoadResource(res.m_res);

                }

                for (int i = 0; i < _toRemove.Count; i ++)
                    m_cacheData.Remove(_toRemove[i]);
            }
        }

        public string DebugInfo(bool output)
        {
            Dictionary<System.Type, List<string>> typeToInfos = new Dictionary<System.Type, List<string>>();
            Dictionary<System.Type, List<int>> typeToCnts = new Dictionary<System.Type, List<int>>();

            foreach (var pair in m_cacheData)
            {
                System.Type t = pair.Value.m_res.GetType();
                List<string> infos = null;
                List<int> cnts = null;

                if (!typeToInfos.TryGetValue(t, out infos))
                {
                    infos = new List<string>();
                    typeToInfos.Add(t, infos);
                }

                if (!typeToCnts.TryGetValue(t, out cnts))
                {
                    cnts = new List<int>();
                    typeToCnts.Add(t, cnts);
                }

                // Finds the insert position that keeps each list in descending count order: the
                // first slot with a smaller count, or the end. For example, counts [5,3] and a new
                // count of 4 give index 1 and [5,4,3]; a new 3 goes after the existing 3.
                int cur = System.Math.Max(0, cnts.Count);
                int cnt = pair.Value.getReferenceCount();
                for (int i = 0; i < cnts.Count; ++i)
                {
                    if (cnts[i] < cnt)
                    {
                        cur = System.Math.Max(i, 0);
                        break;
                    }
                }

                infos.Insert(cur, string.Format("path: {0} count: {1}", pair.Key, cnt));
                cnts.Insert(cur, cnt);
            }

            string str = "ResourcesCache";
            foreach (var pair in typeToInfos)
            {
                str = string.Format("{0}\n{1}:", str, pair.Key.ToString());
                foreach (string info in pair.Value)
                {
                    str = string.Format("{0}\n\t{1}", str, info);
                }
            }
            if (output)
            {
                Debug.Log(str);
            }

            return str;
        }
    }
}
