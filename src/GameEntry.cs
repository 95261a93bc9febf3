using System.IO;
using UnityEngine;

/// <summary>
/// The game's entry script: the first scene's driver, which Unity wakes and ticks each frame.
/// </summary>
public class GameEntry : MonoBehaviour
{
    public static GameEntry Instance;

    public CRuntime Runtime = new CRuntime();

    // The device and the client's ids and versions that the login sends.
    public string deviceID = System.Environment.MachineName;
    public string clientId = "1";
    public string programVer = "1.0.0";
    public string resBase = "1.0.0";

    // The radius around the player within which scene nodes are active.
    public float AOIActiveRadius = 50f;

    // Set once the game proper has started (after the update flow); the game ticks from then on.
    public bool GameStarted;

    // The OBB check, which its owner starts and updates.
    public ObbPathUtility Obb = new ObbPathUtility();

    // Only what the update flow needs: the engine, with its native file system, paths and network.
    void Awake()
    {
        Instance = this;
        // The entry drives the engine's coroutines, so it outlives scene loads.
        DontDestroyOnLoad(gameObject);
        CThread.Init();
        Runtime.OnLaunch();
        StartCoroutine(GameEngine.Instance.Init(this).GetEnumerator());
        // A Skip answer in the update flow closes the session, so it is there before the flow runs.
        CGame.Instance.GameSession = new CGameSession();
    }

    // The OBB check and the update flow run first; the game proper starts on the files the flow
    // fetched, and the expansion packs are read once the files are up.
    System.Collections.IEnumerator Start()
    {
        Obb.Start();
        foreach (var _ in GameUpdateManager.instance.UpdateCoroutine()) yield return null;
        // Only a Skip answer, which ends the game, leaves the flow's sleep flag set.
        if (GameUpdateManager.instance.stopScreenSleepReason != StopScreenSleepReason.None)
            yield break;
        // The login reports the resource version that the flow installed.
        if (File.Exists(ResourceUpdate.VersionFile()))
            resBase = File.ReadAllText(ResourceUpdate.VersionFile()).Trim();
        // A data folder that holds bundles is read from them.
        if (Directory.Exists(Path.Combine(Application.dataPath, "unpackedab")))
            ResourcesManager.Instance.useABResources = UIResourcesManager.Instance.useABResources = true;
        ResourcesManager.Instance.Init();
        UIResourcesManager.Instance.Init();
        GameEngine.Instance.CreateMainCamera();
        GameSceneManager.instance.Init();
        FenreVio.C3DObjectManager.Instance.Init();
        DataPoolMgr.Instance.Init();
        FenreVio.AnimDB.Init();
        DataAnimEvent.LoadData();
        if (AnimSetMgr.Instance.Init())
            AnimSetMgr.Instance.Convet2StaticData();
        CGamePathFinder.InitMapDataPool();
        gameObject.AddComponent<LuaClient>();
        GameStarted = true;
        CGame.Instance.ExpansionPackMgr.Init();
        CGame.Instance.ExpansionPackNotify.Init();
        // The session connects last, to the address that Lua's InitNetwork gives.
        CGame.Instance.GameSession.Init();
    }

    void Update()
    {
        Runtime.OnTickBegin(Time.deltaTime);
        Obb.Update();
        if (!GameStarted)
            return;
        GameEngine.Instance.BeginTick(Time.deltaTime);
        CGame.Instance.Tick(Time.deltaTime);
        GameEngine.Instance.EndTick(Time.deltaTime);
    }

    void LateUpdate()
    {
        if (GameStarted)
        {
            GameEngine.Instance.BeginLateTick(Time.deltaTime);
            CGame.Instance.LateTick(Time.deltaTime);
            GameEngine.Instance.EndLateTick(Time.deltaTime);
        }
        Runtime.OnTickEnd(Time.deltaTime);
    }

    void OnApplicationPause(bool pause)
    {
        Runtime.OnApplicationPause(pause);
        GameEngine.Instance.OnApplicationPause(pause);
    }

    void OnApplicationQuit()
    {
        GameEngine.Instance.Release();
    }

    // What the server tells the client is the UI's to answer: each goes to the Lua function of the
    // same name.
    public void ConnectServer(int code)
    {
        LuaFramework.Util.CallLuaMethod(string.Empty, "ConnectServer", code);
    }

    public void MaintainServer(int code, string msg)
    {
        LuaFramework.Util.CallLuaMethod(string.Empty, "MaintainServer", code, msg);
    }

    public void authFail()
    {
        LuaFramework.Util.CallLuaMethod(string.Empty, "authFail");
    }

    public void KickoutPlayer(int reason)
    {
        LuaFramework.Util.CallLuaMethod(string.Empty, "KickoutPlayer", reason);
    }

    public void ReloadScene()
    {
        LuaFramework.Util.CallLuaMethod(string.Empty, "ReloadScene");
    }
}
