/*
 * Lazily created singleton that sends UI asset loads to one loader chosen by Init. When
 * useABResources is set it uses an asset-bundle loader built on the game's bundle loader,
 * otherwise a Resources loader with a limit of 10. useABResources must be set before Init, and
 * Init must run before any load, update or release call, since all of them use the loader it
 * creates. Public UI loads pass Normal unload mode; the private helpers pass Early.
 */
using UnityEngine;
using AssetBundleSystem;


public class UIResourcesManager
{
    /// <summary>
    /// Private, so instances come only through Instance.
    /// </summary>
    UIResourcesManager()
    {

    }
    static UIResourcesManager _instance = null;
    public static UIResourcesManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UIResourcesManager();
            }
            return _instance;
        }
    }
    #region obj

    ResLoaderBase m_resLoader;
    public bool useABResources = false;

    public void Init()
    {
        if (useABResources)
        {
            m_resLoader = new ABResourcesLoader() { m_abLoader = CGame.Instance.abLoader };
        }
        else
        {
            m_resLoader = new ResourcesLoader();
            // The limit of 10 is set only on this branch; the bundle loader is not given one here.
            m_resLoader.m_maxLoadingCnt = 10;
        }
    }
    
    // UI资料用常驻的方法
    public GameObject LoadUIGameObject(string path)
    {
        return m_resLoader.LoadResources<GameObject>(path, ".prefab", AssetBundleUnloadMode.Normal, false);
    }

    // UI资料用常驻的方法
    public Texture LoadUITexture(string path)
    {
        return m_resLoader.LoadResources<Texture>(path, ".png", AssetBundleUnloadMode.Normal, false);
    }

    // UI资料用常驻的方法
    public AsyncLoadInfo AsyncUILoadGameObject(string path, LoadPriority priority)
    {
        return m_resLoader.AsyncLoadResources<GameObject>(path, ".prefab", priority, AssetBundleUnloadMode.Normal, false);
    }

    #region deprecated

    T LoadResource<T>(string path, string ext) where T : UnityEngine.Object
    {
        return m_resLoader.LoadResources<T>(path, ext, AssetBundleUnloadMode.Early, false);
    }

    AsyncLoadInfo AsyncLoadResource<T>(string path, string ext, LoadPriority priority)
        where T : UnityEngine.Object
    {
        return m_resLoader.AsyncLoadResources<T>(path, ext, priority, AssetBundleUnloadMode.Early, false);
    }
    #endregion
    #endregion
    /// <summary>
    /// Forwards the per-frame update to whichever loader Init created.
    /// </summary>
    public void OnUpdate()
    {
        m_resLoader.OnUpdate();
    }

    public void ReleaseCache()
    {
        m_resLoader.ReleaseCache();
    }

    public void RecycleLoader(AsyncLoadInfo l)
    {
        m_resLoader.recycleLoader(l);
    }

    public void UnLoadResource(UnityEngine.Object obj)
    {
        m_resLoader.UnloadResources(obj);
    }

    public UnityEngine.Object GetCache( string path )
    {
        return m_resLoader.GetCache(path);
    }


}
