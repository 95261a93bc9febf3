/*
 * Pools clones of loaded Unity assets, keyed by the asset they were cloned from. InstantiateObject
 * reuses a queued clone of that asset or makes a new one, and records which asset each handed-out
 * clone came from. Recycle uses that record to queue the clone again. The pool is a singleton per
 * type, and ReleaseCache destroys everything queued.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FenreVio;

namespace FenreVio
{
    public class TUnityObjectPool<T> : Singleton<TUnityObjectPool<T>> where T:UnityEngine.Object
    {
        int curCacheCount = 0;
        int maxCacheCount = 100;
        Dictionary<T, Queue<T>> m_cacheData = new Dictionary<T, Queue<T>>();

        /// <summary>
        /// Maps each clone currently handed out to its source asset; an entry is removed when its
        /// clone is recycled.
        /// </summary>
        Dictionary<T, T> m_oToMap = new Dictionary<T, T>();

        public T InstantiateObject( string path, string ext )
        {
            T orin = ResourcesManager.Instance.LoadResource<T>( path, ext );
            Queue<T> cache = null;            
            if(m_cacheData.TryGetValue(orin, out cache))
            {
                if( cache.Count > 0 )
                {
                    T t = cache.Dequeue();
                    curCacheCount--;
                    m_oToMap.Add(t, orin);
                    return t;
                }
            }

            T neo = GameObject.Instantiate( orin );
            m_oToMap.Add(neo, orin);
            return neo;
        }

        public void Recycle(T node)
        {
            // Objects this pool did not hand out, including ones still out when ReleaseCache ran,
            // are destroyed instead of queued.
            if (!m_oToMap.ContainsKey(node))
            {
                GameObject.Destroy(node);
                return;
            }
            T key = m_oToMap[node];
            m_oToMap.Remove(node);

            // Checked before enqueueing, so with the limit of 100 a node is still queued at a
            // count of exactly 100, and the total can reach 101.
            if(curCacheCount > maxCacheCount)
            {
                GameObject.Destroy(node);
                return;
            }

            Queue<T> cache = null;
            if(!m_cacheData.TryGetValue(key, out cache))
            {
                cache = new Queue<T>();
                m_cacheData.Add(key,cache);
            }
            cache.Enqueue(node);
            curCacheCount++;
        }

        public void ReleaseCache()
        {
            m_oToMap.Clear();
            var enumer = m_cacheData.GetEnumerator();
            while (enumer.MoveNext())
            {
                var objQueueEnumer = enumer.Current.Value.GetEnumerator();
                while(objQueueEnumer.MoveNext())
                {
                    GameObject.Destroy( objQueueEnumer.Current );
                }
                objQueueEnumer.Dispose();
            }
            enumer.Dispose();

            m_cacheData.Clear();
            curCacheCount = 0;
        }
    }
}
