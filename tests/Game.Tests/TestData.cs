using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using FenreVio;
using LuaInterface;
using UnityEngine;
using Xunit;

// The setup many tests share: a data folder of their own, the game started on it (with a game server or
// without), the scene grid, frames run until something holds, and the UI test scene.
static class TestData
{
    // A fresh data folder holding the given (path, text) pairs; Application.dataPath points at it.
    public static string Folder(params string[] files)
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Write(dir, files);
        Application.dataPath = dir;
        return dir;
    }

    public static void Write(string dir, params string[] files)
    {
        for (int i = 0; i < files.Length; i += 2)
        {
            string file = Path.Combine(dir, files[i]);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, files[i + 1]);
        }
    }

    // The camera prefabs the start instantiates once the resources are up.
    public static void CameraPrefabs(string dir)
    {
        Write(dir, "Resources/other/MainCamera.prefab", "Camera\nFenreVio.CMainCamera\n",
            "Resources/other/MiniMapCamera.prefab", "Camera\nFenreVio.CMiniMapCamera\n");
    }

    // Starts the game on Application.dataPath (with the camera prefabs) and gives its Lua (none when Lua
    // could not start, as when the scripts are looked for in bundles).
    public static LuaState Start()
    {
        CameraPrefabs(Application.dataPath);
        new GameObject("GameEntry").AddComponent<GameEntry>();
        return LuaClient.Instance != null ? LuaClient.Instance.Lua : null;
    }

    // Starts a game server on a free loopback port, then the game on a new folder whose Main.lua (PORT
    // standing for the server's port) logs in to it, and waits for the session.
    public static GameServer.Server StartOnline(string mainLua, Dictionary<string, string> users, params string[] files)
    {
        GameServer.Server server = new GameServer.Server(IPAddress.Loopback, 0, users);
        server.Start();
        Folder(files);
        Write(Application.dataPath, "Lua/Main.lua", mainLua.Replace("PORT", server.Port.ToString()));
        Start();
        Assert.True(Frames(() => CGame.Instance.GameSession.IsConnected()));
        return server;
    }

    public static void StopOnline(GameServer.Server server)
    {
        PlayerLoop.Quit();
        server.Stop();
        // Echoes that came after the last frame would otherwise reach the next test's Lua.
        CGameSession.NewPrtcList.Clear();
    }

    // Runs frames 10 ms apart until the condition holds (at most 300); tells whether it holds.
    public static bool Frames(Func<bool> until)
    {
        for (int i = 0; i < 300 && !until(); i++)
        {
            Thread.Sleep(10);
            PlayerLoop.RunFrame();
        }
        return until();
    }

    // A 100 x 100 scene whose grid is active within 10 of the origin.
    public static void Grid()
    {
        C3DSceneGrid.instance.ActiveRadius = 10;
        C3DSceneGrid.instance.OnSceneLoaded(100, 100);
        C3DSceneGrid.instance.SetTargetPosition(Vector3.zero);
    }

    // Ends a test with entities and effects: they, the grid, every object and the pooled ones go.
    public static void Quit()
    {
        C3DObjectManager.Instance.ClearAll();
        GfxManager.Instance.ClearAll();
        C3DSceneGrid.instance.Clear();
        PlayerLoop.Quit();
        GameObjectPool.Instance.ReleaseAll();
    }

    // A main camera at the origin looking down +z, and a UI camera at (100, 0, 0) looking the same way.
    public static Camera Cameras()
    {
        GameObject main = new GameObject("MainCamera", typeof(Camera));
        main.tag = "MainCamera";
        GameObject ui = new GameObject("UICamera", typeof(Camera));
        ui.transform.position = new Vector3(100, 0, 0);
        ui.AddComponent<UICamera>();
        return main.GetComponent<Camera>();
    }

    public static GameObject WithChildren(string name, params string[] children)
    {
        GameObject go = new GameObject(name);
        foreach (string c in children)
            new GameObject(c).transform.SetParent(go.transform);
        return go;
    }

    // Unity's tolerant vector equality.
    public static void Near(Vector3 want, Vector3 got)
    {
        Assert.True(want == got, want + " != " + got.x + "," + got.y + "," + got.z);
    }
}
