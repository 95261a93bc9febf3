using System;
using System.IO;
using FenreVio;
using UnityEngine;

// The data folder a test writes (Main.lua, the camera prefabs and its own files) and the start on it.
static class TestData
{
    // files: pairs of a path under the data folder and its text.
    public static string Folder(params string[] files)
    {
        Application.dataPath = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
        Write("Lua/Main.lua", "function Main() end");
        EngineTests.Cameras(Application.dataPath);
        for (int i = 0; i < files.Length; i += 2)
            Write(files[i], files[i + 1]);
        return Application.dataPath;
    }

    public static void Write(string rel, string text)
    {
        string file = Path.Combine(Application.dataPath, rel);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, text);
    }

    // The entry object the game starts from.
    public static GameEntry Start()
    {
        return new GameObject("GameEntry").AddComponent<GameEntry>();
    }

    // A 100 x 100 map whose active area is within 10 of the origin.
    public static void Grid()
    {
        C3DSceneGrid.instance.ActiveRadius = 10;
        C3DSceneGrid.instance.OnSceneLoaded(100, 100);
        C3DSceneGrid.instance.SetTargetPosition(Vector3.zero);
    }

    // Ends the game and empties what outlives it (the process-wide managers and pools).
    public static void Stop()
    {
        C3DObjectManager.Instance.ClearAll();
        GfxManager.Instance.ClearAll();
        C3DSceneGrid.instance.Clear();
        PlayerLoop.Quit();
        GameObjectPool.Instance.ReleaseAll();
    }
}
