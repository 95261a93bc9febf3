using System.IO;
using UnityEngine;

// Test data and the start, shared by the file, data-pool, network and path-finder tests.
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
}
