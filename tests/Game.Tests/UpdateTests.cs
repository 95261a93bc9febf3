/*
 * Runs the game's update flow against a GameServer.UpdateServer serving a temporary root folder.
 * The root holds version.txt with the program and resource versions, resource.txt with lines of
 * "version md5 path", and the files under resource. The client folder holds version.txt and
 * Configs/update_server.txt pointing at the server. xUnit makes a new instance for each test, so
 * every test gets its own server, folders and manifest; Dispose quits the game and restores the
 * network reachability and the skip flags.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

public class UpdateTests : IDisposable
{
    readonly string root = Path.Combine(Path.GetTempPath(), "updateserver-" + Guid.NewGuid().ToString("N"));
    readonly string dir = Path.Combine(Path.GetTempPath(), "updatetests-" + Guid.NewGuid().ToString("N"));
    readonly GameServer.UpdateServer server;
    /// <summary>
    /// Grows with every Serve call in a test, so earlier files stay listed when newer ones are
    /// added.
    /// </summary>
    string manifest = "";

    // An update server on a free loopback port, and a data folder at resource version 1.0.0 pointing at it.
    public UpdateTests()
    {
        server = new GameServer.UpdateServer(root, 0);
        server.Start();
        // Port 0 lets the server choose a free port, and server.Port reports the one it got.
        TestData.Write(Path.Combine(dir, "Configs", "update_server.txt"), "http://127.0.0.1:" + server.Port);
        TestData.Write(Path.Combine(dir, "version.txt"), "1.0.0");
    }

    public void Dispose()
    {
        PlayerLoop.Quit();
        server.Stop();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        GameUpdateManager.instance.noProgramUpdate = GameUpdateManager.instance.noResourceUpdate = false;
    }

    // Puts a file of the given resource version on the server and sets the server's versions.
    void Serve(string program, string resource, string path = null, string text = null)
    {
        TestData.Write(Path.Combine(root, "version.txt"), "program=" + program + "\nresource=" + resource + "\n");
        if (path != null)
        {
            TestData.Write(Path.Combine(root, "resource", path), text);
            // The hash is of the text given here, so overwriting the served file afterwards makes
            // it disagree with its manifest line.
            manifest += resource + " " + Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))) + " " + path + "\n";
            TestData.Write(Path.Combine(root, "resource.txt"), manifest);
        }
    }

    static bool Updating()
    {
        // The flow holds a screen-sleep reason while it runs, so None means it has ended.
        return GameUpdateManager.instance.stopScreenSleepReason != StopScreenSleepReason.None;
    }

    // Runs the update flow again, as the start does, until it ends (or the game quits).
    static void Update()
    {
        // Restarts the coroutine on the game entry, then runs frames until the flow ends or the
        // game asks to quit.
        GameEntry.Instance.StartCoroutine(GameUpdateManager.instance.UpdateCoroutine().GetEnumerator());
        Assert.True(TestData.Frames(() => !Updating() || PlayerLoop.quitRequested));
    }

    [Fact]
    public void TheStartFetchesNewerResourcesAndQuitsOnANewerProgram()
    {
        // A newer program at the start is answered by Skip: the game ends before it starts, without
        // updating resources.
        Serve("1.1.0", "1.0.1", "Lua/new.lua", "return 'new'");
        // untilStarted is false because the game is expected to quit before it starts.
        GameEntry entry = TestData.StartGame(dir, "R = {} function Main() R.new = require 'new' end", false);
        Assert.True(TestData.Frames(() => PlayerLoop.quitRequested));
        Assert.True(Updating());
        Assert.False(entry.GameStarted);
        Assert.False(File.Exists(Path.Combine(dir, "Lua", "new.lua")));
        PlayerLoop.Quit();

        // The newer file is fetched before the game proper starts, so this start's Lua runs on it.
        Serve("1.0.0", "1.0.0", "Lua/old.lua", "old");
        Serve("1.0.0", "1.0.1", "Lua/new.lua", "return 'new'");
        TestData.Start();
        Assert.Equal("new", LuaGame.R(LuaClient.Instance.Lua, "new"));
        Assert.False(File.Exists(Path.Combine(dir, "Lua", "old.lua")));
        Assert.Equal("1.0.1", File.ReadAllText(Path.Combine(dir, "version.txt")));
        Assert.Equal("1.0.1", GameEntry.Instance.resBase);      // what the login reports

        // Nothing newer: nothing fetched.
        File.Delete(Path.Combine(dir, "Lua", "new.lua"));
        Update();
        Assert.False(File.Exists(Path.Combine(dir, "Lua", "new.lua")));

        // The flags turn either part off.
        Serve("1.1.0", "1.0.2", "Lua/next.lua", "next");
        // With both flags set, neither the newer program nor the newer resource is acted on.
        GameUpdateManager.instance.noProgramUpdate = GameUpdateManager.instance.noResourceUpdate = true;
        Update();
        Assert.False(PlayerLoop.quitRequested);
        Assert.False(File.Exists(Path.Combine(dir, "Lua", "next.lua")));
        // Turning resource updates back on fetches next.lua, while the newer program is still
        // ignored.
        GameUpdateManager.instance.noResourceUpdate = false;
        Update();
        Assert.True(File.Exists(Path.Combine(dir, "Lua", "next.lua")));
    }

    [Fact]
    public void ABadFileOrNoServerLeavesTheInstalledVersion()
    {
        Serve("1.0.0", "1.0.1", "Lua/a.lua", "a");
        // The file no longer matches its manifest hash, so the update must leave version 1.0.0 in
        // place.
        File.WriteAllText(Path.Combine(root, "resource", "Lua", "a.lua"), "tampered");
        TestData.StartGame(dir, "function Main() end");
        Assert.False(File.Exists(Path.Combine(dir, "Lua", "a.lua")));
        Assert.Equal("1.0.0", File.ReadAllText(Path.Combine(dir, "version.txt")));

        // With no server to reach, the flow ends without quitting and without touching the
        // version.
        server.Stop();
        Update();
        Assert.False(PlayerLoop.quitRequested);
        Assert.Equal("1.0.0", File.ReadAllText(Path.Combine(dir, "version.txt")));
    }

    [Fact]
    public void MobileDataDownloadsWaitForThePlayersRememberedAnswer()
    {
        string asked = null;
        // The download question is recognised by its [Y/N] ending.
        Application.LogCallback onLog = (text, stack, type) => { if (text.EndsWith("[Y/N]")) asked = text; };
        Application.logMessageReceived += onLog;
        try
        {
            Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
            Serve("1.0.0", "1.0.1", "Lua/a.lua", "a");
            TestData.StartGame(dir, "function Main() end", false);
            Assert.True(TestData.Frames(() => asked != null));
            // Falls back to an empty prefix when the string table has no entry for the question.
            Assert.StartsWith(GameUpdateManager.instance.stringTable["confirm download via wireless network"] ?? "", asked);
            // Holding N answers no, and the game then starts without downloading.
            Input.SetKey(KeyCode.N, true);
            Assert.True(TestData.Frames(() => GameEntry.Instance.GameStarted));
            Input.SetKey(KeyCode.N, false);
            Assert.False(File.Exists(Path.Combine(dir, "Lua", "a.lua")));

            // The refusal is remembered: no second question, no download.
            bool canDownload;
            // The stored answer means no further question, and canDownload reports the refusal.
            Assert.False(GameUpdateManager.instance.NeedConfirmWirelessDownloading(out canDownload));
            Assert.False(canDownload);
            asked = null;
            Update();
            Assert.Null(asked);
            Assert.False(File.Exists(Path.Combine(dir, "Lua", "a.lua")));

            // Storing yes lets the next update download without asking.
            GameUpdateManager.instance.SetConfirmWirelessDownloadingResult(true);
            Update();
            Assert.True(File.Exists(Path.Combine(dir, "Lua", "a.lua")));
        }
        finally
        {
            Application.logMessageReceived -= onLog;
        }
    }

    [Fact]
    public void AssetPathsMapToHashedBundlePaths()
    {
        // Paths are hashed: the file sits under unpackedab, in a folder named by the hash's first
        // two characters, with .unity3d unless another extension is given.
        Assert.Equal(Path.Combine("unpackedab", "57", "57487999d6aa219ebc65fc9c38e2514c.unity3d"), GameUpdateManager.instance.TransPath("ui/login.prefab"));
        Assert.Equal(Path.Combine("unpackedab", "57", "57487999d6aa219ebc65fc9c38e2514c.bytes"), GameUpdateManager.instance.TransPath("ui/login.prefab", ".bytes"));
    }
}
