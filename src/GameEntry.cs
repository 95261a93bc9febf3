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

    void Awake()
    {
        Instance = this;
        Runtime.OnLaunch();
        AFileWrapper.exp_af_Initialize();
        AFileWrapper.exp_af_SetBaseDir(Application.dataPath);
        ANativeRuntime.Init();
        DataPoolMgr.Instance.Init();
        FenreVio.AnimDB.Init();
        DataAnimEvent.LoadData();
        if (AnimSetMgr.Instance.Init())
            AnimSetMgr.Instance.Convet2StaticData();
        CGamePathFinder.InitMapDataPool();
        gameObject.AddComponent<LuaClient>();
        NetwokManager.Instance.Init();
        CGame.Instance.GameSession = new CGameSession();
        CGame.Instance.GameSession.Init();
    }

    void Update()
    {
        Runtime.OnTickBegin(Time.deltaTime);
        BuildingUpdateMgr.instance.Update();
        FenreVio.DelayTaskManager.instance.OnUpdate();
        NetwokManager.Instance.Tick(Time.deltaTime);
        CGame.Instance.Tick(Time.deltaTime);
    }

    void LateUpdate()
    {
        if (FenreVio.CMainCamera.instance != null)
            FenreVio.CMainCamera.instance.OnLateUpdate(Time.deltaTime);
        if (FenreVio.CMiniMapCamera.instance != null)
            FenreVio.CMiniMapCamera.instance.OnLateUpdate(Time.deltaTime);
        Runtime.OnTickEnd(Time.deltaTime);
    }

    void OnApplicationPause(bool pause)
    {
        Runtime.OnApplicationPause(pause);
    }

    void OnApplicationQuit()
    {
        NetwokManager.Instance.Close();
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
