/*
 * Runs a game client's network session against a local test server that each test starts, with Lua
 * handlers that only append to a log. Start launches the online game with the shared script plus
 * per-test Lua and a single account, alice with password secret; Stop shuts that server down. Next
 * waits for the next packet the server received. The tests cover login, close and exit, game
 * protocols with their target and camp lists sent from C# and from Lua, and received packets being
 * held until the next frame. They also cover server notices turning into Lua entry calls and a
 * round trip through the cipher made by Security.Create(2).
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GNET.Common;
using GNET.Common.Security;
using LuaInterface;
using UnityEngine;
using Xunit;
using static TestData;

public partial class NetworkTests
{
    // The Lua side of every test: settings pointing at the test's server, and handlers that log.
    const string Script = @"
Rec = { log = '' }
function Note(...) Rec.log = Rec.log .. table.concat({...}, ' ') .. ';' end
function Main() end
NetConnectionInfo = {}
function InitNetwork()
    NetConnectionInfo = { ip = '127.0.0.1', port = PORT, statusdIP = '127.0.0.1', statusdPort = 0, username = 'alice', password = 'secret' }
end
function DeserializeAndProcessCommand(_, data) Note('recv', data) end
function ConnectServer(code) Note('ConnectServer', code) end
function MaintainServer(code, msg) Note('MaintainServer', code, msg) end
function authFail() Note('authFail') end
function KickoutPlayer(reason) Note('KickoutPlayer', reason) end
function ReloadScene() Note('ReloadScene') end
";

    /// <summary>
    /// Set by Start; Next and Stop use it, so a test must call Start before either.
    /// </summary>
    GameServer.Server server;

    /// <summary>
    /// The extra Lua is appended after the shared script, so test functions can use Rec and Note,
    /// and functions it defines replace earlier ones of the same name.
    /// </summary>
    LuaState Start(string lua = "")
    {
        server = StartOnline(Script + lua, new Dictionary<string, string> { { "alice", "secret" } });
        return LuaClient.Instance.Lua;
    }

    void Stop()
    {
        StopOnline(server);
    }

    /// <summary>
    /// Note joins its arguments with spaces and adds ';'. For example, Note('ConnectServer', 3)
    /// appends "ConnectServer 3;".
    /// </summary>
    static string Log(LuaState lua)
    {
        return (string)lua.GetTable("Rec")["log"];
    }

    /// <summary>
    /// The test fails if no packet arrives within 3000 ms.
    /// </summary>
    GameServer.Received Next()
    {
        GameServer.Received r;
        Assert.True(server.Received.TryTake(out r, 3000));
        return r;
    }

    [Fact]
    public void SessionConnectsClosesAndReportsARefusedLogin()
    {
        // Close stores IsConnected, read after Close, in Rec.up. Login stores LoginServer's return
        // value in Rec.sent.
        LuaState lua = Start(@"
function Close() local s = UIUtil.GetGameSession() s:Close() Rec.up = s:IsConnected() end
function Login(pw) Rec.sent = UIUtil.GetGameSession():LoginServer('127.0.0.1', PORT, 'alice', pw, '127.0.0.1', 0) end");
        CGameSession session = CGame.Instance.GameSession;
        // The user name comes from NetConnectionInfo, which the script's InitNetwork fills.
        Assert.Equal("alice", session.UserName);
        lua.GetFunction("Close").Call();
        Assert.Equal(false, lua.GetTable("Rec")["up"]);

        lua.GetFunction("Login").Call("secret");
        Assert.Equal(true, lua.GetTable("Rec")["sent"]);
        // The connection comes up asynchronously, so the check runs through Frames instead of
        // being asserted at once.
        Assert.True(Frames(() => session.IsConnected()));
        CGame.Instance.Exit();
        Assert.False(session.IsConnected());
        Assert.True(PlayerLoop.quitRequested);

        // The server accepts only "secret" for alice. A wrong password reaches the Lua authFail
        // handler, and the session stays down.
        lua.GetFunction("Login").Call("wrong");
        Assert.True(Frames(() => Log(lua) == "authFail;"));
        Assert.False(session.IsConnected());
        Stop();
    }

    [Fact]
    public void GameProtocolsGoFromCSharpAndLuaWithTheirLists()
    {
        LuaState lua = Start(@"
function FromLua()
    sys.SendGameProtocol('bcd', 2)
    sys.SendGameProtocolByArg('efg', 3, '7', '8:9')
    Rec.ok, Rec.err = pcall(sys.SendGameProtocolByArg, 'x', 1, '1:y', '')
end");
        // Targets and camps are colon-separated numbers: "12:34" becomes [12, 34], and "5" becomes
        // [5].
        CGame.Instance.GameSession.SendGameProtocol("a", "12:34", "5");
        GameServer.Received r = Next();
        Assert.Equal("a", System.Text.Encoding.UTF8.GetString(r.Data));
        Assert.Equal(new long[] { 12, 34 }, r.Targets);
        Assert.Equal(new long[] { 5 }, r.Camps);
        // "12:" has an empty item, so parsing throws before anything is sent.
        Assert.Throws<FormatException>(() => CGame.Instance.GameSession.SendGameProtocol("a", "12:", ""));

        // SendGameProtocol('bcd', 2) sends only the first two bytes with empty lists.
        // SendGameProtocolByArg takes data, a length, targets and camps. In the pcall, '1:y' has a
        // non-number and fails with a format error.
        lua.GetFunction("FromLua").Call();
        r = Next();
        Assert.Equal("bc", System.Text.Encoding.UTF8.GetString(r.Data));
        Assert.Empty(r.Targets);
        Assert.Empty(r.Camps);
        r = Next();
        Assert.Equal("efg", System.Text.Encoding.UTF8.GetString(r.Data));
        Assert.Equal(new long[] { 7 }, r.Targets);
        Assert.Equal(new long[] { 8, 9 }, r.Camps);
        Assert.Equal(false, lua.GetTable("Rec")["ok"]);
        Assert.Contains("format", (string)lua.GetTable("Rec")["err"]);
        // After the three good sends there is nothing left, so the failing calls sent nothing.
        Assert.False(server.Received.TryTake(out r, 100));
        Stop();
    }

    [Fact]
    public void ReceivedPacketsReachLuaInOrderOnTheNextFrame()
    {
        LuaState lua = Start();
        // CGameSession.count rises as packets arrive. The loop waits at most 300 × 10 ms for the
        // three echoes.
        int before = CGameSession.count;
        foreach (string p in new[] { "p1", "p2", "p3" })
            CGame.Instance.GameSession.SendGameProtocol(p, "", "");
        // The echoes arrive on the network thread while no frame runs.
        for (int i = 0; i < 300 && CGameSession.count < before + 3; i++)
            Thread.Sleep(10);
        Assert.Equal(before + 3, CGameSession.count);
        // The echoes are counted but not yet handled. RunFrame delivers them to Lua in arrival
        // order.
        Assert.Equal("", Log(lua));
        PlayerLoop.RunFrame();
        Assert.Equal("recv p1;recv p2;recv p3;", Log(lua));
        Stop();
    }

    [Fact]
    public void ServerNoticesReachGameEntry()
    {
        LuaState lua = Start();
        string expected = "";
        // Each pair holds the notice text the server sends and the log entry it should produce.
        // expected grows with each case, so after two cases it is "ConnectServer 3;MaintainServer
        // 5 back at noon;".
        string[][] cases =
        {
            new[] { "outofdate", "ConnectServer 3" }, new[] { "maintain back at noon", "MaintainServer 5 back at noon" },
            new[] { "authfail", "authFail" }, new[] { "timeout", "ConnectServer 2" }, new[] { "clear", "ConnectServer 4" },
            new[] { "kick 7", "KickoutPlayer 7" }, new[] { "reload", "ReloadScene" },
        };
        foreach (string[] c in cases)
        {
            Assert.True(server.Notify(c[0]));
            expected += c[1] + ";";
            Assert.True(Frames(() => Log(lua) == expected), Log(lua));
        }
        Stop();
    }

    [Fact]
    public void Rc4GivesTheKnownStreamAndRoundTrips()
    {
        // The key is set before Update. The clone is keyed again with the same key, so its Update
        // on the ciphertext gives back the plaintext.
        Security enc = Security.Create(2);
        enc.SetParameter(new Octets("Key"));
        Octets o = enc.Update(new Octets("Plaintext"));
        Assert.Equal("BBF316E8D940AF0AD3", Convert.ToHexString(o.buffer(), 0, o.size()));
        Security dec = (Security)enc.Clone();
        dec.SetParameter(new Octets("Key"));
        Assert.Equal("Plaintext", dec.Update(o).ToString());
    }
}
