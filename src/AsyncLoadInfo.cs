using UnityEngine;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using AssetBundleSystem;
using FenreVio;

/// <summary>
/// 异步加载任务信息基类
/// </summary>
public abstract class AsyncLoadInfo :INoKeyPoolObj
{
    /// <summary> 任务优先级 </summary>
    public LoadPriority m_loadPriority;

    /// <summary> 名称(除后缀) </summary>
    public string m_path;

    /// <summary> 状态 </summary>
    public LoadState m_state = LoadState.e_invalid;

    /// <summary> 是否回收 </summary>
    public bool recycleFlag;
    /// <summary> 是否总是保留在内存里,一些必要的资源会置为true </summary>
    public bool m_alwaysKeep;

    /// <summary> 引用计数 </summary>
    public int m_refCount;


    /// <summary>
    /// Starts at -1 but reset sets it to 0, so pooled instances start from a different value.
    /// </summary>
    public int nCustomData = -1;

    protected AsyncLoadInfo()
    { }


    /// <summary>
    /// 执行加载任务，保证可调用多次
    /// </summary>
    public abstract bool DoLoad();

    /// <summary>
    /// 执行状态更新，负责判断加载任务什么时候完成
    /// </summary>
    public abstract bool OnUpdate();

    public abstract Object asset
    {
        get;
        set;
    }
    public abstract System.Type assetType
    {
        get;
    }

    public abstract void destory();

    public virtual void reset()
    {
        recycleFlag = false;
        m_alwaysKeep = false;
        m_state = LoadState.e_invalid;
        nCustomData = 0;
        m_refCount = 0;
        m_path = null;
    }
}

/// <summary>
/// Resources加载任务
/// </summary>
public class AsyncResourcesLoadInfo : AsyncLoadInfo, INoKeyPoolObj
{
    /// <summary>
    /// 加载到的资源
    /// </summary>
    Object m_asset = null;

    /// <summary>
    /// 资源加载请求
    /// </summary>
    ResourceRequest m_request = null;

    /// <summary>
    /// 是否已改用 inner/ 下的同名资源
    /// </summary>
    bool m_innerTried = false;

    /// <summary>
    /// 资源类型
    /// </summary>
    public System.Type m_assetType = null;

//------------get/set---------------------
    /// <summary>
    /// 加载到的资源
    /// </summary>
    public override Object asset
    {
        get { return m_asset; }
        set
        {
            m_asset = value;
        }
    }
    public override System.Type assetType
    {
        get { return m_assetType; }
    }

    /// <summary>
    /// 执行加载任务，保证可调用多次
    /// </summary>
    public override bool DoLoad()
    {
        // If Resources.LoadAsync returns null, the same path is tried again under the "inner/"
        // prefix.
        m_request = Resources.LoadAsync(m_path, m_assetType);
        if (m_request == null)
        {
            m_request = Resources.LoadAsync(string.Format("inner/{0}", m_path), m_assetType);
        }

        // A null request leaves the load invalid, and OnUpdate then reports it finished without an
        // asset.
        m_state = m_request != null ? LoadState.e_loading : LoadState.e_invalid;
        return true;
    }

    public override bool OnUpdate()
    {
        if (m_state == LoadState.e_loading)
        {
            if (m_request.isDone)
            {
                m_asset = m_request.asset;
                // A path with no asset is tried once more under the "inner/" prefix.
                if (m_asset == null && !m_innerTried)
                {
                    m_innerTried = true;
                    m_request = Resources.LoadAsync(string.Format("inner/{0}", m_path), m_assetType);
                    return false;
                }
                // A finished request with no asset is marked invalid rather than loaded.
                m_state = m_asset == null ? LoadState.e_invalid : LoadState.e_loaded;
                return true;
            }

            return false;
        }

        return true;
    }

    public override void reset()
    {
        m_asset = null;
        m_request = null;
        m_assetType = null;
        m_innerTried = false;
        base.reset();
    }

    public override void destory()
    {
        reset();
    }
}

/// <summary>
/// AssetBundle异步加载任务
/// </summary>
public class ASyncABResourcesLoadInfo : AsyncLoadInfo, INoKeyPoolObj
{
    public string m_realPath;

    private Object m_asset;

    public System.Type m_assetType;

    public AssetBundleSystem.LoadAssetObjAsyncRequest m_result;

    public AssetBundleLoader loader;

    public AssetBundleUnloadMode abUnloadMode = AssetBundleUnloadMode.Early;

    public override Object asset
    {
        get { return m_asset; }
        set
        {
            m_asset = value;
        }
    }
    public override System.Type assetType
    {
        get { return m_assetType; }
    }
    public override bool DoLoad()
    {
        // Unlike the Resources loader, the state is set to loading without any null check on the
        // request.
        m_result = loader.LoadAssetObjectAsync(m_realPath, m_assetType, abUnloadMode);
        m_state = LoadState.e_loading;
        return true;
    }

    public override bool OnUpdate()
    {
        if (m_state == LoadState.e_loading)
        {
            if (m_result.isDone)
            {
                m_asset = m_result.obj;
                m_state = m_asset == null ? LoadState.e_invalid : LoadState.e_loaded;
                return true;
            }
            return false;
        }

        return true;
    }

    public override void reset()
    {
        m_asset = null;
        m_result = null;
        m_assetType = null;
        m_realPath = null;
        loader = null;
        base.reset();
    }

    public override void destory()
    {
        reset();
    }
}

/// <summary>
/// Load lifecycle: queued in _waitToLoad by priority, capped at m_maxLoadingCnt active loads, then
/// cached. A load info is shared by every caller of the same path through _queryProcessingMap and
/// returns to the pool when its reference count reaches zero.
/// </summary>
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
	/// Upper limit on loads in progress at once; waiting loads start only as slots free up.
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

        // Recycling is deferred to the end of the update, so a load info is never pooled while one
        // of the loops above still holds it.
        foreach (var itm in _toRecycle)
            s_pool.recycle(itm);
        _toRecycle.Clear();
    }

    /// <summary>
    /// 回收资源
    /// </summary>
    public void recycleLoader(AsyncLoadInfo loader)
    {
        // Only the caller that brings the count to exactly zero schedules recycling. A load that
        // is still queued or loading is only flagged, and handleWait or traversalLoaders releases
        // it later.
        if (--loader.m_refCount == 0)
        {
            loader.recycleFlag = true;
            if (loader.m_path == null || !_queryProcessingMap.ContainsKey(loader.m_path))
                _toRecycle.Add(loader);
        }
    }

    /// <summary>
    /// Sorted by descending priority, and equal priorities keep the order they arrived in. A new 3
    /// inserted into [5,3,1] lands at index 2.
    /// </summary>
    protected void insertWait(AsyncLoadInfo loader)
    {
        int i = 0;
        foreach (var info in _waitToLoad)
        {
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
            // Reviving a load clears the recycle flag, so a load that dropped to zero references
            // can be picked up again before its update finishes.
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
        // Add throws if the path or the asset is already cached, so each path must complete only
        // one load while it is cached.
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
            str = string.Format("{0}\n\tpath: {1}", str, pair.Key);
        }

        if (output)
        {
            Debug.Log(str);
        }

        return str;
    }
}
