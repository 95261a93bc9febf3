/*
 * Describes one pooled asynchronous asset load. A loader fills in path, type, priority and state,
 * DoLoad starts the request, and OnUpdate is polled each frame until it returns true, leaving the
 * state at e_loaded with the asset set or at e_invalid. The abstract base holds the shared
 * bookkeeping (priority, state, reference count, keep flag), and reset clears it so the object can
 * go back to a pool and be reused. One subclass loads through Resources and retries once under an
 * "inner/" prefix; the other asks an AssetBundleLoader for the asset at its bundle path.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using AssetBundleSystem;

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

    /// <summary>
    /// Loaders set this directly when an object is already cached, so a task can report e_loaded
    /// without DoLoad ever being called.
    /// </summary>
    public abstract Object asset
    {
        get;
        set;
    }
    public abstract System.Type assetType
    {
        get;
    }

    /// <summary>
    /// Both subclasses implement this as a plain reset.
    /// </summary>
    public abstract void destory();

    /// <summary>
    /// Subclasses clear their own fields and then call this. m_loadPriority is not cleared here, so
    /// a reused pooled object keeps its old priority until a loader sets it again.
    /// </summary>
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
        // Each call issues a fresh Resources.LoadAsync and replaces any earlier request, which is
        // why calling it again is harmless.
        m_request = Resources.LoadAsync(m_path, m_assetType);
        if (m_request == null)
        {
            m_request = Resources.LoadAsync(string.Format("inner/{0}", m_path), m_assetType);
        }

        // Only the request object is checked here; whether an asset actually exists is known once
        // the request finishes in OnUpdate.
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
                // After the one retry, a missing asset ends as e_invalid. For example, path "ui/a"
                // with nothing at "ui/a" or at "inner/ui/a" takes two polls of a finished request
                // and then reports e_invalid.
                m_state = m_asset == null ? LoadState.e_invalid : LoadState.e_loaded;
                return true;
            }

            return false;
        }

        // Every state other than e_loading counts as finished, so a task still e_waiting before
        // DoLoad also returns true.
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
        // loader and m_realPath must be set before this call; the state becomes e_loading without
        // the returned request being checked.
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
                // A finished request with no object ends as e_invalid; unlike the Resources task,
                // there is no fallback path.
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
