/*
 * Runs Lua scripts through the game start to exercise C# members that Lua calls or passes
 * functions to. These are scene loading with entity creation, data-pool lookups, object and
 * vehicle creation with callbacks, and input-field events. Each test writes the data files it
 * lists and a Main.lua beginning with R = {}, starts the game, and reads results back from R.
 * Waits use TestData.Frames, which runs frames until a condition holds, and every test stops or
 * quits the game at the end.
 */
using FenreVio;
using LuaInterface;
using UnityEngine;
using Xunit;

// Issue 18: the members that take Lua functions or serve Lua, called from Main.lua on the start.
public class LuaJobsTests
{
    /// <summary>
    /// Reads a key of R from the running client's Lua state.
    /// </summary>
    static object R(string key)
    {
        return LuaGame.R(LuaClient.Instance.Lua, key);
    }

    static void Start(string lua, params string[] files)
    {
        // files holds path and content pairs, and an empty content makes an empty file.
        TestData.Folder(files);
        // Prepending R = {} lets every script store results in R.
        TestData.Write(Application.dataPath + "/Lua/Main.lua", "R = {}\n" + lua);
        TestData.Start();
    }

    // Entities created while the scene loads wait for it; those created once it is in show at once.
    // A second load follows ClearScene.
    [Fact]
    public void LuaLoadsSceneAndEntitiesShowTheirObjects()
    {
        Start(@"
function Load(name, id)
    local om = FenreVio.C3DObjectManager.Instance
    GameSceneManager.instance:LoadScene(name, false, 0, function()
        R.loaded = name
        R.after = om:CreateDynamicObject(id + 1, 6, 'models/box', {x = 2, y = 0, z = 2}, 0, true)
    end)
    R.before = om:CreateDynamicObject(id, 6, 'models/box', {x = 1, y = 0, z = 1}, 0, true)
end
function Main()
    MainPlayerController.Instance:Init(1, {x = 0, y = 0, z = 0})
    GameSceneManager.instance:SetSceneQuality(1)
    Load('map1', 10)
end
function Next()
    GameSceneManager.instance:ClearScene()
    Load('map2', 20)
end", "Resources/models/defaultmodel/default_empty.prefab", "", "Resources/models/box.prefab", "");
        // SetSceneQuality(1) in Main gives Low, and the test then sets High for the loads that
        // follow.
        Assert.Equal(QualitySettingLevel.Low, GameSceneManager.instance.Qualitylv);
        GameSceneManager.instance.Qualitylv = QualitySettingLevel.High;
        foreach (string scene in new[] { "map1", "map2" })
        {
            if (scene == "map2")
                LuaFramework.Util.CallLuaMethod("", "Next");
            Assert.True(TestData.Frames(() => (string)R("loaded") == scene));
            Assert.True(C3DSceneGrid.instance.isReady);
            var before = (Entity)R("before");
            var after = (Entity)R("after");
            // before was created while the scene was loading and after inside the load callback.
            // Both get a game object within the waited frames.
            Assert.True(TestData.Frames(() => before.gameObject != null && after.gameObject != null));
        }
        MainPlayerController.Instance.Destory();
        MainPlayerController.Instance.GetChar().reset();         // the player is a process-wide singleton
        TestData.Stop();
    }

    // A row as a table and a value from the pools; in Lua-table mode the value comes from Lua's
    // DataPoolManager.GetData, which gets the store.
    [Fact]
    public void LuaReadsDataPoolRowAndValue()
    {
        // Released before and after the test, so the pools hold only this test's elementdata.dpc.
        DataPoolMgr.Instance.Release();
        Start(@"
DataPoolManager = { GetData = function(store, tbl, id, key) return tostring(store == DataPoolMgr.EDataPoolStore.Element) .. tbl .. id .. key end }
function Main()
    local E = DataPoolMgr.EDataPoolStore.Element
    DataPoolMgr.EnableLuaTbls(false)
    DataPoolMgr.SetKeyOfArray(E, 'item', 'items', 'id')
    R.row = DataPoolMgr.TransVar2Table(DataPoolMgr.FindByKey(E, 'item', 5))
    R.name = DataPoolMgr.GetDataStr(E, 'item', 5, 'name')
    R.ver = DataPoolMgr.GetQueryTable(E, 'cfg').ver
    DataPoolMgr.EnableLuaTbls(true)
    R.lua = DataPoolMgr.GetDataStr(E, 'item', 5, 'name')
end", "DataPool/elementdata.dpc", "{\"items\":[{\"id\":5,\"name\":\"宝剑\",\"w\":1.5}],\"cfg\":{\"ver\":3}}");
        var row = (LuaTable)R("row");
        // Numbers come back as doubles, so id 5 reads as 5.0 and w stays 1.5.
        Assert.Equal(new object[] { "宝剑", 1.5, 5.0 }, new[] { row["name"], row["w"], row["id"] });
        Assert.Equal("宝剑", R("name"));
        Assert.Equal(3.0, R("ver"));
        // With Lua tables on, the value is the stub's string: "true" (the store was Element)
        // followed by item, 5 and name.
        Assert.Equal("trueitem5name", R("lua"));
        DataPoolMgr.Instance.Release();
        TestData.Stop();
    }

    // The dynamic object's callback runs once its object is in; the vehicle's before its creation.
    [Fact]
    public void LuaCreatesObjectsWhoseCallbacksRun()
    {
        Start(@"
function Main() end
function Create()
    local om = FenreVio.C3DObjectManager.Instance
    R.obj = om:CreateDynamicObject(2, 6, 'models/box', {x = 1, y = 0, z = 1}, 0, true, function(o) R.created = o end)
    R.car = om:CreateVehicle(3, 'models/box', {x = 2, y = 0, z = 2}, 90, function(v) R.init = v R.initObj = v.gameObject == nil end, 7)
end", "Resources/models/box.prefab", "");
        TestData.Grid();
        LuaFramework.Util.CallLuaMethod("", "Create");
        var car = (C3DVehicle)R("car");
        // The vehicle's callback already ran inside CreateVehicle and received the same object.
        // The trailing 7 ends up in m_animClusterID.
        Assert.Same(car, R("init"));
        Assert.Equal(7, car.m_animClusterID);
        // The dynamic object's callback has not run yet. It fires in a later frame with the same
        // object.
        Assert.Null(R("created"));
        Assert.True(TestData.Frames(() => R("created") != null));
        Assert.Same(R("obj"), R("created"));
        Assert.True(TestData.Frames(() => car.gameObject != null));
        TestData.Stop();
    }

    [Fact]
    public void LuaHearsInputFieldChangeAndSubmit()
    {
        Start(@"
function Main() end
function Listen(c, s)
    c:AddLuaChangeFunction(function(o) R.changes = (R.changes or 0) + 1 R.changed = o end)
    s:AddLuaSubmitFunction(function(o) R.submitted = o end)
end");
        GameObject go = new GameObject("field");
        UIInput input = go.AddComponent<UIInput>();
        // Both event components sit on the input's object, and the callbacks receive that game
        // object.
        LuaFramework.Util.CallLuaMethod("", "Listen", go.AddComponent<UIInputChangeEvent>(), go.AddComponent<UIInputSubmitEvent>());
        PlayerLoop.RunFrame();
        input.value = "hi";
        Assert.Same(go, R("changed"));
        Assert.Null(R("submitted"));
        // Submit reaches only the submit handler, and changes stays at 1 from the single value
        // change.
        input.Submit();
        Assert.Same(go, R("submitted"));
        Assert.Equal(1.0, R("changes"));
        PlayerLoop.Quit();
    }
}
