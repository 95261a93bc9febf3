using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Data pools in their JSON form, animation events and the TestDataPool sample (issue 4).
public class DataPoolTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "dptests_" + Guid.NewGuid().ToString("N"));
    readonly List<string> logs = new List<string>();

    public DataPoolTests()
    {
        Directory.CreateDirectory(dir);
        Application.dataPath = dir;
        AFileWrapper.exp_af_SetBaseDir(dir);
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string text, string stack, LogType type)
    {
        logs.Add(text);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        PlayerLoop.Quit();
        Directory.Delete(dir, true);
    }

    const string Pool = "{\"items\":[{\"id\":5,\"name\":\"sword\",\"w\":1.5,\"tags\":[\"a\",\"b\"]},{\"id\":-7,\"name\":\"bow\",\"w\":2}],"
        + "\"cfg\":{\"ver\":3,\"sub\":{\"k\":\"v\"}}}";

    [Fact]
    public void PoolQueriesIteratesAndFindsByKey()
    {
        FileTests.Write(Path.Combine(dir, "DataPool", "test.dpc"), Pool);
        var dp = new DataPool();
        Assert.True(dp.LoadFromPackage("DataPool\\test.dpc", DataPool.DataPoolLoad.ReadOnly));

        DataPoolVariable v = dp.Query("items[1].name");
        Assert.Equal("bow", v.ToString());
        Assert.Equal("name", v.VariableName());
        Assert.Equal(0, v.ToInterger());
        Assert.Equal("b", dp.Query("items[0].tags[1]").ToString());
        Assert.Equal("v", dp.Query("cfg.sub.k").ToString());
        Assert.False(dp.Query("cfg.none[2].x").IsValid());
        Assert.False(dp.Query("items[2]").IsValid());
        Assert.Equal("", dp.Query("cfg.none").ToString());

        DataPoolVariable items = dp.Query("items");
        Assert.True(items.IsDynamicArray());
        Assert.Equal(2, items.GetLength());
        Assert.Equal(DataPool.TypeCategory.STRUCT, items.GetTypeCategory());
        Assert.Equal(DataPool.TypeCategory.DWORD, items[0]["id"].GetTypeCategory());
        Assert.Equal(DataPool.TypeCategory.SDWORD, items[1]["id"].GetTypeCategory());
        Assert.Equal(-7, items[1]["id"].ToInterger());
        Assert.Equal(DataPool.TypeCategory.FLOAT, items[0]["w"].GetTypeCategory());
        Assert.Equal(1.5f, items[0]["w"].ToFloat());
        Assert.Equal(DataPool.TypeCategory.STRING, items[0]["tags"].GetTypeCategory());
        DataPoolVariable cfg = dp.Query("cfg");
        Assert.Equal(1, cfg.GetLength());
        Assert.Equal(3, cfg[0]["ver"].ToInterger());
        Assert.False(cfg[1].IsValid());

        var names = new List<string>();
        for (DataPoolIterator it = dp.begin(); it != dp.end(); ++it)
            names.Add(it.VariableName());
        for (DataPoolIterator it = cfg.begin(); it != cfg.end(); it++)
            names.Add(it.ToVariable().VariableName());
        DataPoolElementIterator first = items.array_begin();
        for (DataPoolElementIterator it = first.Clone(); it != items.array_end(); ++it)
            names.Add(it.VariableName() + (it - first) + it.ToVariable()["name"] + (it.begin() != it.end()));
        Assert.Equal(new[] { "items", "cfg", "ver", "sub", "items0swordTrue", "items1bowTrue" }, names);
        Assert.Equal(0, dp.Query("cfg.ver").array_end() - dp.Query("cfg.ver").array_begin());

        dp.SetKeyOfArray("item", "items", "id");
        dp.SetKeyOfArray("item", "missing", "id");
        Assert.Equal("bow", dp.FindByKey("item", -7)["name"].ToString());
        Assert.Equal("items", dp.FindByKey("item", 5).VariableName());
        Assert.Null(dp.FindByKey("item", 99));
        Assert.Null(dp.FindByKey("other", 5));

        dp.Release();
        Assert.False(dp.Query("cfg").IsValid());
        Assert.True(dp.begin() == dp.end());
    }

    [Fact]
    public void PoolLoadsLooseFilesAndRefusesBadOnes()
    {
        FileTests.Write(Path.Combine(dir, "..", Path.GetFileName(dir) + "_dp", "a.dpc"), Pool);
        FileTests.Write(Path.Combine(dir, "bad.dpc"), "{\"a\":");
        FileTests.Write(Path.Combine(dir, "list.dpc"), "[1,2]");
        var dp = new DataPool();
        try
        {
            Assert.True(dp.Load("/../" + Path.GetFileName(dir) + "_dp/a.dpc", DataPool.DataPoolLoad.ReadOnly));
            Assert.Equal("sword", dp.Query("items[0].name").ToString());
        }
        finally
        {
            Directory.Delete(dir + "_dp", true);
        }
        Assert.False(dp.Load("bad.dpc", DataPool.DataPoolLoad.ReadOnly));
        Assert.False(dp.Load("list.dpc", DataPool.DataPoolLoad.ReadOnly));
        Assert.False(dp.Load("none.dpc", DataPool.DataPoolLoad.ReadOnly));
        Assert.False(dp.LoadFromPackage("DataPool\\none.dpc", DataPool.DataPoolLoad.ReadOnly));
    }

    [Fact]
    public void AnimEventsComeFromAnimDpc()
    {
        FileTests.Write(Path.Combine(dir, "DataPool", "anim.dpc"),
            "{\"animevent\":[{\"run\":{\"anim\":[{\"func\":\"Step\",\"param\":\"L\",\"time\":0.25},{\"func\":\"Step\",\"param\":\"R\",\"time\":0.75}]}}]}");
        Assert.True(DataAnimEvent.LoadData());

        AnimationEvent[] events = DataAnimEvent.TryGetAnimEventByName("run");
        Assert.Equal(new[] { "Step L 0.25", "Step R 0.75" }, events.Select(e => e.functionName + " " + e.stringParameter + " " + e.time));
        Assert.Null(DataAnimEvent.TryGetAnimEventByName("jump"));
    }

    [Fact]
    public void TestDataPoolSampleRuns()
    {
        var equipment = Enumerable.Range(0, 11).Select(i => "{\"id\":" + (12600 + i) + ",\"name\":\"eq" + i + "\",\"equip_type\":" + i + "}");
        FileTests.Write(Path.Combine(dir, "TestCompileFromFile.DTP"), "{\"equipment_essence\":[" + string.Join(",", equipment)
            + "],\"loot_object_essence\":[{\"id\":12701},{\"id\":12702}]}");
        new GameObject("test").AddComponent<TestDataPool>();
        PlayerLoop.RunFrame();

        foreach (string line in new[] { "equipment_essence[11]", "name=eq10", "IsValid(true):True", "int:10,string:10", "(int)string name(=0):0",
            "== FindByKey(equipment_essence) ==", "DWORD equip_type=10", "loot_object_essence[2]", "loot_object_essence[1].id=12702" })
            Assert.Contains(line, logs);
        Assert.Equal(2, logs.Count(l => l == "IsValid(=false):False"));
    }
}
