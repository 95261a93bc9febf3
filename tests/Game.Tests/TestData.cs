using System;
using System.IO;
using FenreVio;
using UnityEngine;

// Test data and the start, shared by the file, data-pool, network, path-finder, pools/timers,
// resources, entities, animation and player tests.
static class TestData
{
    internal static void Write(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    // Starts the game on dataDir with the given Main.lua.
    internal static void StartGame(string dataDir, string mainLua)
    {
        Write(Path.Combine(dataDir, "Lua", "Main.lua"), mainLua);
        Application.dataPath = dataDir;
        EngineTests.Cameras(dataDir);
        new GameObject("GameEntry").AddComponent<GameEntry>();
    }

    // A new data folder with Main.lua, the camera prefabs and the given files (pairs of a path under
    // the folder and its text).
    internal static string Folder(params string[] files)
    {
        Application.dataPath = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
        Write(Path.Combine(Application.dataPath, "Lua", "Main.lua"), "function Main() end");
        EngineTests.Cameras(Application.dataPath);
        for (int i = 0; i < files.Length; i += 2)
            Write(Path.Combine(Application.dataPath, files[i]), files[i + 1]);
        return Application.dataPath;
    }

    // The entry object the game starts from.
    internal static GameEntry Start()
    {
        return new GameObject("GameEntry").AddComponent<GameEntry>();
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
