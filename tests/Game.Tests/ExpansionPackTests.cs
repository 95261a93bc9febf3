/*
 * Exercises the expansion-pack layer through the game start. Each test writes a pack config and an
 * update-server address into a new temp data folder, starts the game, and then drives
 * ECExpansionPackNotify and CGame.Instance.ExpansionPackMgr. Pack state follows folders under the
 * data folder. An expansion/<id> folder satisfies another pack's need, and a download/<id> folder
 * reads as Downloaded until the manager's Init runs again and reports Installed. The download test
 * serves packs from a local UpdateServer, where each pack's txt file lists an MD5 and a relative
 * path per line, and it collects the DownloadEndEvent results. Every test ends with
 * PlayerLoop.Quit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

public class ExpansionPackTests
{
    // "east" needs "base" and blocks map m2; its level dependency is prompted on login.
    const string Config = @"<?xml version='1.0'?>
<expansion_pack_config>
  <expansion_pack id='base' name='Base'/>
  <expansion_pack id='east' name='East Lands' need='base' prompt='Get the east pack'>
    <dependency type='map' value='m2' on_login='false' prompt='' quiet='false'/>
    <dependency type='level' value='30' on_login='true' prompt='Level 30 content' quiet='false'/>
  </expansion_pack>
  <expansion_pack id='west' name='West'/>
</expansion_pack_config>";

    /// <summary>
    /// Set by each Start call and read by the test bodies to build pack, download and config paths
    /// inside the started game's folder.
    /// </summary>
    static string dir;

    // Starts the game on a fresh data folder holding the pack config (and the update server's address);
    // the start reads the config once the update flow is over.
    static ECExpansionPackNotify Start(string config, int updatePort = 0)
    {
        // A GUID in the name gives each start its own folder, so pack folders made by an earlier
        // test cannot affect state results.
        dir = Path.Combine(Path.GetTempPath(), "packtests-" + Guid.NewGuid().ToString("N"));
        // Null leaves out the config file, which is the case WithoutAConfigEveryMapCanBeEntered
        // relies on.
        if (config != null)
            TestData.Write(Path.Combine(dir, "Configs", "expansion_pack_config.xml"), config);
        TestData.Write(Path.Combine(dir, "Configs", "update_server.txt"), "http://127.0.0.1:" + updatePort + "/");
        TestData.StartGame(dir, "function Main() end");
        return ECExpansionPackNotify.instance;
    }

    [Fact]
    public void MapEntryFollowsThePackStates()
    {
        ECExpansionPackNotify notify = Start(Config);
        string prompt, dep;
        // m2 is a map dependency of east and east is not installed, so entry is refused, while m1
        // has no dependency at all.
        Assert.False(notify.CanEnterMap("m2"));
        Assert.True(notify.CanEnterMap("m1"));
        // The prompt returned is the pack's own prompt attribute, not the dependency's empty one.
        Assert.False(notify.TryToEnterMap("m2", out prompt, false));
        Assert.Equal("Get the east pack", prompt);
        Assert.True(notify.TryToEnterMap("m1", out prompt, false));
        Assert.Null(prompt);
        // A map with no dependency gives null rather than an empty list.
        Assert.Equal(new List<string> { "east" }, notify.GetDependExpPackIDList("m2"));
        Assert.Null(notify.GetDependExpPackIDList("m9"));

        // east needs base, which has no folder yet, so the missing id comes back in dep. A pack
        // without a need attribute is ready, with dep null.
        Assert.False(notify.IsPrevPackReady("east", out dep));
        Assert.Equal("base", dep);
        Assert.True(notify.IsPrevPackReady("west", out dep));
        Assert.Null(dep);
        // An empty expansion/base folder is enough for base to count as present.
        Directory.CreateDirectory(Path.Combine(dir, "expansion", "base"));
        Assert.True(notify.IsPrevPackReady("east", out dep));

        // Prompt history is cleared for level dependencies only, and only while the pack is missing.
        notify.expPackDependList.ForEach(d => d.is_prompt = true);
        // Entries keep config order, so [0] is the map dependency and [1] the level dependency,
        // and only [1] is reset.
        notify.ClearPromptHistory();
        Assert.True(notify.expPackDependList[0].is_prompt);
        Assert.False(notify.expPackDependList[1].is_prompt);

        // A downloaded pack still blocks; it is installed at the next start.
        Directory.CreateDirectory(Path.Combine(dir, "download", "east"));
        // Creating the download/east folder alone changes the state, without any manager call.
        Assert.Equal(ExpansionPackStateType.Downloaded, CGame.Instance.ExpansionPackMgr.GetPackStateType("east"));
        Assert.False(notify.CanEnterMap("m2"));
        // Running Init again turns the downloaded pack into Installed, and only after that does m2
        // open.
        CGame.Instance.ExpansionPackMgr.Init();
        Assert.Equal(ExpansionPackStateType.Installed, CGame.Instance.ExpansionPackMgr.GetPackStateType("east"));
        Assert.True(notify.CanEnterMap("m2"));
        notify.expPackDependList.ForEach(d => d.is_prompt = true);
        notify.ClearPromptHistory();
        Assert.True(notify.expPackDependList[1].is_prompt);
        PlayerLoop.Quit();
    }

    [Fact]
    public void WithoutAConfigEveryMapCanBeEntered()
    {
        ECExpansionPackNotify notify = Start(null);
        // With no config there are no dependencies, so even an empty map name is allowed and any
        // pack id reports Unknown.
        Assert.Empty(notify.expPackDependList);
        Assert.True(notify.CanEnterMap(string.Empty));
        Assert.Equal(ExpansionPackStateType.Unknown, CGame.Instance.ExpansionPackMgr.GetPackStateType("east"));
        PlayerLoop.Quit();
    }

    [Fact]
    public void ADownloadIsCheckedAgainstItsMd5AndReported()
    {
        string root = Path.Combine(Path.GetTempPath(), "packserver-" + Guid.NewGuid().ToString("N"));
        byte[] map = Encoding.UTF8.GetBytes("map data");
        // Hex MD5 of "map data", listed for both packs. west's file holds different text, so its
        // hash will not match.
        string md5 = Convert.ToHexString(MD5.HashData(map));
        TestData.Write(Path.Combine(root, "expansion", "east", "maps", "m2.txt"), "map data");
        // A pack's list is <id>.txt beside its folder, with one "md5 relative-path" line per file.
        TestData.Write(Path.Combine(root, "expansion", "east.txt"), md5 + " maps/m2.txt\n");
        TestData.Write(Path.Combine(root, "expansion", "west", "a.txt"), "changed");
        TestData.Write(Path.Combine(root, "expansion", "west.txt"), md5 + " a.txt\n");
        // After Start, server.Port is passed to the game as the update address.
        GameServer.UpdateServer server = new GameServer.UpdateServer(root, 0);
        server.Start();
        try
        {
            Start(Config, server.Port);
            ExpansionPackManager mgr = CGame.Instance.ExpansionPackMgr;
            List<ExpansionPackManager.DownloadEndEventArgs> ends = new List<ExpansionPackManager.DownloadEndEventArgs>();
            mgr.DownloadEndEvent += (s, e) => ends.Add(e);
            // Download returns an enumerable, and its enumerator runs as a coroutine, so both
            // downloads advance together on the frame loop.
            GameEntry.Instance.StartCoroutine(mgr.Download("east").GetEnumerator());
            GameEntry.Instance.StartCoroutine(mgr.Download("west").GetEnumerator());
            // The state is Downloading as soon as the coroutine starts, before any frame has run.
            Assert.Equal(ExpansionPackStateType.Downloading, mgr.GetPackStateType("east"));
            Assert.True(TestData.Frames(() => ends.Count == 2));

            ExpansionPackManager.DownloadEndEventArgs east = ends.Find(e => e.id == "east"), west = ends.Find(e => e.id == "west");
            Assert.True(east.bSucceeded);
            Assert.Equal(ExpansionPackStateType.Downloaded, mgr.GetPackStateType("east"));
            // A good file lands under download/<id>, keeping the server's relative path.
            Assert.Equal("map data", File.ReadAllText(Path.Combine(dir, "download", "east", "maps", "m2.txt")));
            Assert.False(west.bSucceeded);
            Assert.Equal(Downloader.DownloadTaskErrorCode.Md5Dismatch, west.errorCode);
            Assert.Equal(ExpansionPackStateType.NotDownloaded, mgr.GetPackStateType("west"));
            // A failed pack falls back to NotDownloaded and leaves no west.part working folder
            // behind.
            Assert.False(Directory.Exists(Path.Combine(dir, "download", "west.part")));

            // A pack the server does not have fails on the network.
            TestData.Write(Path.Combine(dir, "Configs", "expansion_pack_config.xml"), Config.Replace("'west'", "'north'"));
            // Rewriting the config and calling Init picks up the renamed pack without a restart.
            // The server has no north files.
            mgr.Init();
            GameEntry.Instance.StartCoroutine(mgr.Download("north").GetEnumerator());
            Assert.True(TestData.Frames(() => ends.Count == 3));
            // The first two events are already in the list, so index 2 is north's.
            Assert.Equal(Downloader.DownloadTaskErrorCode.NetworkError, ends[2].errorCode);
        }
        finally
        {
            // The game loop is quit before the server stops, on both the passing and the failing
            // path.
            PlayerLoop.Quit();
            server.Stop();
        }
    }
}
