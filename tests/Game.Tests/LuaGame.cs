using System;
using System.IO;
using LuaInterface;
using UnityEngine;
using Xunit;

// Shared by the Lua, UI, aim and SDK tests: the game started on a Main.lua that the test writes,
// and the scene pieces the UI tests build.
static class LuaGame
{
    // Starts the game on a fresh data folder with the given Main.lua.
    public static LuaState Start(string mainLua)
    {
        TestData.StartGame(Path.Combine(Path.GetTempPath(), "luagame-" + Guid.NewGuid().ToString("N")), mainLua);
        return LuaClient.Instance.Lua;
    }

    // The script's global table R, at key.
    public static object R(LuaState lua, string key)
    {
        LuaTable r = lua.GetTable("R");
        object o = r[key];
        r.Dispose();
        return o;
    }

    // The start's main camera put at the origin looking down +z, and a UI camera at (100, 0, 0) looking the same way.
    public static Camera Cameras()
    {
        Camera main = Camera.main;
        main.transform.position = Vector3.zero;
        main.transform.rotation = Quaternion.identity;
        GameObject ui = new GameObject("UICamera", typeof(Camera));
        ui.transform.position = new Vector3(100, 0, 0);
        ui.AddComponent<UICamera>();
        return main;
    }

    // Unity's tolerant vector equality.
    public static void Near(Vector3 want, Vector3 got)
    {
        Assert.True(want == got, want + " != " + got.x + "," + got.y + "," + got.z);
    }

    public static GameObject WithChildren(string name, params string[] children)
    {
        GameObject go = new GameObject(name);
        foreach (string c in children)
            new GameObject(c).transform.SetParent(go.transform);
        return go;
    }
}
