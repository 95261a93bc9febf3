/*
 * Runs single-mode asynchronous scene loads through one SceneLoader_LoadLevel and reacts to
 * Unity's active-scene change. LoadScene announces the load, stores the Lua callback and starts
 * loading. Once the loader reaches the loaded state, AllowActive lets the scene activate, and
 * Unity raises activeSceneChanged, which Init must have subscribed. OnSceneChanged then starts a
 * coroutine that sets up the scene grid and cameras around the player, announces completion, and a
 * frame later calls the Lua callback once.
 */
using UnityEngine;
using System.Collections;

using LuaInterface;
using UnityEngine.SceneManagement;

/// <summary>
/// GameSceneManager。
/// 所有场景加载统管操作。
/// </summary>
public class GameSceneManager
{
    static GameSceneManager _instance = null;

    /// <summary>
    /// Private, so the only instance comes from the instance property.
    /// </summary>
    private GameSceneManager()
    {
    }

    public static GameSceneManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameSceneManager();
            }
            return _instance;
        }
    }

    public string m_currentSceneName = string.Empty;

    /// <summary>
    /// One loader is reused for every scene load.
    /// </summary>
    SceneLoader_LoadLevel m_nextScene = new SceneLoader_LoadLevel();
    string toSceneName = string.Empty;
    /// <summary>
    /// Held from LoadScene until the coroutine calls it; a later LoadScene replaces it.
    /// </summary>
    private LuaFunction _tellLuaSceneLoad;

    QualitySettingLevel mQualityLv = QualitySettingLevel.High;
    public QualitySettingLevel Qualitylv
    {
        get { return mQualityLv; }
        set { mQualityLv = value; }
    }

    public void Init()
    {
        SceneManager.activeSceneChanged += OnSceneChanged;
    }

    /// <summary>
    /// Stores the level as the enum and forwards the raw int to the loader.
    /// </summary>
    public void SetSceneQuality(int lv)
    {
        mQualityLv = (QualitySettingLevel)lv;
        if (null != m_nextScene)
        {
            m_nextScene.SetSceneQuality(lv);
        }
    }

    /// <summary>
    /// Passed to the loader as its callback; activation is allowed only in the e_loaded state.
    /// </summary>
    void AllowActive()
    {
        if (m_nextScene.state == LoadState.e_loaded)
            m_nextScene.AllowSceneActive();
    }

    public void LoadScene(string name, bool isCombine, int maxVertexNum, LuaFunction cb)
    {
        GlobalEventDispatcher.Instance.dispatchEvent(GlobalEvents.e_LoadScene);
        _tellLuaSceneLoad = cb;
        m_nextScene.AsyncLoadScene(name, isCombine, maxVertexNum, AllowActive, LoadSceneMode.Single);
    }

    void OnSceneChanged(Scene previousScene, Scene newScene)
    {
        toSceneName = newScene.name;
        GameEngine.Instance.Ep.StartCoroutine(BeforeEnterSceneUpdate());
    }

    //清理场景
    public void ClearScene()
    {
        //保留主角，防止被销毁
        Object.DontDestroyOnLoad(MainPlayerController.Instance.GetChar().gameObject);
        // The flag stays true while caches and pools are released and is reset once the final
        // collection is done.
        GameObjectPool.Instance.releaseResourcesFlag = true;
        FenreVio.AffectorManager.instance.ClearAll();
        FenreVio.C3DObjectManager.Instance.ClearAll();
        GameEngine.Instance.GfxMgr.ClearAll();
        AudioManager.Instance.Release();
        FenreVio.AnimationClipCache.ClearCache(false);
        FenreVio.ResourcesCacheHandler.instance.ClearCache(false);
        FenreVio.ResourcesWaiterHolder.Cancel();
        FenreVio.C3DSceneGrid.instance.Clear();
        ObjPoolGCHolder.instance.GC();
        FenreVio.RenderEffectSystem.materialPool.ReleaseCache();
        GameObjectPool.Instance.ReleasePool();
        // Forces a collection after every pool and cache has been released.
        System.GC.Collect();
        GameObjectPool.Instance.releaseResourcesFlag = false;
    }

    IEnumerator BeforeEnterSceneUpdate()
    {
        {
            FenreVio.C3DCharacter player = MainPlayerController.Instance.GetChar();

            float mapwidthf = CGamePathFinder.GetMapWidth();
            float mapheightf = CGamePathFinder.GetMapHeight();
            Vector3 playerEntityPos = player.Position;
            // Dimensions under 0.001 mean there is no usable path map, so a 1×1 map is used with
            // the player at its centre, (0.5, 0, 0.5).
            if (mapwidthf < 0.001 || mapheightf < 0.001)
            {
                mapwidthf = 1.0f;
                mapheightf = 1.0f;
                playerEntityPos = new Vector3(0.5f, 0, 0.5f);
            }

            FenreVio.C3DSceneGrid.instance.OnSceneLoaded(mapwidthf, mapheightf);
            FenreVio.C3DSceneGrid.instance.SetTargetPosition(playerEntityPos);

            // Completion is announced after the grid is ready and before the cameras snap to the
            // player.
            GlobalEventDispatcher.Instance.dispatchEvent(GlobalEvents.e_LoadSceneFinished);

            FenreVio.CMainCamera.instance.LookAtImmidiate(player.gameObject);
            FenreVio.CMiniMapCamera.instance.LookAtImmidiate(player.gameObject);

            // Waits one frame before the Lua callback runs.
            yield return null;
        }

        // The callback is called once, then disposed and cleared, so a later scene change without
        // a new LoadScene calls nothing.
        if (null != _tellLuaSceneLoad)
        {
            _tellLuaSceneLoad.Call();
            _tellLuaSceneLoad.Dispose();
            _tellLuaSceneLoad = null;
        }
    }
}
