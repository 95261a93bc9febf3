using System.Collections.Generic;
using FenreVio;
using UnityEngine;
using Xunit;

public class PoolsTimersTests
{
    [Fact]
    public void DelayTasks_RunAfterTheirFrames_RemovedOnesNever_QueuedFromCallbackSamePass()
    {
        DelayTaskManager.instance.Clear();
        EngineTests.Cameras(Application.dataPath);
        new GameObject("entry").AddComponent<GameEntry>();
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
        for (int i = 0; i < 3; ++i)
            PlayerLoop.RunFrame();
        Assert.Equal(new[] { "b" + (start + 1), "d" + (start + 1), "a" + (start + 2) }, log);
        PlayerLoop.Quit();
    }
}
