/*
 * Checks the Lua bindings of the game start. It covers Main running with the bound types, text
 * crossing as UTF-8, BuildingUpdateMgr events following a role object's distance on the ground
 * plane, wrong arguments becoming catchable Lua errors, the CharEquip and CharPart enums being
 * readable but not assignable, and LuaCallBackHolder caching functions by name. Each test starts
 * the game on its own script, calls into Lua through LuaFramework.Util.CallLuaMethod or
 * LuaFunction.Call, and quits the player loop at the end.
 */
using LuaInterface;
using UnityEngine;
using Xunit;
using static LuaGame;

public class LuaTests
{
    [Fact]
    public void LuaStartRunsMainWithBindings()
    {
        LuaState lua = Start("Result = {} function Main() Result.ok = BuildingUpdateMgr ~= nil and CharEquip ~= nil and CharPart ~= nil end");
        Assert.Equal(true, lua.GetTable("Result")["ok"]);
        PlayerLoop.Quit();
        // Quitting also clears the client instance.
        Assert.Null(LuaClient.Instance);
    }

    [Fact]
    public void TextCrossesAsUtf8BothWays()
    {
        // The text sent to 'cn' reaches the registered handler as args[0]. A file with a Chinese
        // name is read back from the data folder.
        LuaState lua = Start(@"R = {} function Main() end
function Run()
    UIUtil.RegisterGameEvent('cn', 'a', function(args) R.back = args[0] end)
    UIUtil.SendGameEvent('cn', '中文')
    R.file = UIUtil.ReadFileAllText('中文.txt') == '你好'
end");
        System.IO.File.WriteAllText(System.IO.Path.Combine(Application.dataPath, "中文.txt"), "你好");
        lua.GetFunction("Run").Call();
        Assert.Equal("中文", R(lua, "back"));
        Assert.Equal(true, R(lua, "file"));
        PlayerLoop.Quit();
    }

    /// <summary>
    /// Setup clears the manager, sets the role, a close radius of 2 and a compaction threshold of
    /// 2, then adds three buildings. The close handler is bound with Log as its self argument,
    /// while the far handler takes none. Remove lets the test detach the close handler later.
    /// </summary>
    const string BuildingScript = @"
Log = {}
function Main() end
function Setup(role, a, b, c)
    local m = BuildingUpdateMgr.instance
    m:ClearAllBuildings()
    m:SetRole(role)
    m:SetCloseToRoleRadius(2)
    m:SetArrangeBuildingsThreshold(2)
    m:AddBuilding(a) m:AddBuilding(b) m:AddBuilding(c)
    local name = function(go) return go == a and 'a' or go == b and 'b' or 'c' end
    local close = BuildingUpdateMgr.OnCloseToRoleDelegate(function(self, go) table.insert(self, 'close ' .. name(go)) end, Log)
    m.onCloseToRole = m.onCloseToRole + close
    m.onFarFromRole = m.onFarFromRole + BuildingUpdateMgr.OnCloseToRoleDelegate(function(go) table.insert(Log, 'far ' .. name(go)) end)
    Remove = function() m.onCloseToRole = m.onCloseToRole - close end
end
function Del(go) BuildingUpdateMgr.instance:DelBuilding(go) end
function Add(go) BuildingUpdateMgr.instance:AddBuilding(go) end
";

    /// <summary>
    /// Joins the Lua array Log into "x;y;" form, stopping at the first nil.
    /// </summary>
    static string Log(LuaState lua)
    {
        LuaTable log = lua.GetTable("Log");
        string s = "";
        for (int i = 1; log[i] != null; i++)
            s += log[i] + ";";
        log.Dispose();
        return s;
    }

    [Fact]
    public void BuildingEventsFollowTheRole()
    {
        LuaState lua = Start(BuildingScript);
        GameObject role = new GameObject("role");
        GameObject a = new GameObject("a"), b = new GameObject("b"), c = new GameObject("c");
        a.transform.position = new Vector3(0, 0, 0);
        // b is 5 above the plane. With the role at x=1, a is 1 away and b is 9 away on the plane,
        // so only a is inside radius 2.
        b.transform.position = new Vector3(10, 5, 0);
        c.transform.position = new Vector3(20, 0, 0);
        role.transform.position = new Vector3(1, 0, 0);
        LuaFramework.Util.CallLuaMethod("", "Setup", role, a, b, c);
        // The first measure reports a building that starts close; one that starts far was never close.
        PlayerLoop.RunFrame();
        Assert.Equal("close a;", Log(lua));
        // Height does not count: b is 10 units up the y axis but 0.5 away on the plane.
        role.transform.position = new Vector3(10.5f, -20, 0);
        PlayerLoop.RunFrame();
        Assert.Equal("close a;far a;close b;", Log(lua));
        // An unchanged position produces no repeated events.
        PlayerLoop.RunFrame();
        Assert.Equal("close a;far a;close b;", Log(lua));

        // Two removals reach the threshold and compact the list; c and a re-added still work.
        LuaFramework.Util.CallLuaMethod("", "Del", a);
        LuaFramework.Util.CallLuaMethod("", "Del", b);
        LuaFramework.Util.CallLuaMethod("", "Add", a);
        // At (20,0,1) the role is 1 from c. The re-added a is 20 away and was already far, so only
        // "close c" is added.
        role.transform.position = new Vector3(20, 0, 1);
        PlayerLoop.RunFrame();
        Assert.Equal("close a;far a;close b;close c;", Log(lua));
        // With c deleted and the close handler removed, coming near a logs nothing. Moving away
        // still logs "far a", because the far handler remains.
        LuaFramework.Util.CallLuaMethod("", "Del", c);
        LuaFramework.Util.CallLuaMethod("", "Remove");
        role.transform.position = new Vector3(0, 0, 0);
        PlayerLoop.RunFrame();
        Assert.Equal("close a;far a;close b;close c;", Log(lua));
        role.transform.position = new Vector3(30, 0, 0);
        PlayerLoop.RunFrame();
        Assert.Equal("close a;far a;close b;close c;far a;", Log(lua));

        // A building that its own handler deletes stays deleted.
        BuildingUpdateMgr m = BuildingUpdateMgr.instance;
        // The high threshold keeps the deletion below from compacting the list during this check.
        m.SetArrangeBuildingsThreshold(100);
        BuildingUpdateMgr.OnCloseToRoleDelegate del = go => m.DelBuilding(go);
        m.onCloseToRole += del;
        role.transform.position = new Vector3(0, 0, 0);
        PlayerLoop.RunFrame();
        role.transform.position = new Vector3(30, 0, 0);
        PlayerLoop.RunFrame();
        // The C# handler deletes a when it comes close, so moving away logs no "far a". The Lua
        // close handler is already gone, so the log is unchanged.
        Assert.Equal("close a;far a;close b;close c;far a;", Log(lua));
        m.onCloseToRole -= del;
        m.ClearAllBuildings();
        PlayerLoop.Quit();
    }

    [Fact]
    public void WrongArgumentsReachLuaAsCatchableErrors()
    {
        // Each try records either "ok" or the error text in Errors. The last try expects a nil
        // role to be accepted.
        LuaState lua = Start(@"
Errors = {}
function Main()
    local m = BuildingUpdateMgr.New()
    local function try(f) local ok, err = pcall(f) Errors[#Errors + 1] = ok and 'ok' or err end
    try(function() m:SetRole(m) end)
    try(function() m:SetCloseToRoleRadius('far') end)
    try(function() m:SetCloseToRoleRadius() end)
    try(function() BuildingUpdateMgr.New(1) end)
    try(function() m.onCloseToRole = print end)
    try(function() m.onCloseToRole = m.onCloseToRole + m end)
    try(function() BuildingUpdateMgr.OnCloseToRoleDelegate(1) end)
    try(function() m.radius = 1 end)
    try(function() m:SetCloseToRoleRadius(1) m:SetRole(nil) end)
end
function Fail() error('lua side') end");
        LuaTable errors = lua.GetTable("Errors");
        // SetRole has one explicit argument, so #2 counts the self object as #1. The message
        // carries the Main.lua position.
        Assert.Matches("Main.lua:\\d+: bad argument #2 \\(GameObject expected, got BuildingUpdateMgr\\)$", (string)errors[1]);
        Assert.EndsWith("bad argument #2 (number expected, got string)", (string)errors[2]);
        Assert.EndsWith("no overload for method takes '1' arguments", (string)errors[3]);
        Assert.EndsWith("invalid arguments to ctor method: BuildingUpdateMgr.New", (string)errors[4]);
        // Assigning a plain function to an event field fails, because only += and -= are allowed
        // on it.
        Assert.Contains("can only appear on the left hand side of += or -=", (string)errors[5]);
        Assert.EndsWith("(OnCloseToRoleDelegate expected, got BuildingUpdateMgr)", (string)errors[6]);
        Assert.EndsWith("bad argument #1 (function expected, got number)", (string)errors[7]);
        Assert.EndsWith("field or property 'radius' does not exist", (string)errors[8]);
        Assert.Equal("ok", errors[9]);
        // A Lua error in a function C# calls comes back as an exception.
        LuaException e = Assert.Throws<LuaException>(() => LuaFramework.Util.CallLuaMethod("", "Fail"));
        Assert.Contains("lua side", e.Message);
        PlayerLoop.Quit();
    }

    [Fact]
    public void CharEnumsFromLua()
    {
        // IntToEnum(2) is e_Leg and IntToEnum(4) is CharEquip.count, while CharPart.IntToEnum(7)
        // is CharPart.count. Assigning an enum member fails inside pcall, so R[4] is false.
        LuaState lua = Start(@"
R = {}
function Main()
    R[1] = tostring(CharEquip.e_Hair) .. tostring(CharEquip.e_Feet) .. tostring(CharPart.e_pelvis)
    R[2] = CharEquip.IntToEnum(2) == CharEquip.e_Leg and CharPart.IntToEnum(7) == CharPart.count
    R[3] = CharEquip.IntToEnum(4) == CharEquip.count and CharEquip.e_Hair ~= CharEquip.e_Torso
    R[4] = pcall(function() CharEquip.e_Hair = CharEquip.e_Leg end)
end");
        LuaTable r = lua.GetTable("R");
        Assert.Equal("e_Haire_Feete_pelvis", r[1]);
        Assert.Equal(true, r[2]);
        Assert.Equal(true, r[3]);
        Assert.Equal(false, r[4]);
        PlayerLoop.Quit();
    }

    [Fact]
    public void LuaFunctionsCachedByName()
    {
        LuaState lua = Start(@"
Calls = {n = 0}
Panel = {}
function Main() end
function Hit(k) Calls.n = Calls.n + (k or 1) end
function Panel.Click() Calls.n = Calls.n + 100 end
function Define() function Later() end end");
        LuaFunction hit = LuaCallBackHolder.GetFunction("Hit");
        // A second lookup by the same name returns the same cached object.
        Assert.Same(hit, LuaCallBackHolder.GetFunction("Hit"));
        hit.Call();
        // An empty table name calls the global function and "Panel" calls Panel.Click, so the
        // total is 1 + 10 + 100 = 111.
        LuaFramework.Util.CallLuaMethod("", "Hit", 10);
        LuaFramework.Util.CallLuaMethod("Panel", "Click");
        Assert.Equal(111.0, lua.GetTable("Calls")["n"]);

        // A missing name is not cached: once Lua defines it, the next lookup finds it.
        Assert.Null(LuaCallBackHolder.GetFunction("Later"));
        LuaCallBackHolder.GetFunction("Define").Call();
        Assert.NotNull(LuaCallBackHolder.GetFunction("Later"));

        // Release drops the cached functions, so the old reference throws and a fresh lookup
        // returns a different object.
        LuaCallBackHolder.Release();
        Assert.Throws<LuaException>(() => hit.Call());
        Assert.NotSame(hit, LuaCallBackHolder.GetFunction("Hit"));
        PlayerLoop.Quit();
        // Quitting leaves the cache empty.
        Assert.Empty(LuaCallBackHolder.m_functionDic);
    }
}
