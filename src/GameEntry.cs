using UnityEngine;

/// <summary>
/// The game's entry script: the first scene's driver, which Unity wakes and ticks each frame.
/// </summary>
public class GameEntry : MonoBehaviour
{
    public static GameEntry Instance;

    public CRuntime Runtime = new CRuntime();

    void Awake()
    {
        Instance = this;
        Runtime.OnLaunch();
        AFileWrapper.exp_af_Initialize();
        AFileWrapper.exp_af_SetBaseDir(Application.dataPath);
        ANativeRuntime.Init();
        DataPoolMgr.Instance.Init();
        gameObject.AddComponent<LuaClient>();
    }

    void Update()
    {
        Runtime.OnTickBegin(Time.deltaTime);
        BuildingUpdateMgr.instance.Update();
        FenreVio.DelayTaskManager.instance.OnUpdate();
    }

    void LateUpdate()
    {
        Runtime.OnTickEnd(Time.deltaTime);
    }

    void OnApplicationPause(bool pause)
    {
        Runtime.OnApplicationPause(pause);
    }
}
