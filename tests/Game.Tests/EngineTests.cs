/*
 * Starts the game online against a test server with a Main.lua that records in the Rec table each
 * callback the engine makes. The tests cover start-up and shutdown, work passed between threads,
 * scene loading, one frame's tick through input, timers, the cross-thread queue, cameras and
 * effects, and clearing a scene. Start returns the Lua state and keeps the server so that Stop or
 * StopOnline can end the connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using FenreVio;
using FenreVio.AnimTimer;
using LuaInterface;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestData;

public class EngineTests
{
    /// <summary>
    /// Each Lua function here that the engine can call writes into Rec or NetConnectionInfo, so the
    /// tests can read back what ran.
    /// </summary>
    const string MainLua = @"
Rec = { main = false, loaded = 0 }
function Main() Rec.main = true end
NetConnectionInfo = {}
function InitNetwork()
    NetConnectionInfo = { ip = '127.0.0.1', port = PORT, statusdIP = '127.0.0.1', statusdPort = 0, username = 'guest', password = 'guest' }
end
function DeserializeAndProcessCommand(_, data) end
function OnSceneLoaded() Rec.loaded = Rec.loaded + 1 end
MainPlayer = { MoveOffset = function(d, speed) Rec.speed = speed end }
function ReloadScene() Rec.reload = true end
";

    GameServer.Server server;

    LuaState Start()
    {
        // The server is kept in a field because Stop, and one test directly, shut down through it.
        server = StartOnline(MainLua, new Dictionary<string, string>(), "Resources/models/defaultmodel/default_empty.prefab", "",
            "Resources/fx/spark.prefab", "FenreVio.FxSetting");
        return LuaClient.Instance.Lua;
    }

    void Stop()
    {
        MainPlayerController.Instance.GetChar().reset();
        StopOnline(server);
    }

    [Fact]
    public void StartConnectsRunsLuaMakesCamerasAndQuitCloses()
    {
        LuaState lua = Start();
        // Main has run by the time Start returns.
        Assert.True((bool)lua.GetTable("Rec")["main"]);
        Assert.NotNull(GameEngine.Instance.mainCamera);
        Assert.NotNull(GameEngine.Instance.miniMapCamera);
        Assert.Same(GameEngine.Instance.mainCamera, CMainCamera.instance);
        Assert.Same(GameEntry.Instance, GameEngine.Instance.Ep);
        Assert.Equal(GameEntry.Instance.AOIActiveRadius, C3DSceneGrid.instance.ActiveRadius);
        // Closing leaves the session disconnected and the network callback cleared.
        StopOnline(server);
        Assert.False(CGame.Instance.GameSession.IsConnected());
        Assert.Null(NetwokManager.Instance.CallBack);
    }

    [Fact]
    public void WorkFromOtherThreadsRunsOnTheGameThread()
    {
        Start();
        CITC itc = GameEngine.Instance.Itc;
        int game = Thread.CurrentThread.ManagedThreadId;
        var ran = new List<string>();
        // Steps records on its first step whether it runs on the game thread, then waits one frame
        // before its second step.
        IEnumerator Steps(string name)
        {
            ran.Add(name + "1:" + (Thread.CurrentThread.ManagedThreadId == game));
            yield return null;
            ran.Add(name + "2");
        }
        // On the worker, SyncRun with a coroutine blocks until both steps are done, so "after"
        // follows "sync2"; AsyncRun returns at once, so the queued action runs before the async
        // coroutine's second step.
        var worker = new Thread(() =>
        {
            itc.SyncRun(Steps("sync"));
            lock (ran) ran.Add("after");
            itc.SyncRun(() => ran.Add("action:" + (Thread.CurrentThread.ManagedThreadId == game)));
            itc.AsyncRun(Steps("async"));
            itc.AsyncRun(() => ran.Add("asyncAction"));
        });
        worker.Start();
        // Frames keep running on the game thread until the worker has finished and the async
        // coroutine has ended.
        Assert.True(Frames(() => !worker.IsAlive && ran.Contains("async2")));
        Assert.Equal(new[] { "sync1:True", "sync2", "after", "action:True", "async1:True", "asyncAction", "async2" }, ran);

        // From the game thread: an action runs at once, a coroutine is refused (it would wait on itself).
        ran.Clear();
        itc.SyncRun(() => ran.Add("now"));
        itc.SyncRun(Steps("self"));
        // Even after a frame the refused coroutine has not run.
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
        // Listeners record the load events so their order can be checked.
        GlobalEventDispatcher.Instance.addEventListener(GlobalEvents.e_LoadScene, () => events.Add(GlobalEvents.e_LoadScene));
        GlobalEventDispatcher.Instance.addEventListener(GlobalEvents.e_LoadSceneFinished, () => events.Add(GlobalEvents.e_LoadSceneFinished));
        GameSceneManager.instance.SetSceneQuality(1);
        Assert.Equal((QualitySettingLevel)1, GameSceneManager.instance.Qualitylv);

        // The Lua function is the completion callback; the extra frames show it is called exactly
        // once.
        GameSceneManager.instance.LoadScene("town", false, 0, lua.GetFunction("OnSceneLoaded"));
        Assert.True(Frames(() => (double)lua.GetTable("Rec")["loaded"] > 0));
        for (int i = 0; i < 3; i++)
            PlayerLoop.RunFrame();
        Assert.Equal(1.0, (double)lua.GetTable("Rec")["loaded"]);
        // Each start in this process subscribed the scene manager once more, so only the first two count.
        Assert.Equal(new[] { GlobalEvents.e_LoadScene, GlobalEvents.e_LoadSceneFinished }, events.GetRange(0, 2));
        // After the load the main camera targets the player's game object.
        Assert.Same(player.gameObject, CMainCamera.instance.target);
        Assert.True(GameEntry.Instance != null);    // the entry outlives the Single load
        // Quality goes back to High so later tests do not run at level 1.
        GameSceneManager.instance.SetSceneQuality((int)QualitySettingLevel.High);
        Stop();
    }

    [Fact]
    public void EngineTicksReachInputTimersNetworkQueueCamerasAndEffects()
    {
        LuaState lua = Start();
        GameEngine engine = GameEngine.Instance;
        MainPlayerController mpc = MainPlayerController.Instance;
        mpc.Init(900, Vector3.zero);
        // With the private move function cleared, the tick instead reaches the script's
        // MainPlayer.MoveOffset, which stores its speed argument in Rec.
        typeof(MainPlayerController).GetField("_luaMovFunction", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(mpc, null);
        GameObject player = mpc.GetChar().gameObject;
        GameObject thumb = new GameObject("thumb");
        Inputer.Instance.m_joyStick = thumb.AddComponent<JoyStickDragObject>();
        // Raising the thumb by 50 gives the joystick a non-zero input for the tick.
        thumb.transform.localPosition = new Vector3(0, 50, 0);
        CGameTimerManager timers = CGameTimerManager.Instance;
        int timer = timers.AllocTimer();
        // A one-second timer with an empty event list.
        timers.InitTimer(timer, 1f, TimerEventPool.Instance.allocEvtList());
        engine.miniMapCamera.LookAtImmidiate(player);
        ResourcesManager.Instance.LoadGameObject("fx/spark", AssetBundleSystem.AssetBundleUnloadMode.Early, false);
        engine.GfxMgr.PlayGfx("fx/spark", player.transform, Vector3.zero, Vector3.zero, 1f, -1f, true, false);
        Transform fx = UnityEngine.Object.FindObjectOfType<FxSetting>().transform;
        engine.Itc.AsyncRun(() => lua.GetTable("Rec")["itc"] = true);
        engine.EndLateTick(0f);                                     // the new timer joins

        player.transform.position = new Vector3(4, 0, 2);
        // One tick of 0.25 s: Rec.speed becomes 0.25, the timer's CurFrame advances to 0.25, the
        // queued action runs, the minimap camera stands 100 above the player at (4, 100, 2), and
        // the effect played on the player follows it.
        engine.BeginTick(0.25f);
        engine.EndTick(0.25f);
        engine.EndLateTick(0.25f);
        Assert.Equal(0.25, (double)lua.GetTable("Rec")["speed"], 3);
        Assert.Equal(0.25f, timers.GlobalTimerDictionary[timer].CurFrame);
        Assert.Equal(true, lua.GetTable("Rec")["itc"]);
        Assert.Equal(new Vector3(4, 100, 2), engine.miniMapCamera.transform.position);
        Assert.Equal(player.transform.position, fx.position);

        // The server's "reload" command is handled during ticks, so the loop ticks with a zero
        // delta, sleeping 10 ms each time, up to 300 times until ReloadScene sets Rec.reload.
        Assert.True(server.Notify("reload"));
        for (int i = 0; i < 300 && lua.GetTable("Rec")["reload"] == null; i++)
        {
            Thread.Sleep(10);
            engine.BeginTick(0f);
        }
        Assert.Equal(true, lua.GetTable("Rec")["reload"]);
        Stop();
    }

    /// <summary>
    /// Idle records its destory call so the test can see that clearing the scene destroys pooled
    /// objects.
    /// </summary>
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

        // After ClearScene and a Single load, the pooled object is destroyed and the pool is
        // empty, the player's object survives, and releaseResourcesFlag is false.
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
