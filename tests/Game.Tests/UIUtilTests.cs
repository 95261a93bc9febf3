/*
 * Calls UIUtil from Lua inside NetworkTests and checks what reaches the game server through Next,
 * what the script noted through Log, and the Rec table. The file tests also read from a package
 * opened through AFileWrapper, and the background tests count BgMarker instances.
 */
using System.IO;
using System.Text;
using LuaInterface;
using UnityEngine;
using Xunit;
using static TestData;

// UIUtil through its wrap, from Lua.
public partial class NetworkTests
{
    [Fact]
    public void UIUtilMeasuresLatencyAndSendsProtocols()
    {
        LuaState lua = Start(@"
function FromLua()
    Rec.latency = UIUtil.GetLatency()
    UIUtil.SendGameProtocol('h', '3', '4')
    Rec.ok = pcall(UIUtil.SendGameProtocol, 'h', '', '4:')
end");
        lua.GetFunction("FromLua").Call();
        // The strings '3' and '4' arrive at the server as one-element target and camp arrays.
        GameServer.Received r = Next();
        Assert.Equal(new long[] { 3 }, r.Targets);
        Assert.Equal(new long[] { 4 }, r.Camps);
        // An empty target list together with '4:' raises, so pcall returns false.
        Assert.Equal(false, lua.GetTable("Rec")["ok"]);
        // GetLatency is re-read after each frame until it is zero or more, for at most 300 frames.
        Assert.True(Frames(() =>
        {
            lua.GetFunction("FromLua").Call();
            return (double)lua.GetTable("Rec")["latency"] >= 0;
        }));
        Stop();
    }

    [Fact]
    public void UIUtilGameEventsFilesAndBackground()
    {
        LuaState lua = Start(@"
function Events()
    UIUtil.RegisterGameEvent('hit', 'a', function(args) Note('hit', args.Length, args[1]) end)
    UIUtil.SendGameEvent('hit', 5, 'x')
    UIUtil.RemoveGameEvent('hit', 'a')
    UIUtil.SendGameEvent('hit')
end
function Files()
    Note(UIUtil.LoadAFile('res\\ui\\a.txt'), UIUtil.ReadFileAllText('res/ui/a.txt'), UIUtil.LoadSepFile('sep.txt'))
    Rec.missing = UIUtil.LoadAFile('res/ui/none.txt')
end
function Bg(show) UIUtil.ShowBgUI(show, 'ui/Bg') end");
        lua.GetFunction("Events").Call();
        // args is a C# array, so Length is 2 and args[1] is 'x'. After RemoveGameEvent the second
        // send notes nothing.
        Assert.Equal("hit 2 x;", Log(lua));

        File.WriteAllText(Path.Combine(Application.dataPath, "sep.txt"), "sep");
        Directory.CreateDirectory(Path.Combine(Application.dataPath, "res.pck", "ui"));
        File.WriteAllText(Path.Combine(Application.dataPath, "res.pck", "ui", "a.txt"), "pck");
        // Opens res.pck as the package for the res\ prefix; 7 and 4 are the byte lengths of the
        // two names. Afterwards, both the backslash and slash paths read "pck" from it.
        Assert.True(AFileWrapper.exp_af_OpenFilePackage(Encoding.UTF8.GetBytes("res.pck"), 7, Encoding.UTF8.GetBytes("res\\"), 4));
        lua.GetFunction("Files").Call();
        Assert.Equal("hit 2 x;pck pck sep;", Log(lua));
        Assert.Null(lua.GetTable("Rec")["missing"]);
        AFileWrapper.exp_af_CloseAllFilePackages();

        Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources", "ui"));
        File.WriteAllText(Path.Combine(Application.dataPath, "Resources", "ui", "Bg.prefab"), "BgMarker");
        LuaFunction bg = lua.GetFunction("Bg");
        bg.Call(true);
        // A second show while the background exists does not make another one, as the Single
        // assert checks.
        bg.Call(true);
        Assert.Single(Object.FindObjectsOfType(typeof(BgMarker)));
        bg.Call(false);
        // The hidden background goes only after a frame runs, so the count is checked after
        // RunFrame.
        PlayerLoop.RunFrame();
        Assert.Empty(Object.FindObjectsOfType(typeof(BgMarker)));
        bg.Call(true);
        Assert.Single(Object.FindObjectsOfType(typeof(BgMarker)));
        Stop();
    }
}

/// <summary>
/// The Bg prefab's text names this type, so each background that loads carries one BgMarker for
/// FindObjectsOfType to count.
/// </summary>
public class BgMarker : MonoBehaviour
{
}
