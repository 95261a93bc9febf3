using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using FenreVio;
using LuaInterface;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EngineTests
{
    // The camera prefabs the start instantiates once the resources are up.
    public static void Cameras(string dataDir)
    {
        string dir = Path.Combine(dataDir, "Resources", "other");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "MainCamera.prefab"), "Camera\nFenreVio.CMainCamera\n");
        File.WriteAllText(Path.Combine(dir, "MiniMapCamera.prefab"), "Camera\nFenreVio.CMiniMapCamera\n");
    }

    const string MainLua = @"
Rec = { main = false, loaded = 0 }
function Main() Rec.main = true end
NetConnectionInfo = {}
function InitNetwork()
    NetConnectionInfo = { ip = '127.0.0.1', port = PORT, statusdIP = '127.0.0.1', statusdPort = 0, username = 'guest', password = 'guest' }
end
function DeserializeAndProcessCommand(_, data) end
function OnSceneLoaded() Rec.loaded = Rec.loaded + 1 end
";

    GameServer.Server server;

    LuaState Start()
    {
        server = new GameServer.Server(IPAddress.Loopback, 0, new Dictionary<string, string>());
        server.Start();
        string dir = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "Lua"));
        File.WriteAllText(Path.Combine(dir, "Lua", "Main.lua"), MainLua.Replace("PORT", server.Port.ToString()));
        Directory.CreateDirectory(Path.Combine(dir, "Resources", "models", "defaultmodel"));
        File.WriteAllText(Path.Combine(dir, "Resources", "models", "defaultmodel", "default_empty.prefab"), "");
        Application.dataPath = dir;
        Cameras(dir);
        new GameObject("GameEntry").AddComponent<GameEntry>();
        Assert.True(Frames(() => CGame.Instance.GameSession.IsConnected()));
        return LuaClient.Instance.Lua;
    }

    void Stop()
    {
        MainPlayerController.Instance.GetChar().reset();
        PlayerLoop.Quit();
        server.Stop();
        CGameSession.NewPrtcList.Clear();
    }

    static bool Frames(Func<bool> until)
    {
        for (int i = 0; i < 300 && !until(); i++)
        {
            Thread.Sleep(10);
            PlayerLoop.RunFrame();
        }
        return until();
    }

    [Fact]
    public void StartConnectsRunsLuaMakesCamerasAndQuitCloses()
    {
        LuaState lua = Start();
        Assert.True((bool)lua.GetTable("Rec")["main"]);
        Assert.NotNull(GameEngine.Instance.mainCamera);
        Assert.NotNull(GameEngine.Instance.miniMapCamera);
        Assert.Same(GameEngine.Instance.mainCamera, CMainCamera.instance);
        Assert.Same(GameEntry.Instance, GameEngine.Instance.Ep);
        Assert.Equal(GameEntry.Instance.AOIActiveRadius, C3DSceneGrid.instance.ActiveRadius);
        PlayerLoop.Quit();
        Assert.False(CGame.Instance.GameSession.IsConnected());
        Assert.Null(NetwokManager.Instance.CallBack);
        server.Stop();
        CGameSession.NewPrtcList.Clear();
    }

    [Fact]
    public void WorkFromOtherThreadsRunsOnTheGameThread()
    {
        Start();
        CITC itc = GameEngine.Instance.Itc;
        int game = Thread.CurrentThread.ManagedThreadId;
        var ran = new List<string>();
        IEnumerator Steps(string name)
        {
            ran.Add(name + "1:" + (Thread.CurrentThread.ManagedThreadId == game));
            yield return null;
            ran.Add(name + "2");
        }
        var worker = new Thread(() =>
        {
            itc.SyncRun(Steps("sync"));
            lock (ran) ran.Add("after");
            itc.SyncRun(() => ran.Add("action:" + (Thread.CurrentThread.ManagedThreadId == game)));
            itc.AsyncRun(Steps("async"));
            itc.AsyncRun(() => ran.Add("asyncAction"));
        });
        worker.Start();
        Assert.True(Frames(() => !worker.IsAlive && ran.Contains("async2")));
        Assert.Equal(new[] { "sync1:True", "sync2", "after", "action:True", "async1:True", "asyncAction", "async2" }, ran);

        // From the game thread: an action runs at once, a coroutine is refused (it would wait on itself).
        ran.Clear();
        itc.SyncRun(() => ran.Add("now"));
        itc.SyncRun(Steps("self"));
        PlayerLoop.RunFrame();
        Assert.Equal(new[] { "now" }, ran);
        Stop();
    }

    [Fact]
    public void SceneLoadsPlacesGridAndCamerasOnThePlayerThenCallsLuaOnce()
    {
        LuaState lua = Start();
        MainPlayerController.Instance.Init(900, new Vector3(3, 0, 4));
        C3DCharacter player = MainPlayerController.Instance.GetChar();
        var events = new List<GlobalEvents>();
        GlobalEventDispatcher.Instance.addEventListener(GlobalEvents.e_LoadScene, () => events.Add(GlobalEvents.e_LoadScene));
        GlobalEventDispatcher.Instance.addEventListener(GlobalEvents.e_LoadSceneFinished, () => events.Add(GlobalEvents.e_LoadSceneFinished));
        GameSceneManager.instance.SetSceneQuality(1);
        Assert.Equal((QualitySettingLevel)1, GameSceneManager.instance.Qualitylv);

        GameSceneManager.instance.LoadScene("town", false, 0, lua.GetFunction("OnSceneLoaded"));
        Assert.True(Frames(() => (double)lua.GetTable("Rec")["loaded"] > 0));
        for (int i = 0; i < 3; i++)
            PlayerLoop.RunFrame();
        Assert.Equal(1.0, (double)lua.GetTable("Rec")["loaded"]);
        // Each start in this process subscribed the scene manager once more, so only the first two count.
        Assert.Equal(new[] { GlobalEvents.e_LoadScene, GlobalEvents.e_LoadSceneFinished }, events.GetRange(0, 2));
        Assert.Same(player.gameObject, CMainCamera.instance.target);
        Assert.True(GameEntry.Instance != null);    // the entry outlives the Single load
        GameSceneManager.instance.SetSceneQuality((int)QualitySettingLevel.High);
        Stop();
    }

    class Idle : INoKeyPoolObj
    {
        public bool gone;
        public void reset() { }
        public void destory() { gone = true; }
    }

    [Fact]
    public void ClearSceneEmptiesCachesAndPoolsButKeepsThePlayer()
    {
        Start();
        MainPlayerController.Instance.Init(900, Vector3.zero);
        GameObject body = MainPlayerController.Instance.GetChar().gameObject;
        var pool = new StackObjPool(4);
        var idle = new Idle();
        pool.recycle(idle);
        Material mat = new Material();
        RenderEffectSystem.materialPool.Recycle(mat);
        AnimationClipLoader.Instance.AsyncLoadAnim("models/anim/none", "none");

        GameSceneManager.instance.ClearScene();
        SceneManager.LoadScene("empty", LoadSceneMode.Single);
        PlayerLoop.RunFrame();
        Assert.True(idle.gone);
        Assert.Null(pool.alloc());
        Assert.True(body != null);
        Assert.False(GameObjectPool.Instance.releaseResourcesFlag);
        Stop();
    }
}
