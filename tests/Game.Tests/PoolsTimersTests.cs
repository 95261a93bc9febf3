/*
 * Exercises the game's timer manager, the frame-delayed task manager, the async wait queue and the
 * anim-set loader through their public calls, logging what fires into lists and checking the
 * order. Most tests move time with Frames, which starts the shared game once so that its per-frame
 * update ticks the timers, the delayed tasks and the wait queue. The endless-timer test calls Tick
 * and EndLateTick by hand instead. The managers are singletons, so the timer tests call Release
 * first, and Dispose quits the player loop after every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FenreVio;
using UnityEngine;
using Xunit;

// Pools and ids, game timers, frame-delayed tasks, the async wait queue and the anim sets (issue 5).
public class PoolsTimersTests : IDisposable
{
    public void Dispose()
    {
        PlayerLoop.Quit();
    }

    // Frames of the started game, whose CGame ticks the timers, the delayed tasks and the wait queue.
    static void Frames(int n)
    {
        // The game is started only when no entry exists yet, so a test that runs after another
        // keeps the running game and its frame count.
        if (GameEntry.Instance == null)
        {
            TestData.Folder();
            TestData.Start();
        }
        // Each frame advances 0.125 seconds, so Frames(4) moves unscaled time by 0.5.
        for (int i = 0; i < n; ++i)
            PlayerLoop.RunFrame(0.125f);
    }

    /// <summary>
    /// Timer event that appends its name when it fires and its name with "~" when it is released,
    /// so one log shows both the firing order and the release order.
    /// </summary>
    class Ev : TimerEvent
    {
        List<string> m_log;
        string m_name;

        public Ev(List<string> log, string name, float time) : base(time)
        {
            m_log = log;
            m_name = name;
        }

        public override void OnTime() { m_log.Add(m_name); }
        public override void Release() { m_log.Add(m_name + "~"); }
    }

    [Fact]
    public void GameTimer_OrderedScaledPausedLooped_EndsDeferredAndIsReused()
    {
        CGame_TimerMgr mgr = CGame_TimerMgr.Instance;
        // Release empties the singleton before this test adds its own timer.
        mgr.Release();
        List<string> log = new List<string>();
        // A 1-second timer with two events given out of time order, scale 2 and 2 loops; with the
        // scale, each 0.125 frame moves it 0.25, so four frames finish one loop.
        int id = mgr.AddNewTimer(1f, new TimerEvent[] { new Ev(log, "b", 0.75f), new Ev(log, "a", 0.25f) }, 2f, 2);
        mgr.AddTimerEvt(id, new Ev(log, "c", 0.5f));
        CGame_Timer timer = mgr.t_Query[id];
        timer.AfterEndEvent = () => log.Add("end, still listed: " + mgr.t_Query.ContainsKey(id));
        Frames(4);
        // Events fire by their time, not in the order they were added: a at 0.25, c at 0.5, b at
        // 0.75.
        Assert.Equal(new[] { "a", "c", "b" }, log);
        mgr.StopTimer(id);
        Frames(2);
        mgr.ReStartTimer(id);
        mgr.SetTimerVelocity(id, 4f);
        // Second loop at 0.5 a frame: every due event fires, so "b" still fires when the time is up.
        Frames(2);
        // The end handler sees the timer still listed in t_Query, and the events are released only
        // after it runs, in their firing order.
        Assert.Equal(new[] { "a", "c", "b", "a", "c", "b", "end, still listed: True", "a~", "c~", "b~" }, log);
        Assert.False(mgr.t_Query.ContainsKey(id));
        // After removal, the next AddNewTimer hands out both the same id and the same timer object
        // again.
        Assert.Equal(id, mgr.AddNewTimer(1f, null));
        Assert.Same(timer, mgr.t_Query[id]);
    }

    [Fact]
    public void GameTimer_EndlessWithEqualTimes_RemovedTwiceIsRecycledOnce()
    {
        CGame_TimerMgr mgr = CGame_TimerMgr.Instance;
        mgr.Release();
        List<string> log = new List<string>();
        // A negative length makes an endless timer; two of its events share time 0 and one sits at
        // -1.
        int id = mgr.AddNewTimer(-1f, null);
        mgr.AddTimerEvt(id, new Ev(log, "e1", 0f));
        mgr.AddTimerEvt(id, new Ev(log, "e2", 0f));
        mgr.AddTimerEvt(id, new Ev(log, "e0", -1f));
        for (int i = 0; i < 50; ++i)
        {
            mgr.Tick(1f);
            mgr.EndLateTick(1f);
        }
        // Fifty 1-second ticks fire each event once, ordered by time, with the tie kept in adding
        // order: e0 at -1, then e1 and e2 at 0.
        Assert.Equal(new[] { "e0", "e1", "e2" }, log);
        mgr.RemoveTimer(id);
        mgr.RemoveTimer(id);
        // RemoveTimer only marks the timer; it stays in t_Query until EndLateTick.
        Assert.True(mgr.t_Query.ContainsKey(id));
        mgr.EndLateTick(0f);
        int a = mgr.AddNewTimer(1f, null);
        int b = mgr.AddNewTimer(1f, null);
        // Removing twice does not pool the timer twice, so the next two timers get distinct ids
        // and distinct objects.
        Assert.NotEqual(a, b);
        Assert.NotSame(mgr.t_Query[a], mgr.t_Query[b]);
        // An end handler may start a timer while the manager ticks.
        int started = -1;
        mgr.t_Query[a].AfterEndEvent = () => started = mgr.AddNewTimer(1f, null);
        // The 1-second tick ends timer a, and the timer its handler starts is already listed right
        // after the tick.
        mgr.Tick(1f);
        Assert.True(mgr.t_Query.ContainsKey(started));
        Assert.Equal(new[] { "e0", "e1", "e2", "e0~", "e1~", "e2~" }, log);
    }

    [Fact]
    public void DelayTasks_RunAfterTheirFrames_RemovedOnesNever_QueuedFromCallbackNextPass()
    {
        // Clear drops delayed tasks that earlier tests left in the shared manager.
        DelayTaskManager.instance.Clear();
        List<string> log = new List<string>();
        DelayTaskManager.instance.DoItDelay(() => log.Add("a" + Time.frameCount), 2);
        int c = DelayTaskManager.instance.DoItDelay(() => log.Add("c"), 1);
        int b = 0;
        b = DelayTaskManager.instance.DoItDelay(() =>
        {
            log.Add("b" + Time.frameCount);
            // The callback removes its own task and queues d with delay 0 while the manager is
            // still running the frame's tasks.
            DelayTaskManager.instance.RemoveTask(b);
            DelayTaskManager.instance.DoItDelay(() => log.Add("d" + Time.frameCount), 0);
        }, 0);
        DelayTaskManager.instance.DoItDelay(() => log.Add("e" + Time.frameCount), 0);
        int start = Time.frameCount;
        // c is removed twice before any frame; the second removal changes nothing, and c never
        // runs.
        DelayTaskManager.instance.RemoveTask(c);
        DelayTaskManager.instance.RemoveTask(c);
        Frames(3);
        // Traced from the frame count at queuing: delay-0 tasks b and e run on the next frame and
        // the delay-2 task a on the one after. d, queued inside b, also waits for that later pass
        // instead of joining the pass it was queued in.
        Assert.Equal(new[] { "b" + (start + 1), "e" + (start + 1), "a" + (start + 2), "d" + (start + 2) }, log);
    }

    /// <summary>
    /// Wait-queue client that logs "ok" or "bad" with the load's path for each load it is told
    /// about.
    /// </summary>
    class Waiter : IAsyncObject
    {
        public List<string> log = new List<string>();

        protected override void updateForItem(AsyncLoadInfo loadInfo) { log.Add("ok " + loadInfo.m_path); }
        protected override void updateForBadResource(AsyncLoadInfo loadInfo) { log.Add("bad " + loadInfo.m_path); }
    }

    static AsyncLoadInfo Load(Waiter w, string path, LoadPriority p)
    {
        AsyncLoadInfo info = new AsyncResourcesLoadInfo { m_path = path, m_loadPriority = p, m_state = LoadState.e_loading };
        // Registering the wait puts the waiter on the shared AsyncObjectQueue, which the game's
        // frames process.
        w.WaitforResource(AsyncObjectQueue.instance, info);
        return info;
    }

    [Fact]
    public void AsyncObject_GetsLoadsByPriority_FailedOnesApart_LeavesQueueWhenNoneLeft()
    {
        Waiter w = new Waiter();
        AsyncLoadInfo l = Load(w, "l", LoadPriority.eLow);
        AsyncLoadInfo n1 = Load(w, "n1", LoadPriority.eNormal);
        AsyncLoadInfo h = Load(w, "h", LoadPriority.eHigh);
        AsyncLoadInfo n2 = Load(w, "n2", LoadPriority.eNormal);
        Frames(1);
        Assert.Empty(w.log);
        n1.m_state = LoadState.e_invalid;
        n2.m_state = h.m_state = LoadState.e_loaded;
        Frames(1);
        // One frame reports the finished loads by priority, high before normal, and the failed n1
        // after them.
        Assert.Equal(new[] { "ok h", "ok n2", "bad n1" }, w.log);
        Assert.False(w.isProcessing);
        // The waiter stays on the queue while the low-priority load l is still pending.
        Assert.Same(AsyncObjectQueue.instance, w.m_queue);
        w.CancelWaitResources(l);
        l.m_state = LoadState.e_loaded;
        Frames(1);
        Assert.Null(w.m_queue);
        // The cancelled l is not reported even once it has loaded, and with nothing left the
        // waiter leaves the queue.
        Assert.Equal(3, w.log.Count);

        Waiter w2 = new Waiter();
        Load(w2, "x", LoadPriority.eLow);
        Load(w2, "y", LoadPriority.eLow);
        // Cancelling all waits takes w2 off the queue without any callback.
        w2.CancelAllWaitResources();
        Frames(1);
        Assert.Null(w2.m_queue);
        Assert.Empty(w2.log);
    }

    [Fact]
    public void AnimSets_LoadFromLooseFileOrPackage_WithParsedGfxAndSoundParams()
    {
        // Each run gets its own temp folder, with the data path set to its data subfolder.
        string dir = Path.Combine(Path.GetTempPath(), "animset_" + Guid.NewGuid().ToString("N"));
        Application.dataPath = Path.Combine(dir, "data");
        AFileWrapper.exp_af_SetBaseDir(Application.dataPath);
        List<string> errors = new List<string>();
        Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
        Application.logMessageReceived += onLog;
        try
        {
            // This file sits beside the data folder; the one written next sits inside it.
            TestData.Write(Path.Combine(dir, "DataPool", "animset.dpc"), "{\"animset\":["
                + "{\"name\":\"hit\",\"anim_name\":\"attack01\",\"anim\":["
                + "{\"func\":\"PlayGfx\",\"time\":0.5,\"param\":\"PATH=Fx/Hit TIME=1.5 LINK=1 HH=Bip01#Head\"},"
                + "{\"func\":\"Shake\",\"time\":0.1,\"param\":\"X=1\"},"
                + "{\"func\":\"PlaySound\",\"time\":0.25,\"param\":\"PATH=Snd/Hit FOLLOW=1\"}]},"
                + "{\"name\":\"bad\",\"anim_name\":\"idle\",\"anim\":[{\"func\":\"PlayGfx\",\"time\":0.5,\"param\":\"PATH=a  TIME=1\"}]}]}");
            TestData.Write(Path.Combine(dir, "data", "DataPool", "animset.dpc"),
                "{\"animset\":[{\"name\":\"run\",\"anim_name\":\"run01\",\"anim\":[]}]}");
            AnimSetMgr mgr = AnimSetMgr.Instance;
            mgr.Release();

            // With isReadDPC set, Init reads the file beside the data folder, which yields the
            // sets hit and bad.
            DataPoolMgr.Instance.isReadDPC = true;
            Assert.True(mgr.Init());
            mgr.Convet2StaticData();
            AnimSet hit = mgr.anim_name_Dic["hit"];
            Assert.Equal("attack01", hit.anim);
            Assert.Equal(0.5f, hit.gfx_list[0].time);
            // Params are parsed from the KEY=value string: PATH is lower-cased, TIME becomes the
            // length, LINK=1 sets isLink, and '#' in HH turns into a space.
            Assert.Equal("fx/hit", hit.gfx_list[0].param.strFilePath);
            Assert.Equal(1.5f, hit.gfx_list[0].param.length);
            Assert.True(hit.gfx_list[0].param.isLink);
            Assert.Equal("Bip01 Head", hit.gfx_list[0].param.parentName);
            // A sound keeps its raw param string in data beside the parsed FOLLOW flag.
            Assert.Equal("PATH=Snd/Hit FOLLOW=1", hit.sfx_list[0].data);
            Assert.True(hit.sfx_list[0].param.isFollow);
            // Shake is neither a gfx nor a sound, so each list holds one entry.
            Assert.Single(hit.gfx_list);
            Assert.Single(hit.sfx_list);
            // The bad set still loads, but its gfx entry has a null param and an error names the
            // set.
            Assert.Null(mgr.anim_name_Dic["bad"].gfx_list[0].param);
            Assert.Contains("AnimSet Error :bad, Check the xml File.", errors);

            mgr.Release();
            // Without isReadDPC, the file inside the data folder is read, and only run is found.
            DataPoolMgr.Instance.isReadDPC = false;
            Assert.True(mgr.Init());
            mgr.Convet2StaticData();
            Assert.Equal(new[] { "run" }, mgr.anim_name_Dic.Keys);
            Assert.Empty(mgr.anim_name_Dic["run"].gfx_list);
            mgr.Release();
        }
        finally
        {
            // The log hook is removed and the temp folder deleted even when an assert fails.
            Application.logMessageReceived -= onLog;
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void AnimTimer_EventAddedInItsFirstFrameFires()
    {
        Frames(1);
        List<string> log = new List<string>();
        FenreVio.AnimTimer.CGameTimerManager tm = FenreVio.AnimTimer.CGameTimerManager.Instance;
        int id = tm.AllocTimer();
        tm.InitTimer(id, 1f, null);
        tm.AddTimerEvt(id, new Ev(log, "a", 0.25f));
        // The event at 0.25 is added before the 1-second timer has ticked, and it still fires once
        // within the 0.5 seconds of four frames.
        Frames(4);
        Assert.Equal(new[] { "a" }, log);
    }
}
