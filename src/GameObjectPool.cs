/*
 * Reuses instances of prefabs instead of instantiating each time. Instantiate takes a queued
 * instance of the same original when one exists and otherwise clones it, recording in m_oToMap
 * which original every live instance came from. Recycle resets a returned instance, parks it
 * inactive under a lazily created "poolRoot" object and queues it under its original. It destroys
 * the instance instead when it was not made here, when the pool is over its limit, or when
 * releaseResourcesFlag is set. ReleasePool, ReleaseAll and gc empty the pool to different depths,
 * while ResourcesManager supplies the originals and unloads them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using FenreVio;

/// <summary>
/// 用于解决相同类型的GameObject实例化时间过长的问题
/// 已经解决的问题:
///     1.UI界面的预加载
///     2.大量伤害数字更新不及时的问题
/// 可能存在问题:
///     1.InstantiateWithoutActive实例化的对象(Es: Canvas),因为要激活才能改变物体的层级(MakeSublingsHead)导致修正为active
///     2.暂时是每次从对象池创建出来的对象都会设置到原点[默认在0,0,0],考虑不设置是否会导致对象池膨胀?
/// </summary>
public class GameObjectPool
{
	#region memberdefine

    /// <summary>
    /// Created on first access to Instance and kept in a static field from then on.
    /// </summary>
    private static GameObjectPool _instance = null;

    /// <summary> 最大缓存次数 </summary>
	private int maxCacheCount;	
    /// <summary> 当前已加载的gameobject的总数 </summary>
	private int curCacheCount;

    /// <summary> 清除当前场景所有被创建的GameObject(缓存的除外) </summary>
    public bool releaseResourcesFlag;

    /// <summary> key是ori，value是instantiated gameobject </summary>
	private Dictionary<GameObject, Queue<GameObject>> m_pool;
    /// <summary> key是instantiated gameobject，value是ori gameobject </summary>
	private Dictionary<GameObject, GameObject> m_oToMap;
    /// <summary> 执行缓存对象池缓存对象的挂点 </summary>
    private GameObject rootNode;
    /// <summary> poolgameoobject的layer设为default的白名单,不设置回default可以避免遍历修改一整个gameobject树的layer </summary>
    private HashSet<int> ignoreLayer;
    #endregion

    #region constructfunc

    private GameObjectPool()
    {
        // Default limit of 100 pooled instances, shared across all originals; SetPoolSize changes
        // it.
        maxCacheCount = 100;
        m_pool = new Dictionary<GameObject, Queue<GameObject>>();
        m_oToMap = new Dictionary<GameObject, GameObject>();

        // Objects on these layers keep their layer when pooled; objects on any other layer are set
        // to layer 0 before being queued.
        ignoreLayer = new HashSet<int>() { LayerMask.NameToLayer("Actor"), LayerMask.NameToLayer("UI"),
                LayerMask.NameToLayer("VFX")};
    }

    public static GameObjectPool Instance
    {
        get
        {
            if(_instance == null) _instance = new GameObjectPool();
            return _instance;
        }
    }

    #endregion

    #region outerfunc

    public void SetPoolSize(int max)
    {
        maxCacheCount = max;
    }
	
    /// <summary> 根据path从对象池实例化物体 </summary>
	public GameObject Instantiate(string path)
	{
        try
        {
            // The original comes from ResourcesManager's cache, so the path must have been loaded
            // first; an uncached path returns null without loading anything.
            GameObject ori = ResourcesManager.Instance.GetCache(path) as GameObject;
            if (ori != null)
            {
                Queue<GameObject> queue = null;
                GameObject instantiated = null;
                if (m_pool.TryGetValue(ori, out queue) && queue.Count > 0)
                {
                    // curCacheCount counts only instances waiting in queues, so it drops as soon
                    // as one leaves.
                    instantiated = queue.Dequeue();
                    curCacheCount--;
                    instantiated.SetActive(true);
                    // Detached to the scene root with worldPositionStays false, so its local
                    // transform, set to the origin by Recycle, becomes its world transform.
                    instantiated.transform.SetParent(null, false);
                    // A duplicate key makes Add throw; the catch below logs the error and the
                    // method returns null.
                    m_oToMap.Add(instantiated, ori);
                    return instantiated;
                }
                else
                {
                    // Cloned instances are mapped too, so Recycle can later tell which queue they
                    // belong to.
                    instantiated = Object.Instantiate(ori);
                    m_oToMap.Add(instantiated, ori);
                    return instantiated;
                }
            }
            else
            {
                return null;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(string.Format("Instantiate {0} fail err: {1}", path, e.Message));
            return null;
        }
	}

    /// <summary> 根据从资源池获取到的ori从对象池实例化物体 </summary>
    public GameObject Instantiate(GameObject ori)
    {
        // Works like the path overload but takes the original directly. A null ori throws inside
        // TryGetValue, and the catch logs the error and returns null.
        try
        {
            GameObject instantiated = null;
            Queue<GameObject> queue = null;
            if (m_pool.TryGetValue(ori, out queue) && queue.Count > 0)
            {
                instantiated = queue.Dequeue();
                curCacheCount--;
                instantiated.SetActive(true);
                instantiated.transform.SetParent(null, false);
                m_oToMap.Add(instantiated, ori);
                return instantiated;
            }
            else
            {
                instantiated = Object.Instantiate(ori);
                m_oToMap.Add(instantiated, ori);
                return instantiated;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(string.Format("Instantiate obj ({0}) fail err: {1}", ori == null ? "ori obj is null" : ori.name, e.Message));
            return null;
        }
    }

    /// <summary> 回收gameobject </summary>
	public void Recycle(GameObject go)
	{
        // With the flag set nothing is pooled: if the instance is mapped, its original is unloaded
        // through ResourcesManager, and the instance is destroyed either way.
        if (releaseResourcesFlag)
        {
            GameObject outValue = null;
            if (m_oToMap.TryGetValue(go, out outValue))
            {
                ResourcesManager.Instance.UnLoadResource(outValue);
                m_oToMap.Remove(go);
            }                

            Object.Destroy(go);
        }
        else
        {
            // The parking root is made on the first recycle, and again after ReleasePool or
            // ReleaseAll destroys it.
            if (rootNode == null)
            {
                rootNode = new GameObject("poolRoot");
                rootNode.transform.position = Vector3.zero;
                rootNode.transform.rotation = Quaternion.identity;
            }
            // Position and rotation are reset before parenting with worldPositionStays false, so
            // pooled objects sit at the origin under the root.
            go.transform.position = Vector3.zero;
            go.transform.rotation = Quaternion.identity;
            go.transform.SetParent(rootNode.transform, false);
            go.SetActive(false);
            go.tag = "Untagged";
            
            // Objects not made by this pool are destroyed rather than queued, after already going
            // through the reset above.
            if (!m_oToMap.ContainsKey(go))
            {
                Object.Destroy(go);
                return;
            }
            GameObject ori = m_oToMap[go];
            m_oToMap.Remove(go);
            
            // The limit is checked before enqueueing with a strict greater-than, so with a limit
            // of 100 the queues can reach 101. The next recycle then destroys its object, and gc
            // empties the whole pool.
            if (curCacheCount > maxCacheCount)
            {
                Object.Destroy(go);

                //调用gc，释放资源
                gc();

                return;
            }

            //把由pool置为default层的物体还原(避免设置层级的开销)
            if (!ignoreLayer.Contains(go.layer))
            {
                ECUnityHelper.SetLayer(go, 0);
            }
           
            Queue<GameObject> queue = null;
            if (!m_pool.TryGetValue(ori, out queue))
            {
                queue = new Queue<GameObject>();
                m_pool.Add(ori, queue);
            }
            // Queues are keyed by the original, so only instances of the same prefab are handed
            // back for it.
            queue.Enqueue(go);
            curCacheCount++;
        }
	}
    
    /// <summary> 清除缓存池 </summary>
	public void ReleasePool()
	{
        foreach (var p in m_pool)
        {
			// An original stays loaded while any live instance still maps to it; otherwise it is
			// unloaded.
			if (m_oToMap.ContainsValue(p.Key)) continue;
            
			ResourcesManager.Instance.UnLoadResource(p.Key);
        }
        m_pool.Clear();

        foreach(var p in m_oToMap)
        {
            // A destroyed instance compares equal to null through Unity's equality operator, so
            // this reports instances destroyed without going through Recycle.
            if (p.Key == null)
                Debug.LogError(string.Format("contains a null obj in otomap ori:{0}", p.Value == null ? "null" : p.Value.name));
        }

        // Destroying the root also destroys every parked instance under it.
        Object.Destroy(rootNode);
        rootNode = null;
        curCacheCount = 0;
	}

    /// <summary> 清除预加载池和缓存池的所有数据 </summary>
    public void ReleaseAll()
    {
        // Unlike ReleasePool, nothing is unloaded here. Live instances lose their mapping, so
        // recycling them later destroys them instead of pooling them.
        m_oToMap.Clear();

        m_pool.Clear();
        Object.Destroy(rootNode);
        rootNode = null;
        curCacheCount = 0;
    }
    
    /// <summary>
    /// 清空缓存池子上的所有对象
    /// </summary>
    public void gc()
    {
        // Object.Destroy takes effect at the end of the frame, so childCount stays the same during
        // this loop. rootNode must already exist when this is called.
        for (int i = 0; i < rootNode.transform.childCount; i++)
        {
            var child = rootNode.transform.GetChild(i);
            Object.Destroy(child.gameObject);
        }

        // Queues are emptied but kept, so their originals remain keys in m_pool.
        foreach (var p in m_pool)
            p.Value.Clear();
        curCacheCount = 0;
    }

    /// <summary>
    /// Lists every mapped instance with its original, then the queue length for each original; a
    /// "null" name marks a destroyed object.
    /// </summary>
    public string DebugInfo(bool output)
	{
        string str = "GameObjectPool:";
        str = string.Format("{0}\n\toToMap:", str);
        foreach (var itm in m_oToMap)
        {
            string name = itm.Key == null ? "null" : itm.Key.name;
            string oriName = itm.Value == null ? "null" : itm.Value.name;
            str = string.Format("{0}\n\tname: {1} ori:{2}", str, name, oriName);
        }

        str = string.Format("{0}\n\n\tPool:", str);
        foreach (var itm in m_pool)
        {
            string name = itm.Key == null ? "null" : itm.Key.name;
            string cnt = itm.Value == null ? "null" : itm.Value.Count.ToString();
            str = string.Format("{0}\n\tori: {1} cnt{2}", str, name, cnt);
        }

        if (output)
        {
            Debug.Log(str);
        }
        return str;
    }

    #endregion
}
