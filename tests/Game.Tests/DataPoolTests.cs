/*
 * Tests data pools read from JSON .dpc files: querying by path, iterating members and array
 * elements, lookup by a keyed field, loading loose and packaged files, the animation-event table,
 * a sample component, and the manager that hands pools to Lua. Each test instance works in its own
 * temporary folder whose "data" subfolder becomes Application.dataPath. Log messages are captured
 * through Application.logMessageReceived so tests can assert on logged text. Dispose clears the
 * manager's flag and pools, unhooks the log handler, quits the player loop and deletes the folder,
 * undoing what the constructor and the tests set up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LuaInterface;
using UnityEngine;
using Xunit;

// Data pools in their JSON form, animation events and the TestDataPool sample (issue 4).
public class DataPoolTests : IDisposable
{
    /// <summary>
    /// The Guid in "N" form gives every test instance its own folder, so tests never share or
    /// overwrite each other's files.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "dptests_" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Log texts in arrival order, filled by OnLog and searched by the asserts.
    /// </summary>
    readonly List<string> logs = new List<string>();

    // The data folder is dir/data, so the loose pools ("/../DataPool/...") land in dir/DataPool.
    public DataPoolTests()
    {
        Directory.CreateDirectory(Path.Combine(dir, "data"));
        Application.dataPath = Path.Combine(dir, "data");
        // Test files are written under this same folder, and package paths such as
        // "DataPool\\test.dpc" are expected to resolve there.
        AFileWrapper.exp_af_SetBaseDir(Application.dataPath);
        // Dispose removes this handler so later tests do not add to this instance's list.
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string text, string stack, LogType type)
    {
        logs.Add(text);
    }

    public void Dispose()
    {
        // One test sets isReadDPC to true, so it is cleared before the manager's loaded pools are
        // released.
        DataPoolMgr.Instance.isReadDPC = false;
        DataPoolMgr.Instance.Release();
        Application.logMessageReceived -= OnLog;
        PlayerLoop.Quit();
        // The recursive delete also removes dir/DataPool, which lies outside the data folder.
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// "items" is an array of two structs with a positive and a negative id, a fractional weight
    /// and a string array; "cfg" is a single object holding a nested object. The type and length
    /// checks below depend on exactly these shapes.
    /// </summary>
    const string Pool = "{\"items\":[{\"id\":5,\"name\":\"sword\",\"w\":1.5,\"tags\":[\"a\",\"b\"]},{\"id\":-7,\"name\":\"bow\",\"w\":2}],"
        + "\"cfg\":{\"ver\":3,\"sub\":{\"k\":\"v\"}}}";

    [Fact]
    public void PoolQueriesIteratesAndFindsByKey()
    {
        // The package path "DataPool\\test.dpc" is looked up under the data folder, so the file
        // goes to dir/data/DataPool.
        TestData.Write(Path.Combine(dir, "data", "DataPool", "test.dpc"), Pool);
        var dp = new DataPool();
        Assert.True(dp.LoadFromPackage("DataPool\\test.dpc", DataPool.DataPoolLoad.ReadOnly));

        // Paths mix dotted member names with [n] indexes, and indexes start at 0, so items[1] is
        // the second element, "bow".
        DataPoolVariable v = dp.Query("items[1].name");
        Assert.Equal("bow", v.ToString());
        Assert.Equal("name", v.VariableName());
        // A string value converts to 0 as an integer instead of failing.
        Assert.Equal(0, v.ToInterger());
        Assert.Equal("b", dp.Query("items[0].tags[1]").ToString());
        Assert.Equal("v", dp.Query("cfg.sub.k").ToString());
        // A missing member or an index past the end gives a variable whose IsValid is false, not
        // null; items has two elements, so index 2 is already out of range.
        Assert.False(dp.Query("cfg.none[2].x").IsValid());
        Assert.False(dp.Query("items[2]").IsValid());
        // An invalid variable still converts to the empty string.
        Assert.Equal("", dp.Query("cfg.none").ToString());

        DataPoolVariable items = dp.Query("items");
        // An array of objects is a dynamic array of STRUCT; a non-negative integer reports DWORD,
        // a negative one SDWORD, a fraction FLOAT, and the string array tags reports STRING.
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
        // A plain object counts as an array of length 1, so cfg[0] is the object itself and cfg[1]
        // is invalid.
        Assert.Equal(1, cfg.GetLength());
        Assert.Equal(3, cfg[0]["ver"].ToInterger());
        Assert.False(cfg[1].IsValid());

        var names = new List<string>();
        // Pool iteration visits top-level members in file order (items, cfg), and member iteration
        // on cfg gives ver, sub; both ++it and it++ advance.
        for (DataPoolIterator it = dp.begin(); it != dp.end(); ++it)
            names.Add(it.VariableName());
        for (DataPoolIterator it = cfg.begin(); it != cfg.end(); it++)
            names.Add(it.ToVariable().VariableName());
        // first is cloned so that advancing the loop iterator leaves first on element 0; it -
        // first is then the element index (0 for sword, 1 for bow). Each element reports the
        // array's name "items" and has members, so begin != end is True.
        DataPoolElementIterator first = items.array_begin();
        for (DataPoolElementIterator it = first.Clone(); it != items.array_end(); ++it)
            names.Add(it.VariableName() + (it - first) + it.ToVariable()["name"] + (it.begin() != it.end()));
        Assert.Equal(new[] { "items", "cfg", "ver", "sub", "items0swordTrue", "items1bowTrue" }, names);
        // A scalar has no elements, so its element range is empty.
        Assert.Equal(0, dp.Query("cfg.ver").array_end() - dp.Query("cfg.ver").array_begin());

        // "item" becomes a lookup over items keyed by id; the later call naming a missing array
        // leaves that registration usable, as the lookups below show.
        dp.SetKeyOfArray("item", "items", "id");
        dp.SetKeyOfArray("item", "missing", "id");
        Assert.Equal("bow", dp.FindByKey("item", -7)["name"].ToString());
        // FindByKey returns the element itself, which carries the array's name; an unknown key
        // value or an unregistered lookup name gives null, unlike Query, which returns invalid
        // variables.
        Assert.Equal("items", dp.FindByKey("item", 5).VariableName());
        Assert.Null(dp.FindByKey("item", 99));
        Assert.Null(dp.FindByKey("other", 5));

        // After Release every query is invalid and pool iteration is empty.
        dp.Release();
        Assert.False(dp.Query("cfg").IsValid());
        Assert.True(dp.begin() == dp.end());
    }

    [Fact]
    public void PoolLoadsLooseFilesAndRefusesBadOnes()
    {
        // The path "/../DataPool/a.dpc" climbs out of the data folder, so the file is placed in
        // dir/DataPool.
        TestData.Write(Path.Combine(dir, "DataPool", "a.dpc"), Pool);
        TestData.Write(Path.Combine(dir, "data", "bad.dpc"), "{\"a\":");
        TestData.Write(Path.Combine(dir, "data", "list.dpc"), "[1,2]");
        var dp = new DataPool();
        Assert.True(dp.Load("/../DataPool/a.dpc", DataPool.DataPoolLoad.ReadOnly));
        Assert.Equal("sword", dp.Query("items[0].name").ToString());
        // Load returns false for truncated JSON, for a root that is an array, and for a missing
        // file; LoadFromPackage likewise returns false for a missing file.
        Assert.False(dp.Load("bad.dpc", DataPool.DataPoolLoad.ReadOnly));
        Assert.False(dp.Load("list.dpc", DataPool.DataPoolLoad.ReadOnly));
        Assert.False(dp.Load("none.dpc", DataPool.DataPoolLoad.ReadOnly));
        Assert.False(dp.LoadFromPackage("DataPool\\none.dpc", DataPool.DataPoolLoad.ReadOnly));
    }

    [Fact]
    public void AnimEventsComeFromAnimDpc()
    {
        // animevent holds clip names, each mapped to a list of func, param and time entries.
        TestData.Write(Path.Combine(dir, "data", "DataPool", "anim.dpc"),
            "{\"animevent\":[{\"run\":{\"anim\":[{\"func\":\"Step\",\"param\":\"L\",\"time\":0.25},{\"func\":\"Step\",\"param\":\"R\",\"time\":0.75}]}}]}");
        // LoadData reads DataPool/anim.dpc from the data folder written just above.
        Assert.True(DataAnimEvent.LoadData());

        AnimationEvent[] events = DataAnimEvent.TryGetAnimEventByName("run");
        // Each entry becomes an AnimationEvent with functionName, stringParameter and time, in
        // file order; an unknown clip name gives null.
        Assert.Equal(new[] { "Step L 0.25", "Step R 0.75" }, events.Select(e => e.functionName + " " + e.stringParameter + " " + e.time));
        Assert.Null(DataAnimEvent.TryGetAnimEventByName("jump"));
    }

    [Fact]
    public void TestDataPoolSampleRuns()
    {
        // Eleven equipment entries get ids 12600 to 12610 and equip_type 0 to 10; the expected
        // lines "name=eq10" and "equip_type=10" match the last one.
        var equipment = Enumerable.Range(0, 11).Select(i => "{\"id\":" + (12600 + i) + ",\"name\":\"eq" + i + "\",\"equip_type\":" + i + "}");
        TestData.Write(Path.Combine(dir, "data", "TestCompileFromFile.DTP"), "{\"equipment_essence\":[" + string.Join(",", equipment)
            + "],\"loot_object_essence\":[{\"id\":12701},{\"id\":12702}]}");
        // Adding the component and running one frame lets the sample run and write the lines
        // checked below to the log.
        new GameObject("test").AddComponent<TestDataPool>();
        PlayerLoop.RunFrame();

        foreach (string line in new[] { "equipment_essence[11]", "name=eq10", "IsValid(true):True", "int:10,string:10", "(int)string name(=0):0",
            "== FindByKey(equipment_essence) ==", "DWORD equip_type=10", "loot_object_essence[2]", "loot_object_essence[1].id=12702" })
            Assert.Contains(line, logs);
        // Exactly two log lines have this text.
        Assert.Equal(2, logs.Count(l => l == "IsValid(=false):False"));
    }

    // Starts the game on the test's data folder with a Main.lua that stands in for the game's data-pool scripts.
    LuaState Start()
    {
        // Releasing first drops pools an earlier test loaded, so the start reads this test's
        // files.
        DataPoolMgr.Instance.Release();
        // Reloaded collects every argument passed to API_ReloadDatapoolFinished, and GetData
        // returns "lua " followed by table, id and key, so a Lua answer is easy to tell apart from
        // a C# one.
        TestData.StartGame(Application.dataPath, "Reloaded = {}\nfunction Main() end\n"
            + "function API_ReloadDatapoolFinished(tab) Reloaded[#Reloaded + 1] = tab end\n"
            + "DataPoolManager = { GetData = function(store, tbl, id, key) return 'lua ' .. tbl .. id .. key end }\n");
        return LuaClient.Instance.Lua;
    }

    [Fact]
    public void StartLoadsPoolsThatAnswerLuaAndReload()
    {
        // elementdata is read below through the Element store and gameui_eng through the GameUI
        // store.
        string pools = Path.Combine(dir, "data", "DataPool");
        TestData.Write(Path.Combine(pools, "elementdata.dpc"), Pool);
        TestData.Write(Path.Combine(pools, "version.dpc"), "{\"v\":1}");
        TestData.Write(Path.Combine(pools, "gameui_eng.dpc"), "{\"ui\":{\"title\":\"T\"}}");
        LuaState lua = Start();
        var E = DataPoolMgr.EDataPoolStore.Element;

        // At this point the lookup gives the empty string even though id 5 exists in the data.
        Assert.Equal("", DataPoolMgr.GetDataStr(E, "item", 5, "name"));
        DataPoolMgr.EnableLuaTbls(false);
        DataPoolMgr.SetKeyOfArray(E, "item", "items", "id");
        // The Server store holds no pool here, so this call only logs the message checked next.
        DataPoolMgr.SetKeyOfArray(DataPoolMgr.EDataPoolStore.Server, "item", "items", "id");
        Assert.Contains("There is no datapool to setKeyofArray", logs);
        // With Lua tables off, the C# pool answers: key 5 gives "sword", an unknown key gives "",
        // and a store without the "item" registration returns null.
        Assert.Equal("sword", DataPoolMgr.GetDataStr(E, "item", 5, "name"));
        Assert.Equal("", DataPoolMgr.GetDataStr(E, "item", 99, "name"));
        Assert.Null(DataPoolMgr.FindByKey(DataPoolMgr.EDataPoolStore.GameUI, "item", 5));
        Assert.Equal("T", DataPoolMgr.GetQueryTable(DataPoolMgr.EDataPoolStore.GameUI, "ui")["title"]);

        // GetQueryTable converts a pool variable into a LuaTable: numbers come back as doubles and
        // arrays become 1-based tables, so items[1] is the first element and tags[2] is "b".
        LuaTable cfg = DataPoolMgr.GetQueryTable(E, "cfg");
        Assert.Equal(3.0, cfg["ver"]);
        Assert.Equal("v", ((LuaTable)cfg["sub"])["k"]);
        LuaTable items = DataPoolMgr.GetQueryTable(E, "items");
        var first = (LuaTable)items[1];
        Assert.Equal(new object[] { "sword", 1.5, "b", -7.0 },
            new[] { first["name"], first["w"], ((LuaTable)first["tags"])[2], ((LuaTable)items[2])["id"] });
        // An unknown path returns null and logs the message checked next.
        Assert.Null(DataPoolMgr.GetQueryTable(E, "nope"));
        Assert.Contains(" DataPoolVariable is not valid:nope", logs);

        // With Lua tables on, GetDataStr is answered by the script's DataPoolManager.GetData,
        // which gives "lua item5name".
        DataPoolMgr.EnableLuaTbls(true);
        Assert.Equal("lua item5name", DataPoolMgr.GetDataStr(E, "item", 5, "name"));

        // ReloadDPC reads elementdata from disk again, so the new name "axe" shows; the script's
        // reload callback gets "items" once, and the call for an unknown pool adds nothing to
        // Reloaded.
        TestData.Write(Path.Combine(pools, "elementdata.dpc"), Pool.Replace("sword", "axe"));
        DataPoolMgr.Instance.ReloadDPC("items", "elementdata");
        DataPoolMgr.Instance.ReloadDPC("other", "unknown");
        Assert.Equal("axe", ((LuaTable)DataPoolMgr.GetQueryTable(E, "items")[1])["name"]);
        LuaTable reloaded = lua.GetTable("Reloaded");
        Assert.Equal("items", reloaded[1]);
        Assert.Null(reloaded[2]);
    }

    [Fact]
    public void LoosePoolsTurnIntoLuaTablesWithProgress()
    {
        // Loose files under dir/DataPool differ from packaged ones under dir/data/DataPool, and
        // the two Lua files return different text, so each read shows which folder was used.
        TestData.Write(Path.Combine(dir, "DataPool", "elementdata.dpc"), Pool);
        TestData.Write(Path.Combine(dir, "DataPool", "Lua", "elementdata+items.lua"), "return 1");
        TestData.Write(Path.Combine(dir, "DataPool", "Lua", "extra.dpc"), "{}");
        TestData.Write(Path.Combine(dir, "data", "DataPool", "Lua", "elementdata+items.lua"), "return 2");
        DataPoolMgr.Instance.isReadDPC = true;
        LuaState lua = Start();

        var progress = new List<string>();
        // LoadDp reports progress as name, index and count: loading all tables gives items 0 of 2
        // then cfg 1 of 2, while loading only cfg gives cfg 0 of 1 and leaves items out of the
        // result.
        LuaTable all = DataPoolMgr.LoadDp(lua, "elementdata", null, (name, idx, num) => progress.Add(name + idx + num));
        Assert.Equal(3.0, ((LuaTable)all["cfg"])["ver"]);
        LuaTable one = DataPoolMgr.LoadDp(lua, "elementdata", "cfg", (name, idx, num) => progress.Add(name + idx + num));
        Assert.Null(one["items"]);
        Assert.Equal(new[] { "items02", "cfg12", "cfg01" }, progress);
        // Without a state or filter, LoadDp still returns every table; GetDpTblNames lists them in
        // file order.
        Assert.Equal("sword", ((LuaTable)((LuaTable)DataPoolMgr.LoadDp("elementdata")["items"])[1])["name"]);
        Assert.Equal(new[] { "items", "cfg" }, DataPoolMgr.GetDpTblNames("elementdata"));

        // LoadLuaTbl reads "<pool>+<table>.lua" from the Lua folder beside the pools and returns
        // "" when no such file exists; isReadDPC picks the loose folder (true) or the packaged one
        // (false).
        Assert.Equal("return 1", DataPoolMgr.LoadLuaTbl("elementdata", "items"));
        Assert.Equal("", DataPoolMgr.LoadLuaTbl("elementdata", "cfg"));
        DataPoolMgr.Instance.isReadDPC = false;
        Assert.Equal("return 2", DataPoolMgr.LoadLuaTbl("elementdata", "items"));
        Assert.Equal("", DataPoolMgr.LoadLuaTbl("elementdata", "cfg"));

        string pools = Path.Combine(dir, "DataPool");
        // GetFiles returns a 1-based table of paths joined with "/"; with true only dir/DataPool
        // itself is searched, giving one match, while with false subfolders are searched too and
        // Lua/extra.dpc comes second.
        Assert.Equal(pools + "/elementdata.dpc", DataPoolMgr.GetFiles(pools, "*.dpc", true)[1]);
        Assert.Null(DataPoolMgr.GetFiles(pools, "*.dpc", true)[2]);
        Assert.Equal(pools + "/Lua/extra.dpc", DataPoolMgr.GetFiles(pools, "*.dpc", false)[2]);
    }
}
