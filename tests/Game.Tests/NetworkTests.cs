using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using GNET;
using GNET.Common;
using GNET.Common.Security;
using UnityEngine;
using Xunit;

public class NetworkTests
{
    [Fact]
    public void Rc4GivesTheKnownStreamAndRoundTrips()
    {
        Security enc = Security.Create(2);
        enc.SetParameter(new Octets("Key"));
        Octets o = enc.Update(new Octets("Plaintext"));
        Assert.Equal("BBF316E8D940AF0AD3", Convert.ToHexString(o.buffer(), 0, o.size()));
        Security dec = (Security)enc.Clone();
        dec.SetParameter(new Octets("Key"));
        Assert.Equal("Plaintext", dec.Update(o).ToString());
    }
}

public class RecordingClient : IGameClient
{
    public List<string> Log = new List<string>();
    void Add(string s) { lock (Log) Log.Add(s); }
    public void OnClientOutOfDate() { Add("outofdate"); }
    public void OnServerMaintaining(Octets info) { Add("maintain " + info); }
    public void OnAuthFailed() { Add("authfail"); }
    public void OnSendGameProtocolTimeout() { Add("timeout"); }
    public void OnTimeoutClear() { Add("clear"); }
    public void OnKickout(int reason) { Add("kick " + reason); }
    public void DoReload() { Add("reload"); }
    public void OnRecvGameProtocol(Octets p) { Add("recv " + p); }
    public int GetLocalTime() { return 0; }
    public long GetLocalTimeInMicroSec() { return DateTime.UtcNow.Ticks / 10; }
    public string GetDeviceID() { return "dev"; }
    public int RandomInt() { return 4; }
    public Octets GetClientId() { return new Octets("1"); }
    public Octets GetExeVer() { return new Octets("1.0"); }
    public Octets GetResVer() { return new Octets("1.0"); }
}

public class SmokeTests
{
    static bool Wait(Func<bool> f) { for (int i = 0; i < 200 && !f(); i++) { Thread.Sleep(10); Connection.GetInstance().Tick(0.1f); } return f(); }

    [Fact]
    public void Smoke()
    {
        var server = new GameServer.Server(IPAddress.Loopback, 0, new Dictionary<string, string> { { "alice", "secret" } });
        server.Start();
        var c = Connection.GetInstance();
        var rc = new RecordingClient();
        c.Open("127.0.0.1", server.Port, "alice", "secret", rc);
        Assert.True(Wait(() => c.IsEstablished()));
        Assert.True(Wait(() => c.GetLatency() >= 0));
        var t = new LongVector(); t.Add(5);
        var camps = new LongVector(); camps.Add(9);
        Assert.True(c.SendGameProtocol(new Octets("hello"), t, camps));
        Assert.True(Wait(() => rc.Log.Contains("recv hello")));
        GameServer.Received r;
        Assert.True(server.Received.TryTake(out r, 1000));
        Assert.Equal(new long[] { 9 }, r.Camps);
        foreach (string n in new[] { "outofdate", "maintain down now", "authfail", "timeout", "clear", "kick 7", "reload" })
        {
            server.Notify(n);
            Assert.True(Wait(() => rc.Log.Contains(n)), n);
        }
        c.Open("127.0.0.1", server.Port, "alice", "wrong", rc);
        rc.Log.Clear();
        Assert.True(Wait(() => rc.Log.Contains("authfail")));
        Assert.False(c.IsEstablished());
        c.Close();
        server.Stop();
    }
}
