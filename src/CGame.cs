/// <summary>
/// The game: owns its systems and does its own per-frame work.
/// </summary>
public class CGame
{
    public static readonly CGame Instance = new CGame();

    public AssetBundleSystem.AssetBundleLoader abLoader = new AssetBundleSystem.AssetBundleLoader();

    // The session to the game server; the start creates it.
    public CGameSession GameSession;

    // The expansion packs and the map checks that rest on them; the start inits them once the files are up.
    public ExpansionPackManager ExpansionPackMgr = new ExpansionPackManager();
    public ECExpansionPackNotify ExpansionPackNotify = new ECExpansionPackNotify();

    public void Tick(float deltaTime)
    {
        GameSession.Tick(deltaTime);
        ResourcesManager.Instance.OnUpdate();
        UIResourcesManager.Instance.OnUpdate();
        Singleton<AsyncObjectQueue>.instance.UpdateWaitResources();
        FenreVio.DelayTaskManager.instance.OnUpdate();
        CGame_TimerMgr.Instance.Tick(deltaTime);
        FenreVio.C3DObjectManager.Instance.OnUpdate(deltaTime);
        MainPlayerController.Instance.OnUpdate(deltaTime);
        BuildingUpdateMgr.instance.Update();
    }

    public void LateTick(float deltaTime)
    {
        FenreVio.C3DObjectManager.Instance.OnLateUpdate(deltaTime);
        MainPlayerController.Instance.OnLateUpdate(deltaTime);
        CGame_TimerMgr.Instance.EndLateTick(deltaTime);
    }

    /// <summary>
    /// Reads a loose file, outside the packages, under the data folder.
    /// </summary>
    public byte[] LoadSepFile(string file)
    {
        return System.IO.File.ReadAllBytes(System.IO.Path.Combine(UnityEngine.Application.dataPath, file));
    }

    public void Exit()
    {
        GameSession.Close();
        UnityEngine.Application.Quit();
    }
}
