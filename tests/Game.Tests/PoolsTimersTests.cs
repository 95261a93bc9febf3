using System;
using System.Collections.Generic;
using System.IO;
using FenreVio;
using UnityEngine;
using Xunit;

// Pools and ids, game timers, frame-delayed tasks, the async wait queue and the anim sets (issue 5).
public class PoolsTimersTests
{
    // One frame with the ticks that GameEntry runs.
    static void Frames(int n)
    {
        for (int i = 0; i < n; ++i)
        {
            PlayerLoop.RunFrame(0.125f);
            DelayTaskManager.instance.OnUpdate();
        }
    }

    [Fact]
    public void DelayTasks_RunAfterTheirFrames_RemovedOnesNever_QueuedFromCallbackSamePass()
    {
        DelayTaskManager.instance.Clear();
        List<string> log = new List<string>();
        DelayTaskManager.instance.DoItDelay(() => log.Add("a" + Time.frameCount), 2);
        int c = DelayTaskManager.instance.DoItDelay(() => log.Add("c"), 1);
        DelayTaskManager.instance.DoItDelay(() =>
        {
            log.Add("b" + Time.frameCount);
            DelayTaskManager.instance.DoItDelay(() => log.Add("d" + Time.frameCount), 0);
        }, 0);
        int start = Time.frameCount;
        DelayTaskManager.instance.RemoveTask(c);
        DelayTaskManager.instance.RemoveTask(c);
        Frames(3);
        Assert.Equal(new[] { "b" + (start + 1), "d" + (start + 1), "a" + (start + 2) }, log);
    }

    [Fact]
    public void AnimSets_LoadFromLooseFileOrPackage_WithParsedGfxAndSoundParams()
    {
        string dir = Path.Combine(Path.GetTempPath(), "animset_" + Guid.NewGuid().ToString("N"));
        Application.dataPath = Path.Combine(dir, "data");
        AFileWrapper.exp_af_SetBaseDir(Application.dataPath);
        List<string> errors = new List<string>();
        Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
        Application.logMessageReceived += onLog;
        try
        {
            FileTests.Write(Path.Combine(dir, "DataPool", "animset.dpc"), "{\"animset\":["
                + "{\"name\":\"hit\",\"anim_name\":\"attack01\",\"anim\":["
                + "{\"func\":\"PlayGfx\",\"time\":0.5,\"param\":\"PATH=Fx/Hit TIME=1.5 LINK=1 HH=Bip01#Head\"},"
                + "{\"func\":\"Shake\",\"time\":0.1,\"param\":\"X=1\"},"
                + "{\"func\":\"PlaySound\",\"time\":0.25,\"param\":\"PATH=Snd/Hit FOLLOW=1\"}]},"
                + "{\"name\":\"bad\",\"anim_name\":\"idle\",\"anim\":[{\"func\":\"PlayGfx\",\"time\":0.5,\"param\":\"PATH=a  TIME=1\"}]}]}");
            FileTests.Write(Path.Combine(dir, "data", "DataPool", "animset.dpc"),
                "{\"animset\":[{\"name\":\"run\",\"anim_name\":\"run01\",\"anim\":[]}]}");
            AnimSetMgr mgr = AnimSetMgr.Instance;

            DataPoolMgr.Instance.isReadDPC = true;
            Assert.True(mgr.Init());
            mgr.Convet2StaticData();
            AnimSet hit = mgr.anim_name_Dic["hit"];
            Assert.Equal("attack01", hit.anim);
            Assert.Equal(0.5f, hit.gfx_list[0].time);
            Assert.Equal("fx/hit", hit.gfx_list[0].param.strFilePath);
            Assert.Equal(1.5f, hit.gfx_list[0].param.length);
            Assert.True(hit.gfx_list[0].param.isLink);
            Assert.Equal("Bip01 Head", hit.gfx_list[0].param.parentName);
            Assert.Equal("PATH=Snd/Hit FOLLOW=1", hit.sfx_list[0].data);
            Assert.True(hit.sfx_list[0].param.isFollow);
            Assert.Single(hit.gfx_list);
            Assert.Single(hit.sfx_list);
            Assert.Null(mgr.anim_name_Dic["bad"].gfx_list[0].param);
            Assert.Contains("AnimSet Error :bad, Check the xml File.", errors);

            mgr.Release();
            DataPoolMgr.Instance.isReadDPC = false;
            Assert.True(mgr.Init());
            mgr.Convet2StaticData();
            Assert.Equal(new[] { "run" }, mgr.anim_name_Dic.Keys);
            Assert.Empty(mgr.anim_name_Dic["run"].gfx_list);
            mgr.Release();
        }
        finally
        {
            Application.logMessageReceived -= onLog;
            Directory.Delete(dir, true);
        }
    }
}
