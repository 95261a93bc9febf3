using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using FenreVio;
using UnityEngine;
using Xunit;

// Test data and the start, shared by the file, data-pool, network, path-finder, pools/timers,
// resources, entities, animation, player, engine, camera and scene tests.
static class TestData
{
    internal static void Write(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    // Starts the game on dataDir with the given Main.lua.
    internal static GameEntry StartGame(string dataDir, string mainLua, bool untilStarted = true)
    {
        Write(Path.Combine(dataDir, "Lua", "Main.lua"), mainLua);
        Application.dataPath = dataDir;
        Cameras(dataDir);
        return Start(untilStarted);
    }

    // A new data folder with Main.lua, the camera prefabs and the given files (pairs of a path under
    // the folder and its text).
    internal static string Folder(params string[] files)
    {
        Application.dataPath = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
        Write(Path.Combine(Application.dataPath, "Lua", "Main.lua"), "function Main() end");
        Cameras(Application.dataPath);
        for (int i = 0; i < files.Length; i += 2)
            Write(Path.Combine(Application.dataPath, files[i]), files[i + 1]);
        return Application.dataPath;
    }

    // The camera prefabs the start instantiates once the resources are up.
    internal static void Cameras(string dataDir)
    {
        Write(Path.Combine(dataDir, "Resources", "other", "MainCamera.prefab"), "Camera\nFenreVio.CMainCamera\ntag=MainCamera\n");
        Write(Path.Combine(dataDir, "Resources", "other", "MiniMapCamera.prefab"), "Camera\nFenreVio.CMiniMapCamera\n");
    }

    // Starts a game server on a free loopback port, then the game on a new folder (with the given files)
    // whose Main.lua, PORT standing for the server's port, logs in to it; waits for the session.
    internal static GameServer.Server StartOnline(string mainLua, Dictionary<string, string> users, params string[] files)
    {
        GameServer.Server server = new GameServer.Server(IPAddress.Loopback, 0, users);
        server.Start();
        Folder(files);
        Write(Path.Combine(Application.dataPath, "Lua", "Main.lua"), mainLua.Replace("PORT", server.Port.ToString()));
        Start();
        Assert.True(Frames(() => CGame.Instance.GameSession.IsConnected()));
        return server;
    }

    internal static void StopOnline(GameServer.Server server)
    {
        PlayerLoop.Quit();
        server.Stop();
        // Echoes that came after the last frame would otherwise reach the next test's Lua.
        CGameSession.NewPrtcList.Clear();
    }

    // Runs frames 10 ms apart until the condition holds (at most 300); tells whether it holds.
    internal static bool Frames(Func<bool> until)
    {
        for (int i = 0; i < 300 && !until(); i++)
        {
            Thread.Sleep(10);
            PlayerLoop.RunFrame();
        }
        return until();
    }

    // The entry object the game starts from; unless told not to, runs frames until the update flow is
    // over and the game proper has started.
    internal static GameEntry Start(bool untilStarted = true)
    {
        GameEntry entry = new GameObject("GameEntry").AddComponent<GameEntry>();
        Assert.True(!untilStarted || Frames(() => entry.GameStarted));
        return entry;
    }

    // A 100 x 100 map whose active area is within 10 of the origin.
    internal static void Grid()
    {
        C3DSceneGrid.instance.ActiveRadius = 10;
        C3DSceneGrid.instance.OnSceneLoaded(100, 100);
        C3DSceneGrid.instance.SetTargetPosition(Vector3.zero);
    }

    // Ends the game and empties what outlives it (the process-wide managers and pools).
    internal static void Stop()
    {
        C3DObjectManager.Instance.ClearAll();
        GfxManager.Instance.ClearAll();
        C3DSceneGrid.instance.Clear();
        PlayerLoop.Quit();
        GameObjectPool.Instance.ReleaseAll();
    }
}
