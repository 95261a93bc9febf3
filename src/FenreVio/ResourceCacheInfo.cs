/*
 * Holds one cached resource, the path key it is cached under, and a reference counter that
 * ResourcesCacheHandler raises and lowers; the counter has no floor and can go below zero.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace FenreVio
{
    class ResourceCacheInfo
    {
        public string m_lowPath;
        public Object m_res;

        int m_referenceCnt = 0;

        public int getReferenceCount()
        {
            return m_referenceCnt;
        }

        public int increaseReferenceCount()
        {
            return ++m_referenceCnt;
        }

        public int decreaseReferenceCount()
        {
            return --m_referenceCnt;
        }
    }
}
