/*
 * Creates the game's subsystems and runs them in order each frame. Instance is built when the type
 * is first used, and its field initializers pick up the effect, network and anim-set singletons.
 * Init must be enumerated to run its setup steps. The tick hooks then split each frame: input,
 * timers and network at BeginTick; CITC tasks at EndTick; cameras, effects and late timers at
 * EndLateTick.
 */
using System;
using System.Collections.Generic;
using FenreVio;
using GNET.Common;
using UnityEngine;

/// <summary>
/// 游戏引擎类
/// </summary>
public class GameEngine
{
    public static  GameEngine        Instance= new GameEngine();
    public FenreVio.CMainCamera    mainCamera;
    public FenreVio.CMiniMapCamera miniMapCamera;

    ///场景fps+构图的类句柄
    public FenreVio.GfxManager     GfxMgr  = FenreVio.GfxManager.Instance;
    ///命令行句柄
    public CCommandLine CmdLine = new CCommandLine();

    ///声音引擎类句柄
    public  AudioManager      AudioMgr;

    public NetwokManager Network = NetwokManager.Instance;

    public CDataManager DataMgr = new CDataManager();

    public CITC Itc = new CITC();

    /// 主驱动脚本
    public MonoBehaviour Ep;

    public AnimSetMgr Anim_SetMgr = AnimSetMgr.Instance;

    /// <summary>
    /// 初始化服务
    /// </summary>
    /// <returns></returns>
    public System.Collections.IEnumerable Init(MonoBehaviour mbEp)
    {
        Ep = mbEp;

        ANativeRuntime.Init();
        Singleton<C3DSceneGrid>.instance.ActiveRadius = GameEntry.Instance.AOIActiveRadius;
        FenreVio.AnimTimer.CGameTimerManager.Init();
        AudioManager.Instance.Setup();
        
        GfxMgr.Setup();

        CmdLine.Init();

        //初始化数据管理器
        DataMgr.InitPaths();

        //网络初始化
        Network.Init();

        yield break;
    }

    /// <summary>
    /// 创建主摄像机
    /// </summary>
    public void CreateMainCamera()
    {
        // The method returns early only when both cameras exist; if just one exists, both are
        // created again.
        if(mainCamera != null && miniMapCamera != null)
            return;

        GameObject objMainCamera = UnityEngine.Object.Instantiate(ResourcesManager.Instance.LoadGameObject("other/MainCamera", AssetBundleSystem.AssetBundleUnloadMode.Early, false)) as GameObject;
        // DontDestroyOnLoad keeps both cameras alive across scene loads.
        UnityEngine.Object.DontDestroyOnLoad(objMainCamera); 

        mainCamera = objMainCamera.GetComponent<FenreVio.CMainCamera>();
        mainCamera.Init();

        GameObject objMiniCamera = UnityEngine.Object.Instantiate(ResourcesManager.Instance.LoadGameObject("other/MiniMapCamera", AssetBundleSystem.AssetBundleUnloadMode.Early, false)) as GameObject;
        UnityEngine.Object.DontDestroyOnLoad(objMiniCamera); 

        miniMapCamera = objMiniCamera.GetComponent<FenreVio.CMiniMapCamera>();
        miniMapCamera.Init();
    }

   
    public void Release()
    {
        NetwokManager.Instance.Close();
        NetwokManager.Instance.DeInit();
    }

    public void BeginTick(float fDeltaTime)
    {
        // 输入引擎
        Inputer.Instance.OnUpdate();

        // 游戏定时器
        FenreVio.AnimTimer.CGameTimerManager.Instance.Tick(fDeltaTime);

        Network.Tick(fDeltaTime);
    }

    public void EndTick(float fDeltaTime)
    {
        // This is the point where work queued from other threads through CITC starts on the game
        // thread.
        Itc.Tick(fDeltaTime);
    }

    public void BeginLateTick(float fDeltaTime)
    {
    }

    public void EndLateTick(float fDeltaTime)
    {
        if ( mainCamera != null )
        {
            mainCamera.OnLateUpdate(fDeltaTime);
        }

        ///minimap
        if ( miniMapCamera != null )
        {
            miniMapCamera.OnLateUpdate(fDeltaTime);
        }

        // Effects update after the cameras, so bound effects follow positions set earlier in the
        // same late tick.
        GfxMgr.OnLateUpdate(fDeltaTime);
        FenreVio.AnimTimer.CGameTimerManager.Instance.LateTick(fDeltaTime);
    }

    public void BeginRender()
    {
    }

    public void EndRender()
    {
    }

    public void OnApplicationPause( bool bPause )
    {
    }

    private void InitUtilities()
    {


    }
}
