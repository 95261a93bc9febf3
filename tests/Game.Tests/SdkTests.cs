/*
 * Drives the local-notification, channel-SDK and crash-report bindings from Lua and checks the
 * static state they leave in LocalNotification, WMUPlatform and BuglyAgent. Each test starts the
 * game on a small script, calls one of its functions through CallLuaMethod, and reads the results
 * back from the global R table with LuaGame.R. Objects a script cannot build, such as Action
 * instances, are made in C# and passed in, so identity can be checked with Assert.Same. Bad calls
 * are caught in Lua with pcall, and only the end of each error message is compared. Every test
 * ends with PlayerLoop.Quit.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using Xunit;
using static LuaGame;

public class SdkTests
{
    // Starts the game on a Main.lua that defines the script's functions; R collects the results.
    static LuaState Start(string script)
    {
        // The scheduled and channel collections are static and outlive a game, so without clearing
        // them counts such as the final 10 would include entries from earlier tests.
        LocalNotification.scheduled.Clear();
        LocalNotification.channels.Clear();
        // The global R and an empty Main go first, and the newline keeps the script's own first
        // line separate. R must be global because LuaGame.R reads it from the state.
        return LuaGame.Start("R = {} function Main() end\n" + script);
    }

    static string Shown(int id)
    {
        // Formats a scheduled notification as one line: id, delay and repeat in seconds, then
        // title|message|colour components|sound,vibrate,lights,bigIcon|soundName ("nil" when
        // null)|channel. An action count is appended only when actions exist. An id that is not
        // scheduled throws from the dictionary lookup.
        LocalNotification.Notification n = LocalNotification.scheduled[id];
        return string.Format("{0} {1} {2} {3}|{4}|{5},{6},{7},{8}|{9},{10},{11},{12}|{13}|{14}", n.id, n.delay.TotalSeconds, n.repeat.TotalSeconds,
            n.title, n.message, n.bgColor.r, n.bgColor.g, n.bgColor.b, n.bgColor.a, n.sound, n.vibrate, n.lights, n.bigIcon, n.soundName ?? "nil", n.channel)
            + (n.actions.Length > 0 ? "|" + n.actions.Length : "");
    }

    [Fact]
    public void LuaSchedulesCancelsAndClearsLocalNotifications()
    {
        // Calls each overload: with and without an explicit id, with the delay as a table with a
        // seconds field or as plain seconds, and with optional icon, sound, channel and actions.
        // Calls without an id return a generated one, which is kept in R.
        LuaState lua = Start(@"
local c = { r = 255, g = 128, b = 0, a = 255 }
local min, hour = { seconds = 60 }, { seconds = 3600 }
function Run(act1, act2)
    local N = LocalNotification
    R.a = N.SendNotification(min, 'T', 'M', c, false)
    R.b = N.SendNotification(5, min, 'T', 'M', c, true, false)
    R.c = N.SendNotification(6, 30, 'T', 'M', c, true, true, false, 'big', 'snd', 'ch')
    R.d = N.SendNotification(hour, 'T', 'M', c, true, true, true, '', nil, 'ch', act1, act2)
    R.e = N.SendNotification(7, 90, 'T', 'M', c, true, true, true, '', nil, 'ch', act1)
    R.f = N.SendNotification(8, hour, 'T', 'M', c, true, true, true, '', nil, 'ch', act2)
    R.g = N.SendRepeatingNotification(min, hour, 'T', 'M', c, true)
    R.h = N.SendRepeatingNotification(9, min, hour, 'T', 'M', c, true, true, true, 'big', 'snd', 'ch')
    R.i = N.SendRepeatingNotification(10, 60, 120, 'T', 'M', c, true, true, true, '', nil, 'ch', act1, act2)
    R.j = N.SendRepeatingNotification(11, min, hour, 'T', 'M', c, true, true, true, '', nil, 'ch', act1)
    R.k = N.SendRepeatingNotification(hour, min, 'T', 'M', c, true, true, true, '', nil, 'ch', act2)
    N.CancelNotification(5)
    N.CreateChannel('news', 'News', 'daily news', c)
    N.CreateChannel('war', 'War', 'attacks', c, false, 'horn', N.Importance.High, false, { 100, 200 })
    R.err = select(2, pcall(N.SendNotification, 'soon', 'T', 'M', c, true))
    R.err2 = select(2, pcall(N.CreateChannel, 'x', 'X', 'x', c, true, 'horn', 3))
end
function Clear() LocalNotification.ClearNotifications() end");
        // Created here so the asserts can check that the same instances reach the scheduled
        // notification.
        LocalNotification.Action act1 = new LocalNotification.Action(), act2 = new LocalNotification.Action();
        LuaFramework.Util.CallLuaMethod("", "Run", act1, act2);

        // Lua numbers come back as double, so they are cast twice to get the int dictionary key.
        int a = (int)(double)R(lua, "a");
        // The short call gives sound false. Vibrate and lights come out true, bigIcon is empty,
        // soundName is nil and the channel is "default".
        Assert.Equal(a + " 60 0 T|M|255,128,0,255|False,True,True,|nil|default", Shown(a));
        // Id 5 was scheduled by R.b and then cancelled.
        Assert.False(LocalNotification.scheduled.ContainsKey(5));
        Assert.Equal("6 30 0 T|M|255,128,0,255|True,True,False,big|snd|ch", Shown(6));
        int d = (int)(double)R(lua, "d");
        // Each call without an id gets a different generated id.
        Assert.NotEqual(a, d);
        Assert.Equal(d + " 3600 0 T|M|255,128,0,255|True,True,True,|nil|ch|2", Shown(d));
        // Actions keep the order they were passed in: act2, the second argument, is actions[1].
        Assert.Same(act2, LocalNotification.scheduled[d].actions[1]);
        Assert.Equal("7 90 0 T|M|255,128,0,255|True,True,True,|nil|ch|1", Shown(7));
        Assert.Same(act2, LocalNotification.scheduled[8].actions[0]);
        // Repeating calls take the delay first and the interval second: min then hour gives 60 and
        // 3600.
        Assert.Equal(R(lua, "g") + " 60 3600 T|M|255,128,0,255|True,True,True,|nil|default", Shown((int)(double)R(lua, "g")));
        Assert.Equal("9 60 3600 T|M|255,128,0,255|True,True,True,big|snd|ch", Shown(9));
        Assert.Equal("10 60 120 T|M|255,128,0,255|True,True,True,|nil|ch|2", Shown(10));
        Assert.Equal("11 60 3600 T|M|255,128,0,255|True,True,True,|nil|ch|1", Shown(11));
        // R.k passes hour then min, so its delay is 3600 even though it was the one sent with the
        // shorter table second.
        Assert.Equal(3600, LocalNotification.scheduled[(int)(double)R(lua, "k")].delay.TotalSeconds);
        // Eleven sends minus the cancelled id 5 leaves 10, which holds only because the generated
        // ids do not collide with 6 through 11.
        Assert.Equal(10, LocalNotification.scheduled.Count);

        LocalNotification.Channel news = LocalNotification.channels["news"], war = LocalNotification.channels["war"];
        // With only four arguments, the channel takes the defaults shown: lights on, an empty
        // sound name, Default importance and vibrate on.
        Assert.Equal("News daily news True  Default True", string.Join(" ", news.name, news.description, news.enableLights, news.soundName, news.importance, news.vibrate));
        Assert.Equal("War attacks False horn High False 100,200", string.Join(" ", war.name, war.description, war.enableLights, war.soundName, war.importance, war.vibrate, string.Join(",", war.vibrationPattern)));
        // A string delay matches no overload, so the binding reports invalid arguments rather than
        // a bad argument index.
        Assert.EndsWith("invalid arguments to method: LocalNotification.SendNotification", (string)R(lua, "err"));
        // A plain number where the Importance enum is expected fails on argument 7.
        Assert.EndsWith("bad argument #7 (Importance expected, got number)", (string)R(lua, "err2"));

        LuaFramework.Util.CallLuaMethod("", "Clear");
        Assert.Empty(LocalNotification.scheduled);
        PlayerLoop.Quit();
    }

    [Fact]
    public void LuaDrivesTheChannelSdk()
    {
        // SendLocalNotification takes id, message, a date table, a repeat flag, a repeat interval
        // in seconds, a colour, then sound, vibrate, lights and actions. The date comes from
        // os.date('*t') an hour ahead. ClearLocalNotifications removes ids 1 and 3. Both id-7
        // calls fail inside pcall: one passes a number for the date, the other passes too few
        // arguments.
        LuaState lua = Start(@"
function Run(act)
    local C = ChannelSdkManager
    C.Init('{""appId"":""1""}')
    R.login = tostring(C.Login())
    C.Logout()
    C.Pay('{""product"":""gem100""}')
    C.CallCustomizedFunc('share')
    R.country = C.GetCountry()
    R.debug = C.IsSDKDebugModeEnabled()
    C.GamePushInit()
    C.SubscribePushTopic('news') C.SubscribePushTopic('war') C.UnSubscribePushTopic('news')
    R.token = C.GetPushToken()
    local t = os.date('*t', os.time() + 3600)
    C.SendLocalNotification(1, 'a', t, 0, 0)
    C.SendLocalNotification(2, 'b', t, 1, 600, 0xFF8000)
    C.SendLocalNotification(3, 'c', t, 0, 0, 0, false)
    C.SendLocalNotification(4, 'd', t, 0, 0, 0, true, false)
    C.SendLocalNotification(5, 'e', t, 0, 0, 0, true, true, false)
    C.SendLocalNotification(6, 'f', t, 1, 60, 0, true, true, true, { act })
    C.ClearLocalNotifications({ 1, 3 })
    R.err = select(2, pcall(C.SendLocalNotification, 7, 'g', 3600, 0, 0))
    R.err2 = select(2, pcall(C.SendLocalNotification, 7, 'g', t, 0))
end
function Again() R.login2 = tostring(ChannelSdkManager.Login()) ChannelSdkManager.Pay('gem') end");
        // Sets both of WMUPlatform's answers to FAILED, so this run exercises the failure path of
        // Login and Pay.
        WMUPlatform.Answer(WMUPlatform.RESULT.FAILED, WMUPlatform.RESULT.FAILED);
        // The payments list is static, so it is cleared before comparing it with this test's
        // single payment.
        WMUPlatform.payments.Clear();
        List<string> log = new List<string>();
        // Every log message is collected so the line Pay writes with its result can be checked.
        Application.LogCallback onLog = (text, stack, type) => log.Add(text);
        Application.logMessageReceived += onLog;
        LocalNotification.Action act = new LocalNotification.Action();
        LuaFramework.Util.CallLuaMethod("", "Run", act);

        // tostring on the returned result yields its enum name.
        Assert.Equal("FAILED", R(lua, "login"));
        Assert.False(WMUPlatform.loggedIn);
        Assert.Equal(new[] { "{\"product\":\"gem100\"}" }, WMUPlatform.payments);
        Assert.Contains("ChannelSdkManager.Pay: FAILED", log);
        Assert.Equal("{\"appId\":\"1\"}", WMUPlatform.config);
        Assert.Equal("share", WMUPlatform.customCalls[WMUPlatform.customCalls.Count - 1]);
        // GetCountry answers with the two-letter code of the current region.
        Assert.Equal(System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName, R(lua, "country"));
        Assert.Equal(false, R(lua, "debug"));
        Assert.True(WMUPlatform.pushInited);
        // Subscribing to news and war, then unsubscribing from news, leaves only war.
        Assert.Equal(new[] { "war" }, WMUPlatform.pushTopics);
        Assert.NotNull(WMUPlatform.pushToken);                  // push init made it
        // GetPushToken returns the token that push init produced.
        Assert.Equal(WMUPlatform.pushToken, R(lua, "token"));

        // Ids 1 and 3 were cleared, and id 7 was never scheduled because both of its calls failed.
        Assert.Equal(new[] { 2, 4, 5, 6 }, LocalNotification.scheduled.Keys);
        LocalNotification.Notification b = LocalNotification.scheduled[2];
        // The date is one hour after os.time() taken in Lua a moment earlier, with seconds
        // truncated, so the delay lands just under 3600.
        Assert.InRange(b.delay.TotalSeconds, 3598, 3600);
        // Repeat flag 1 with 600 gives a 600 s repeat. Colour 0xFF8000 gives 255,128,0 with alpha
        // 255. Without a channel argument the channel is "default".
        Assert.Equal("b 600 255,128,0,255 True True True default", string.Join(" ", b.message, b.repeat.TotalSeconds, b.bgColor.r + "," + b.bgColor.g + "," + b.bgColor.b + "," + b.bgColor.a, b.sound, b.vibrate, b.lights, b.channel));
        // The flags after the colour are sound, vibrate and lights in that order; notification 4
        // turned off only vibrate.
        Assert.Equal("True False True", string.Join(" ", LocalNotification.scheduled[4].sound, LocalNotification.scheduled[4].vibrate, LocalNotification.scheduled[4].lights));
        Assert.False(LocalNotification.scheduled[5].lights);
        Assert.Same(act, LocalNotification.scheduled[6].actions[0]);
        // Repeat flag 0 leaves the repeat at zero, even though the notification is still
        // scheduled.
        Assert.Equal(TimeSpan.Zero, LocalNotification.scheduled[4].repeat);
        Assert.EndsWith("bad argument #3 (DateTime expected, got number)", (string)R(lua, "err"));
        Assert.EndsWith("invalid arguments to method: ChannelSdkManager.SendLocalNotification", (string)R(lua, "err2"));

        // Only the test's own call makes the stand-in sign in and answer paid.
        WMUPlatform.Answer(WMUPlatform.RESULT.SUCCESS, WMUPlatform.RESULT.SUCCESS);
        // Logs in and pays again under the SUCCESS answers, this time paying with a plain 'gem'
        // string.
        LuaFramework.Util.CallLuaMethod("", "Again");
        // Restores FAILED straight after the call so nothing that follows sees the success
        // answers.
        WMUPlatform.Answer(WMUPlatform.RESULT.FAILED, WMUPlatform.RESULT.FAILED);
        Assert.Equal("SUCCESS", R(lua, "login2"));
        Assert.Contains("ChannelSdkManager.Pay: SUCCESS", log);
        // Unhooked so later tests' log messages do not land in this list.
        Application.logMessageReceived -= onLog;
        PlayerLoop.Quit();
    }

    [Fact]
    public void LuaSetsUpCrashReports()
    {
        // AddExtraInfo is called once with a value and once with no argument inside pcall, to
        // capture the overload error.
        LuaState lua = Start(@"
function Run()
    BuglyTest.InitBuglySDK()
    BuglyTest.AddExtraInfo('zone=3')
    R.err = select(2, pcall(BuglyTest.AddExtraInfo))
end");
        LuaFramework.Util.CallLuaMethod("", "Run");
        // After InitBuglySDK, an error log reaches BuglyAgent.reports while a plain log does not,
        // as the next asserts check.
        Debug.LogError("lost the session");
        Debug.Log("all fine");
        Assert.Equal("zone=3", BuglyAgent.extraInfo[BuglyAgent.extraInfo.Count - 1]);
        Assert.Equal("lost the session", BuglyAgent.reports[BuglyAgent.reports.Count - 1]);
        Assert.DoesNotContain("all fine", BuglyAgent.reports);
        Assert.EndsWith("no overload for method takes '0' arguments", (string)R(lua, "err"));
        PlayerLoop.Quit();
    }
}
