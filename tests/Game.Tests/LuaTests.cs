using System;
using System.IO;
using LuaInterface;
using UnityEngine;
using Xunit;

public class LuaTests
{
    // Writes Main.lua into a fresh data folder and starts the game on it.
    static LuaState Start(string mainLua)
    {
        string dir = Path.Combine(Path.GetTempPath(), "luatests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "Lua"));
        File.WriteAllText(Path.Combine(dir, "Lua", "Main.lua"), mainLua);
        Application.dataPath = dir;
        new GameObject("GameEntry").AddComponent<GameEntry>();
        return LuaClient.Instance.Lua;
    }

    [Fact]
    public void LuaStartRunsMainWithBindings()
    {
        LuaState lua = Start("Result = {} function Main() Result.ok = BuildingUpdateMgr ~= nil and CharEquip ~= nil and CharPart ~= nil end");
        Assert.Equal(true, lua.GetTable("Result")["ok"]);
        PlayerLoop.Quit();
        Assert.Null(LuaClient.Instance);
    }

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
        b.transform.position = new Vector3(10, 5, 0);
        c.transform.position = new Vector3(20, 0, 0);
        role.transform.position = new Vector3(1, 0, 0);
        LuaFramework.Util.CallLuaMethod("", "Setup", role, a, b, c);
        // The first measure reports every building once, on whichever side it starts.
        PlayerLoop.RunFrame();
        Assert.Equal("close a;far b;far c;", Log(lua));
        // Height does not count: b is 10 units up the y axis but 0.5 away on the plane.
        role.transform.position = new Vector3(10.5f, -20, 0);
        PlayerLoop.RunFrame();
        Assert.Equal("close a;far b;far c;far a;close b;", Log(lua));
        PlayerLoop.RunFrame();
        Assert.Equal("close a;far b;far c;far a;close b;", Log(lua));

        // Two removals reach the threshold and compact the list; c and a re-added still work.
        LuaFramework.Util.CallLuaMethod("", "Del", a);
        LuaFramework.Util.CallLuaMethod("", "Del", b);
        LuaFramework.Util.CallLuaMethod("", "Add", a);
        role.transform.position = new Vector3(20, 0, 1);
        PlayerLoop.RunFrame();
        Assert.Equal("close a;far b;far c;far a;close b;close c;far a;", Log(lua));
        LuaFramework.Util.CallLuaMethod("", "Del", c);
        LuaFramework.Util.CallLuaMethod("", "Remove");
        role.transform.position = new Vector3(0, 0, 0);
        PlayerLoop.RunFrame();
        Assert.Equal("close a;far b;far c;far a;close b;close c;far a;", Log(lua));
        role.transform.position = new Vector3(30, 0, 0);
        PlayerLoop.RunFrame();
        Assert.Equal("close a;far b;far c;far a;close b;close c;far a;far a;", Log(lua));
        BuildingUpdateMgr.instance.ClearAllBuildings();
        PlayerLoop.Quit();
    }
}
