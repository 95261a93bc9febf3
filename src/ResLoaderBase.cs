/*
 * Base for resource loaders that caches loaded assets by path and schedules asynchronous loads.
 * Requests wait in _waitToLoad, sorted by priority. OnUpdate, once per frame, starts as many as
 * m_maxLoadingCnt allows, polls the running ones, caches finished assets and pools loaders nobody
 * references. Requests for a path already in _queryProcessingMap share its loader, counted by
 * m_refCount.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using AssetBundleSystem;

abstract class ResLoaderBase
{
    protected Dictionary<string, Object> m_cacheData = new Dictionary<string, Object>();
    protected Dictionary<Object, string> m_ObjToPath = new Dictionary<Object, string>();

    protected List<AsyncLoadInfo> _waitToLoad = new List<AsyncLoadInfo>();
    protected Dictionary<string, AsyncLoadInfo> _queryProcessingMap = new Dictionary<string, AsyncLoadInfo>();
    protected LinkedList<AsyncLoadInfo> _loadingList = new LinkedList<AsyncLoadInfo>();
    protected HashSet<AsyncLoadInfo> _toRecycle = new HashSet<AsyncLoadInfo>();

    protected HashSet<Object> m_AlwaysKeepData = new HashSet<Object>();
    /// <summary> 回收站 </summary>
    protected StackObjPool s_pool = new StackObjPool(100);

	/// <summary>
	/// handleWait starts new loads only while _loadingList holds fewer than this.
	/// </summary>
	public int m_maxLoadingCnt = 30;

    /// <summary> 加载资源 </summary>
    public abstract T LoadResources<T>(string path, string ext, AssetBundleUnloadMode mode = AssetBundleUnloadMode.Early, bool alwaysKeep = false) where T : Object;
    public abstract AsyncLoadInfo AsyncLoadResources<T>(string path, string ext, LoadPriority priority, AssetBundleUnloadMode mode = AssetBundleUnloadMode.Early, bool alwaysKeep = false) where T : Object;

    /// <summary> 卸载资源 </summary>
    public abstract void UnloadResources(Object obj);
    
    public void OnUpdate()
    {
        handleWait();
        traversalLoaders();

        // _toRecycle is a set, so a loader flagged from two places in one frame is pooled once.
        foreach (var itm in _toRecycle)
            s_pool.recycle(itm);
        _toRecycle.Clear();
    }

    /// <summary>
    /// 回收资源
    /// </summary>
    public void recycleLoader(AsyncLoadInfo loader)
    {
        // Only the release that brings the count to zero flags the loader. If its path is still in
        // _queryProcessingMap, the load is waiting or running, and handleWait or traversalLoaders
        // pools it when it leaves.
        if (--loader.m_refCount == 0)
        {
            loader.recycleFlag = true;
            if (loader.m_path == null || !_queryProcessingMap.ContainsKey(loader.m_path))
                _toRecycle.Add(loader);
        }
    }

    protected void insertWait(AsyncLoadInfo loader)
    {
        int i = 0;
        foreach (var info in _waitToLoad)
        {
            // Stops before the first entry of lower priority, so equal priorities keep arrival
            // order. Inserting eNormal into [eHigh, eNormal, eLow] lands at index 2.
            if (info.m_loadPriority < loader.m_loadPriority)
                break;
            i++;
        }

        _waitToLoad.Insert(i, loader);
    }

    /// <summary>
    /// 清除缓存
    /// </summary>
    public abstract void ReleaseCache();

    /// <summary>
    /// 处理预加载
    /// </summary>
    private void handleWait()
    {
        if (_waitToLoad.Count == 0)
            return;

        //从预加载队列中，分配异步任务
		while (m_maxLoadingCnt - _loadingList.Count > 0 && _waitToLoad.Count > 0) 
        {
            AsyncLoadInfo loader = _waitToLoad[0];
            _waitToLoad.RemoveAt(0);

            //如果已经被回收，则不进行加载
            if (loader.recycleFlag)
            {
                // A request released while still waiting is dropped without loading, so a later
                // request for that path starts a new loader.
                _queryProcessingMap.Remove(loader.m_path);
                _toRecycle.Add(loader);
            }
            else if (loader.DoLoad())
                _loadingList.AddLast(loader);
            else 
            {
                Debug.LogError(string.Format("load asset failed ! path : {0}", loader.m_path));
            }
        }
    }

    /// <summary>
    /// 遍历进行中的异步任务
    /// </summary>
    private void traversalLoaders()
    {
        LinkedListNode<AsyncLoadInfo> node = _loadingList.First;
        LinkedListNode<AsyncLoadInfo> pnode = null;
        while (node != null)
        {
            AsyncLoadInfo loader = node.Value;

            //当前加载任务完了之后，从进行中队列移除
            if (loader.OnUpdate())
            {
                // A load whose OnUpdate reports done leaves the running list whether or not it
                // succeeded; only e_loaded results reach the cache.
                _loadingList.Remove(node);

                if (pnode == null)
                    node = _loadingList.First;
                else
                    node = pnode.Next;

                //移除查询
                _queryProcessingMap.Remove(loader.m_path);

                //加入缓存队列
                if (loader.m_state == LoadState.e_loaded)
                    addToCache(loader);

                // A loader released during its load was held back by recycleLoader and is pooled
                // here.
                if (loader.recycleFlag)
                    _toRecycle.Add(loader);
            }
            else
                node = node.Next;
        }
    }

    public Object GetCache(string path)
    { 
        Object outV = null;
        if (m_cacheData.TryGetValue(path, out outV))
        {
            return outV;
        }
        return null;
    }

    /// <summary>
    /// 如果正在加载则引用计数+1返回该异步任务的加载信息，否则返回null
    /// </summary>
    protected AsyncLoadInfo GetLoadingLoadInfo(string path)
    {
        AsyncLoadInfo outV = null;
        if (_queryProcessingMap.TryGetValue(path, out outV))
        {
            // Joining a load cancels a pending release, so a loader flagged while waiting is
            // loaded after all.
            outV.recycleFlag = false;
            outV.m_refCount++;
            return outV;
        }

        return null;
    }

    /// <summary>
    /// 加入缓存队列
    /// </summary>
    protected virtual void addToCache(AsyncLoadInfo loadinfo)
    {
        m_cacheData.Add(loadinfo.m_path, loadinfo.asset);
        m_ObjToPath.Add(loadinfo.asset, loadinfo.m_path);

        if (loadinfo.m_alwaysKeep)
            m_AlwaysKeepData.Add(loadinfo.asset);
    }
    
    public virtual string DebugInfo(bool output)
    {
        string str = "ResourcesCache";
        foreach(var pair in m_cacheData)
        {
            // Each cached path goes on its own indented line after the ResourcesCache header.
            str = string.Format("{0}\n\tpath: {1}", str, pair.Key);
        }

        if (output)
        {
            Debug.Log(str);
        }

        return str;
    }
}
