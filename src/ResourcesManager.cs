/*
 * Routes synchronous and asynchronous asset loads to one of two loaders picked at Init: one reads
 * through Resources, the other through an AssetBundleLoader at paths under "assets/resources/".
 * Both keep finished objects in a path-keyed cache with a reverse object-to-path map, return the
 * shared task for a path already in flight, and unload through the same maps. ResourcesManager is
 * the singleton front end that forwards every call to the chosen loader. DefaultResources maps
 * object types to fallback model paths, and SceneLoader_LoadLevel loads scenes either
 * synchronously or through a coroutine that holds activation until AllowSceneActive is called.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AssetBundleSystem;
using FenreVio;
using Object = UnityEngine.Object;

/// <summary>
/// Loader backed by Resources; ext and mode are accepted for the shared signature but not used.
/// </summary>
internal class ResourcesLoader : ResLoaderBase
{
    public ResourcesLoader() : base()
    { }    
    public override T LoadResources<T>(string path, string ext, AssetBundleUnloadMode mode = AssetBundleUnloadMode.Early, bool alwaysKeep = false)
    {
        if (string.IsNullOrEmpty(path))
        {
            Debug.LogError("sync load res by null path");
            return null;
        }
        #region query cache
        Object outobj = null;
        // A cache hit returns right away; if the cached object is not a T, the as cast returns
        // null.
        if (m_cacheData.TryGetValue(path, out outobj))
        {
            return outobj as T;
        }
        // A path being loaded asynchronously returns null rather than being loaded a second time
        // synchronously.
        if(_queryProcessingMap.ContainsKey(path))
        {
            return null;
        }
#endregion

        T obj = Resources.Load<T>(path);
        if (obj == null)
        {
            // 或许用内部模型替代丢失模型
            obj = Resources.Load<T>( string.Format("inner/{0}", path) );
        }
        if (obj != null)
        {
            // The object is cached under the path that was asked for, even when it came from the
            // inner/ fallback, so later calls hit the cache directly.
            m_cacheData.Add(path, obj);
            m_ObjToPath.Add(obj, path);
            if (alwaysKeep)
            {
                m_AlwaysKeepData.Add(obj);
            }
        }
        return obj;
    }

    public override AsyncLoadInfo AsyncLoadResources<T>(string path, string ext, LoadPriority priority, AssetBundleUnloadMode mode = AssetBundleUnloadMode.Early, bool alwaysKeep = false)
    {
        AsyncResourcesLoadInfo info = null;
        if (string.IsNullOrEmpty(path))
        {
            Debug.LogError("async load res by null path");
            // An empty path still gets a pooled task, already e_invalid, so callers can handle it
            // like a failed load.
            info = allocLoader();
            info.m_path = path;
            info.m_state = LoadState.e_invalid;
            return info;
        }
        // A cached object gives a fresh task that is already e_loaded with the object set; it is
        // neither queued nor put in the processing map.
        UnityEngine.Object outobj = GetCache(path);
        if (outobj != null)
        {
            info = allocLoader();
            info.m_path = path;
            info.m_state = LoadState.e_loaded;
            info.m_loadPriority = priority;
            info.m_alwaysKeep = alwaysKeep;
            info.m_assetType = typeof(T);
            info.asset = outobj;
            info.m_refCount = 1;
            return info;
        }
        // A path already in flight returns the same task object, so several callers share it; its
        // reference count is not raised here.
        info = GetLoadingLoadInfo(path) as AsyncResourcesLoadInfo;
        if (info != null)
        {
            return info;
        }
        info = allocLoader();
        info.m_path = path;
        info.m_state = LoadState.e_waiting;
        info.m_loadPriority = priority;
        info.m_assetType = typeof(T);
        info.m_refCount = 1;
        info.m_alwaysKeep = alwaysKeep;
        // The new task goes to insertWait and is recorded in _queryProcessingMap, which
        // LoadResources checks before loading synchronously.
        insertWait(info);
        _queryProcessingMap.Add(path, info);
        return info;
    }

    public override void UnloadResources(UnityEngine.Object obj)
    {
        if(obj == null)
        {
            Debug.LogError("unloadresources by a null obj");
            return;
        }
        // Only the bookkeeping is dropped here; the asset itself is freed when ReleaseCache calls
        // Resources.UnloadUnusedAssets and nothing else references it.
        if(m_ObjToPath.ContainsKey(obj))
        {
            m_cacheData.Remove(m_ObjToPath[obj]);
            m_ObjToPath.Remove(obj);
            m_AlwaysKeepData.Remove(obj);
        }
    }

    AsyncResourcesLoadInfo allocLoader()
    {
        // Takes a recycled task from the shared pool. If the pool is empty or hands back another
        // task type, the as cast yields null and a new task is made.
        AsyncResourcesLoadInfo info = s_pool.alloc() as AsyncResourcesLoadInfo;
        if (info == null)
        {
            info = new AsyncResourcesLoadInfo();
        }

        return info;
    }

    /// <summary>
    /// Drops every cached entry, always-keep objects included, before asking Unity to free
    /// unreferenced assets.
    /// </summary>
    public override void ReleaseCache()
    {
        m_cacheData.Clear();
        m_ObjToPath.Clear();
        Resources.UnloadUnusedAssets();
    }
}

class ABResourcesLoader : ResLoaderBase
{
    /// <summary>
    /// Must be set before any load; ResourcesManager.Init assigns it.
    /// </summary>
    public AssetBundleSystem.AssetBundleLoader m_abLoader;

    /// <summary>
    /// Real paths of synchronously loaded objects; whether a path is in this set decides between
    /// the sync and async unload calls.
    /// </summary>
    private HashSet<string> m_syncPath = new HashSet<string>();
    /// <summary>
    /// Bundle path for each cached object, needed because unloads go by bundle path rather than by
    /// the short path.
    /// </summary>
    private Dictionary<UnityEngine.Object, string> m_objToRealpath = new Dictionary<Object, string>();

    public ABResourcesLoader()
        : base()
    { }
    public override T LoadResources<T>(string path, string ext, AssetBundleUnloadMode mode = AssetBundleUnloadMode.Early, bool alwaysKeep = false)
    {
        if (string.IsNullOrEmpty(path))
        {
            Debug.LogError("sync load res by null path");
            return null;
        }

        #region query cache
        Object outobj = null;
        if (m_cacheData.TryGetValue(path, out outobj))
        {
            return outobj as T;
        }

        // Unlike the Resources loader, a sync request for a path in flight is also logged as an
        // error.
        if (_queryProcessingMap.ContainsKey(path))
        {
            Debug.LogError(string.Format("{0} is async loading", path));
            return null;
        }
        #endregion

        // For example, path "ui/main" with ext ".prefab" gives "assets/resources/ui/main.prefab".
        string realPath = string.Format("assets/resources/{0}{1}", path, ext);
        T obj = m_abLoader.LoadAssetObject<T>(realPath, mode).obj as T;
        if (obj != null)
        {
            addObjToCache(obj, path, realPath, alwaysKeep);
            // Recorded so that a later unload of this object uses the synchronous unload call.
            m_syncPath.Add(realPath);
        }

        return obj;
    }

    public override AsyncLoadInfo AsyncLoadResources<T>(string path, string ext, LoadPriority priority, AssetBundleUnloadMode mode = AssetBundleUnloadMode.Early, bool alwaysKeep = false)
    {
        ASyncABResourcesLoadInfo info = null;
        if (string.IsNullOrEmpty(path))
        {
            Debug.LogError("async load res by null path");
            // The invalid task for an empty path has no path, loader or priority set.
            info = allocLoader();
            info.m_state = LoadState.e_invalid;
            return info;
        }

        string realPath = string.Format("assets/resources/{0}{1}", path, ext);
        UnityEngine.Object outobj = GetCache(path);
        if (outobj != null)
        {
            info = allocLoader();
            info.m_path = path;
            info.m_realPath = realPath;
            info.m_state = LoadState.e_loaded;
            info.m_loadPriority = priority;
            info.m_alwaysKeep = alwaysKeep;
            info.m_assetType = typeof(T);
            info.asset = outobj;
            info.loader = m_abLoader;
            info.m_refCount = 1;
            info.abUnloadMode = mode;
            return info;
        }

        // A path already in flight returns the shared task, as in the Resources loader.
        info = GetLoadingLoadInfo(path) as ASyncABResourcesLoadInfo;
        if (info != null)
        {
            return info;
        }

        info = allocLoader();
        info.m_path = path;
        info.m_realPath = realPath;
        info.m_state = LoadState.e_waiting;
        info.m_loadPriority = priority;
        info.m_alwaysKeep = alwaysKeep;
        info.loader = m_abLoader;
        info.m_assetType = typeof(T);
        info.m_refCount = 1;
        info.abUnloadMode = mode;
        // Async loads are not added to m_syncPath, so their objects are later released with
        // UnloadAssetObjectAsync.
        insertWait(info);
        // inset map
        _queryProcessingMap.Add(path, info);
        return info;
    }

    public override void UnloadResources(UnityEngine.Object obj)
    {
        if (obj == null)
        {
            Debug.LogError("unloadresources by a null obj");
            return;
        }

        if (m_ObjToPath.ContainsKey(obj))
        {
            string lowerPath = m_ObjToPath[obj];
            m_cacheData.Remove(lowerPath);
            m_ObjToPath.Remove(obj);
            m_AlwaysKeepData.Remove(obj);

            // The indexer throws if no real path was recorded for the object.
            string realpath = m_objToRealpath[obj];
            m_objToRealpath.Remove(obj);
            // Remove both tests membership and clears it, choosing the matching unload call in one
            // step.
            if( m_syncPath.Remove(realpath) )
            {
                m_abLoader.UnloadAssetObject(realpath, obj);
            }
            else
            {
                m_abLoader.UnloadAssetObjectAsync(realpath, obj);
            }
        }
    }

    ASyncABResourcesLoadInfo allocLoader()
    {
        ASyncABResourcesLoadInfo info = s_pool.alloc() as ASyncABResourcesLoadInfo;
        if (info == null)
        {
            info = new ASyncABResourcesLoadInfo();
        }
        return info;
    }

    public override void ReleaseCache()
    {
        List<string> removeList = new List<string>();
        var enumer = m_cacheData.GetEnumerator();
        while(enumer.MoveNext())
        {
            Object o = enumer.Current.Value;
            // Always-keep objects survive a release, along with all of their map entries.
            if(m_AlwaysKeepData.Contains(o))
            {
                continue;
            }
            
            string lowPath = enumer.Current.Key;
            // Keys are collected and removed after enumeration, because m_cacheData cannot change
            // while it is being enumerated; the other maps can change freely.
            removeList.Add(lowPath);
            string abPath = m_objToRealpath[o];
            m_ObjToPath.Remove(o);
            m_objToRealpath.Remove(o);
            if( m_syncPath.Remove(abPath) )
            {
                m_abLoader.UnloadAssetObject(abPath, o);
            }
            else
            {
                m_abLoader.UnloadAssetObjectAsync(abPath, o);
            }            
        }
        enumer.Dispose();
        for(int i=0;i<removeList.Count;++i )
        {
            m_cacheData.Remove( removeList[i] );
        }
        removeList.Clear();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// A task of any other type makes the cast null, and the next line then throws.
    /// </summary>
    protected override void addToCache(AsyncLoadInfo loadinfo)
    {
        ASyncABResourcesLoadInfo aloadinfo = loadinfo as ASyncABResourcesLoadInfo;
        addObjToCache(aloadinfo.asset, aloadinfo.m_path, aloadinfo.m_realPath, aloadinfo.m_alwaysKeep);
    }

    void addObjToCache(UnityEngine.Object obj, string lowPath, string realPath, bool alwaysKeep )
    {
        try
        {
            // A duplicate path or object makes Add throw. The error is logged with the path, and
            // any maps already added to in this call keep their entries.
            m_cacheData.Add(lowPath, obj);
            m_ObjToPath.Add(obj, lowPath);
            m_objToRealpath.Add(obj, realPath);
            if (alwaysKeep)
            {
                m_AlwaysKeepData.Add(obj);
            }
        }
        catch(Exception e)
        {
            Debug.LogError( string.Format("{0} {1}",e.Message,lowPath) );
        }        
    }
}


/// <summary>
/// Fallback model paths by entity kind.
/// </summary>
public static class DefaultResources
{
    public static string defaultComResPath = "models/defaultmodel/default_com";
    public static string defaultCharacterResPath = "models/defaultmodel/default_char";
    public static string defaultObjResPath = "models/defaultmodel/default_obj";
    public static string defaultBuildResPath = "models/defaultmodel/default_build";
    public static string defaultPickResPath = "models/defaultmodel/default_pickup";    

    public static string GetDefaultResPathByObjectType( ObjectType ot )
    {
        // Checks run in the order character, object, pickup, build; the first match wins, and
        // anything else gets the common model.
        string defaultResPath = defaultComResPath;
        if (Entity.isChar(ot))
        {
            defaultResPath = defaultCharacterResPath;
        }
        else if (Entity.isObj(ot))
        {
            defaultResPath = defaultObjResPath;
        }
        else if (Entity.isPickup(ot))
        {
            defaultResPath = defaultPickResPath;
        }
        else if (Entity.isBuild(ot))
        {
            defaultResPath = defaultBuildResPath;
        }
        return defaultResPath;
    }
}


public class ResourcesManager
{
    ResourcesManager()
    {

    }
    static ResourcesManager _instance = null;
    public static ResourcesManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ResourcesManager();
            }
            return _instance;
        }
    }
    #region obj

    /// <summary>
    /// Null until Init runs, so every forwarding method below needs Init to have been called first.
    /// </summary>
    ResLoaderBase m_resLoader;
    /// <summary>
    /// Must be set before Init to pick the bundle loader; scene loads read it on every call.
    /// </summary>
    public bool useABResources = false;
    public void Init()
    {
        if (useABResources)
        {
            // The bundle loader is taken from CGame.Instance.abLoader at the moment Init runs.
            m_resLoader = new ABResourcesLoader()  { m_abLoader = CGame.Instance.abLoader };
        }
        else
        {
            m_resLoader = new ResourcesLoader();
        }
    }

    /// <summary>
    /// Prefab shortcut that fixes the type to GameObject and the extension to ".prefab".
    /// </summary>
    public GameObject LoadGameObject(string path, AssetBundleUnloadMode mode = AssetBundleUnloadMode.Early, bool alwaysKeep = false)
    {
        return m_resLoader.LoadResources<GameObject>(path, ".prefab", mode, alwaysKeep);
    }

    public AsyncLoadInfo AsyncLoadGameObject(string path, LoadPriority priority, AssetBundleUnloadMode mode = AssetBundleUnloadMode.Early, bool alwaysKeep = false)
    {
        return m_resLoader.AsyncLoadResources<GameObject>(path, ".prefab", priority, mode, alwaysKeep);
    }

    public T LoadResource<T>(string path, string ext, AssetBundleUnloadMode mode = AssetBundleUnloadMode.Early, bool alwaysKeep = false) where T : UnityEngine.Object
    {
        return m_resLoader.LoadResources<T>(path, ext, mode, alwaysKeep);
    }

    public AsyncLoadInfo AsyncLoadResource<T>(string path, string ext, LoadPriority priority, AssetBundleUnloadMode mode = AssetBundleUnloadMode.Early, bool alwaysKeep = false) where T : UnityEngine.Object
    {
        return m_resLoader.AsyncLoadResources<T>(path, ext, priority, mode, alwaysKeep);
    }
    #endregion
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

    public void SetMaxSyncLoadingCnt( int count )
    {
        m_resLoader.m_maxLoadingCnt = count;
    }

    public int GetMaxSyncLoadingCnt()
    {
        return m_resLoader.m_maxLoadingCnt;
    }

    public string DebugInfo(bool output)
    {
        return m_resLoader.DebugInfo(output);
    }

}

/// <summary>
/// Loads one scene at a time; _state blocks a second load while one is in progress.
/// </summary>
public class SceneLoader_LoadLevel
{
    protected LoadState _state = LoadState.e_invalid;
    public LoadState state { get { return _state; } set { _state = value; } }
    AsyncOperation m_op;

    public string m_sceneName;
    public delegate void LoadSceneCompleted();
    public LoadSceneCompleted m_cb;

    Light mSceneLight;

    public void reset()
    {
        _state = LoadState.e_invalid;
        m_op = null;
        m_cb = null;
        mSceneLight = null;
    }

    /// <summary>
    /// Returns false while an async load is in progress. Otherwise the state is set to e_loaded
    /// right after SceneManager.LoadScene returns.
    /// </summary>
    public bool LoadScene(string sceneName, UnityEngine.SceneManagement.LoadSceneMode mode = UnityEngine.SceneManagement.LoadSceneMode.Single )
    {
        if (_state == LoadState.e_loading)
        {
            return false;
        }
        reset();
        _state = LoadState.e_loading;
        m_sceneName = sceneName;
        UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName, mode);        
        _state = LoadState.e_loaded;
        return true;
    }

    /// <summary>
    /// Does nothing while another load is in progress; otherwise it stores cb and starts the
    /// coroutine that matches useABResources.
    /// </summary>
    public void AsyncLoadScene(string sceneName, bool isCombine, int maxVertexNum, LoadSceneCompleted cb, UnityEngine.SceneManagement.LoadSceneMode mode = UnityEngine.SceneManagement.LoadSceneMode.Single)
    {
        if (_state == LoadState.e_loading)
        {
            return;
        }
        reset();
        _state = LoadState.e_loading;        
        m_cb = cb;

        if (ResourcesManager.Instance.useABResources)
        {
            GameEngine.Instance.Ep.StartCoroutine(LoadSceneAsyncFromAB(sceneName, isCombine, maxVertexNum,  mode, this));
        }
        else
        {
            GameEngine.Instance.Ep.StartCoroutine(LoadSceneAsync(sceneName, isCombine, maxVertexNum, mode, this));
        }
    }

    IEnumerator LoadSceneAsync(string sceneName, bool isCombine, int maxVertexNum, UnityEngine.SceneManagement.LoadSceneMode mode, SceneLoader_LoadLevel sl)
    {
        sl.m_op = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, mode);
        // With activation held back, Unity stops progress at 0.9, so this loop ends once loading
        // is done but before the scene is active.
        sl.m_op.allowSceneActivation = false;
        while (sl.m_op.progress < 0.9f)
        {
            yield return null;
        }

        // The state turns e_loaded and the callback runs before activation. The scene activates
        // only after AllowSceneActive is called, which ends the isDone wait below.
        sl._state = LoadState.e_loaded;

        if (sl.m_cb != null)
        {
            sl.m_cb();
        }

        while (!sl.m_op.isDone)
        {
            yield return null;
        }

        // 场景节点树完全建立好了
        PostLoadRes();
        // Combining runs only after activation, when the scene's objects exist.
        if (isCombine)
        {
            Combine(maxVertexNum);            
        }
    }

    IEnumerator LoadSceneAsyncFromAB(string sceneName, bool isCombine, int maxVertexNum, UnityEngine.SceneManagement.LoadSceneMode mode, SceneLoader_LoadLevel sl)
    {
        // For example, sceneName "town" gives "assets/art/Scene/map/town.unity".
        string realPath = string.Format("assets/art/Scene/map/{0}.unity", sceneName);
        LoadSceneAssetBundleAsyncRequest r = CGame.Instance.abLoader.LoadSceneAssetBundleAsync(realPath, AssetBundleUnloadMode.Early);
        while( !r.isDone )
        {
            yield return null;
        }
       
        sl.m_op = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, mode);
        sl.m_op.allowSceneActivation = false;
        while (sl.m_op.progress < 0.9f)
        {
            yield return null;
        }
        // The scene bundle is released once the scene data has loaded, before activation.
        CGame.Instance.abLoader.UnloadSceneAssetBundleAsync(realPath, AssetBundleUnloadMode.Early);
        sl._state = LoadState.e_loaded;

        if (sl.m_cb != null)
        {
            sl.m_cb();
        }

        while (!sl.m_op.isDone)
        {
            yield return null;
        }

        // 场景节点树完全建立好了
        PostLoadRes();
        if (isCombine)
        {
            Combine(maxVertexNum);
        }
    }

    public void SetSceneQuality(int qualityLv)
    {
        if (mSceneLight == null)
        {
            return;
        }

        // Level_1 turns the light off, Level_2 turns it on without shadows, and Level_3 turns it
        // on with hard shadows; any other value leaves the light unchanged.
        if (qualityLv == (int)SceneQualityLevel.Level_1)
        {
           mSceneLight.enabled = false;
        }
        else if (qualityLv == (int)SceneQualityLevel.Level_2)
        {
            mSceneLight.enabled = true;
            mSceneLight.shadows = LightShadows.None;
        }
        else if (qualityLv == (int)SceneQualityLevel.Level_3)
        {
            mSceneLight.enabled = true;
            mSceneLight.shadows = LightShadows.Hard;
        }
    }

    public void PostLoadRes()
    {
        // Finds the scene's main light by tag. If there is none, quality changes do nothing until
        // a later scene supplies one.
        GameObject lightObject = GameObject.FindGameObjectWithTag("DirectionalLight");
        if (lightObject == null)
        {
            return;
        }

        mSceneLight = lightObject.GetComponent<Light>();
        SetSceneQuality((int)GameSceneManager.instance.Qualitylv);
    }

    void Combine(int maxVertexNum)
    {
        GameObject artRoot = GameObject.Find("artroot");
        if (artRoot == null)
        {
            return;
        }

        // FindObjectsOfType returns active objects only, so inactive objects under artroot are
        // never combined.
        GameObject[] gameObjects = (GameObject[])Object.FindObjectsOfType(typeof(GameObject));
        if (gameObjects == null || gameObjects.Length < 1)
        {
            return;
        }

        Transform artTF = artRoot.transform;
        List<GameObject> listGO = new List<GameObject>();

        for (int i = 0; i < gameObjects.Length; i++)
        {
            GameObject gItem = gameObjects[i];
            if (gItem == null || !gItem.transform.IsChildOf(artTF) || gItem.tag == "NoCombine")
            {
                continue;
            }

            MeshRenderer meshRenderer = gItem.GetComponent<MeshRenderer>();
            // Only renderers with exactly one shared material qualify.
            if (meshRenderer == null
                || meshRenderer.sharedMaterial == null
                || meshRenderer.sharedMaterials == null || meshRenderer.sharedMaterials.Length != 1)
            {
                continue;
            }

            MeshFilter meshFilter = gItem.GetComponent<MeshFilter>();
            if (meshFilter != null)
            {
                Mesh mesh = meshFilter.sharedMesh;
                // Meshes above maxVertexNum are skipped; for example, a mesh with 1200 vertices is
                // skipped under a limit of 1000. An object with no MeshFilter is still added.
                if (mesh != null && mesh.vertexCount > maxVertexNum)
                {
                    continue;
                }
            }

            listGO.Add(gItem);
        }

        if (listGO.Count < 1)
        {
            return;
        }

        gameObjects = listGO.ToArray();
        // The chosen objects are statically batched with artRoot as the batch root.
        StaticBatchingUtility.Combine(gameObjects, artRoot);
    }

    public void AllowSceneActive()
    {
        // Lets a load started by AsyncLoadScene finish activating; m_op is null until that
        // coroutine creates the operation.
        m_op.allowSceneActivation = true;
    }
}
