/*
 * These tests cover core helpers that need no running world: ARectI and ARectF maths, the
 * GameEventManager bus and its eventChain, AnimDeserializea's gfx and sound parameter strings, and
 * the mapping of mount point names to slot indices. CaptureLog collects Unity log text during a
 * call, and InCulture runs a call under another current culture. The bus is a singleton whose
 * registrations outlive each test, so each test uses its own event names and removes the handlers
 * it leaves.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

// Issue 2: rectangle maths, the game-event bus, gfx/sound parameter strings, mount slots.
public class CoreTests
{
    /// <summary>
    /// Only the message text is kept; stack and type are dropped. The handler is removed in
    /// finally, so a throwing run does not stay hooked to the global log event.
    /// </summary>
    internal static List<string> CaptureLog(System.Action run)
    {
        var lines = new List<string>();
        Application.LogCallback cb = (text, stack, type) => lines.Add(text);
        Application.logMessageReceived += cb;
        try { run(); } finally { Application.logMessageReceived -= cb; }
        return lines;
    }

    // Runs as on a device whose locale writes numbers another way.
    internal static T InCulture<T>(string name, System.Func<T> run)
    {
        // Restoring the culture in finally keeps the rest of the process on the old culture, even
        // when run throws.
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(name);
        try { return run(); } finally { CultureInfo.CurrentCulture = culture; }
    }

    /// <summary>
    /// Rects are given as two corners x1, y1, x2, y2. &amp; intersects, | takes the bounding box,
    /// and + and - act on each value. Deflate(2,3) moves each side in by 2 on x and 3 on y, giving
    /// (2,3,8,7). Inflate(1,2,3,4) then moves each of the four values out by its own amount, giving
    /// (1,1,11,11).
    /// </summary>
    [Fact]
    public void RectIntMaths()
    {
        var a = new ARectI(0, 0, 10, 10);
        var b = new ARectI(5, 5, 20, 20);
        Assert.Equal(new ARectI(5, 5, 10, 10), a & b);
        Assert.Equal(new ARectI(0, 0, 20, 20), a | b);
        Assert.Equal(new ARectI(5, 5, 30, 30), a + b);
        Assert.Equal(new ARectI(-5, -5, -10, -10), a - b);
        Assert.True(a != b && a == new ARectI(a) && a.Equals((object)new ARectI(0, 0, 10, 10)));
        var r = a;
        r.Deflate(2, 3);
        Assert.Equal(new ARectI(2, 3, 8, 7), r);
        r.Inflate(1, 2, 3, 4);
        Assert.Equal(new ARectI(1, 1, 11, 11), r);
        r.Offset(-1, 4);
        Assert.Equal(new ARectI(0, 5, 10, 15), r);
        // PtInRect is half open: in a 0 to 10 rect, 0 and 9 are inside, and 10 and -1 are not.
        Assert.True(a.PtInRect(0, 0) && a.PtInRect(9, 9));
        Assert.False(a.PtInRect(10, 5) || a.PtInRect(5, 10) || a.PtInRect(-1, 0));
    }

    /// <summary>
    /// Inflating by a rect moves each side out by its value, and deflating moves it in: 0.5 out
    /// then 0.25 in gives -0.25 to 1.25. The far edge 1.25 is outside. An ARectF never equals an
    /// ARectI, even with the same numbers.
    /// </summary>
    [Fact]
    public void RectFloatMaths()
    {
        var a = new ARectF(0f, 0f, 1f, 1f);
        var b = new ARectF(0.5f, 0.25f, 2f, 2f);
        Assert.Equal(new ARectF(0.5f, 0.25f, 1f, 1f), a & b);
        Assert.Equal(new ARectF(0f, 0f, 2f, 2f), a | b);
        var r = a;
        r.Inflate(new ARectF(0.5f, 0.5f, 0.5f, 0.5f));
        r.Deflate(new ARectF(0.25f, 0.25f, 0.25f, 0.25f));
        Assert.Equal(new ARectF(-0.25f, -0.25f, 1.25f, 1.25f), r);
        Assert.True(r.PtInRect(-0.25f, 1.2f) && !r.PtInRect(1.25f, 0f));
        Assert.False(a.Equals(new ARectI(0, 0, 1, 1)));
    }

    [Fact]
    public void RectEdgeCases()
    {
        // neg has its corners swapped: it is not empty, yet it contains no point. Clear makes it
        // both null and empty. A float rect of zero width counts as empty.
        var a = new ARectI(0, 0, 10, 10);
        // Touching edges and empty operands give the null rect for &; | ignores an empty side.
        Assert.True((a & new ARectI(10, 0, 20, 10)).IsRectNull());
        Assert.True((a & new ARectI(0, 10, 10, 20)).IsRectNull());
        Assert.True((a & new ARectI(5, 5, 5, 9)).IsRectNull());
        Assert.Equal(a, a | new ARectI(5, 5, 5, 9));
        Assert.Equal(a, new ARectI(3, 3, 3, 3) | a);
        var neg = new ARectI(10, 10, 0, 0);
        Assert.False(neg.IsEmpty());
        Assert.False(neg.PtInRect(5, 5));
        neg.Clear();
        Assert.True(neg.IsRectNull() && neg.IsEmpty());
        Assert.True(new ARectF(0f, 0f, 0f, 3f).IsEmpty());
    }

    /// <summary>
    /// Handlers run in registration order and get the sent values as one array: 7 and "x" give a7
    /// from the first value and b2 from the length.
    /// </summary>
    [Fact]
    public void EventBusRegistersReplacesRemovesAndBroadcasts()
    {
        var bus = GameEventManager.Instance;
        var calls = new List<string>();
        bus.RegisterEvent("ev_bus", "a", objs => calls.Add("a" + objs[0]));
        bus.RegisterEvent("ev_bus", "b", objs => calls.Add("b" + objs.Length));
        bus.SendNotification("ev_bus", 7, "x");
        Assert.Equal(new[] { "a7", "b2" }, calls);

        calls.Clear();
        bus.RegisterEvent("ev_bus", "a", objs => calls.Add("A"));  // same name replaces in place
        bus.RemoveHandler("ev_bus", "b");
        bus.SendNotification("ev_bus", 1);
        Assert.Equal(new[] { "A" }, calls);

        calls.Clear();
        bus.RegisterEvent("ev_bus", "b", objs => calls.Add("B"));  // re-enabled at its old place
        bus.RegisterEvent("ev_bus", "c", objs => calls.Add("C"));
        bus.SendNotification("ev_bus", 1);
        Assert.Equal(new[] { "A", "B", "C" }, calls);

        calls.Clear();
        // An empty or null handler name removes every handler of the event. Removing from an event
        // that was never registered does nothing.
        bus.RemoveHandler("ev_bus", "");
        bus.SendNotification("ev_bus", 1);
        bus.RegisterEvent("ev_other", "a", objs => calls.Add("o"));
        bus.RemoveHandler("ev_other", null);
        bus.RemoveHandler("ev_none", "a");
        bus.SendNotification("ev_other", 1);
        bus.SendNotification("ev_none", 1);
        Assert.Empty(calls);
    }

    /// <summary>
    /// The broadcast stops at the throwing handler, so c never runs. The error line names the event
    /// and lists the sent values, ending with 5.
    /// </summary>
    [Fact]
    public void EventBusThrowingHandlerEndsBroadcastAndIsLogged()
    {
        var bus = GameEventManager.Instance;
        var calls = new List<string>();
        bus.RegisterEvent("ev_throw", "a", objs => calls.Add("a"));
        bus.RegisterEvent("ev_throw", "bad", objs => { throw new System.InvalidOperationException("boom"); });
        bus.RegisterEvent("ev_throw", "c", objs => calls.Add("c"));
        // A null argument is written into the error line too, not dereferenced.
        var log = CaptureLog(() => bus.SendNotification("ev_throw", null, 5));
        Assert.Equal(new[] { "a" }, calls);
        Assert.Contains(log, l => l.Contains("Game event handle error:ev_throw") && l.EndsWith(" 5"));
        Assert.Contains(log, l => l.Contains("boom"));
        // Removing all of the event's handlers keeps the throwing one off the shared bus.
        bus.RemoveHandler("ev_throw", null);
    }

    /// <summary>
    /// AddEvent returns false for any name the chain has already seen, even after RemoveEvent; a
    /// later add brings that name back. Trace: f now adds 100, g runs and adds h, and h runs in the
    /// same Invoke and adds 1000, so n is 1100. The first two f handlers never ran.
    /// </summary>
    [Fact]
    public void EventChainAddTellsNewFromExisting()
    {
        var chain = new GameEventManager.eventChain();
        int n = 0;
        Assert.True(chain.AddEvent("f", objs => n += 1));
        Assert.False(chain.AddEvent("f", objs => n += 10));
        chain.RemoveEvent("f");
        Assert.False(chain.AddEvent("f", objs => n += 100));
        // A handler added during a broadcast runs in the same broadcast.
        Assert.True(chain.AddEvent("g", objs => chain.AddEvent("h", o => n += 1000)));
        chain.Invoke(new object[0]);
        Assert.Equal(1100, n);
    }

    /// <summary>
    /// PATH is lower-cased, # in HH becomes a space, and UNKNOWN is ignored. STATIC, INF and ROTATE
    /// are true for 1 and false for 0 or 2. END=0 leaves bAnmScope false, while END=2 sets it.
    /// </summary>
    [Fact]
    public void GfxParamParsesEveryKey()
    {
        // The data's dot decimals read the same under a locale with comma decimals.
        var p = InCulture("de-DE", () => AnimDeserializea.GetGFXParamFromString(
            "PATH=Gfx/Fire.GFX HH=HH#spine POS=1,2,3 ROT=0,90.5,0 TIME=1.5 LINK=0 TARGETPOS=1 EVENTTYPE=3 " +
            "END=0 STATIC=1 TAG=9 INF=1 ENDTICK=2.5 ROTATE=0 UNKNOWN=7"));
        Assert.Equal("gfx/fire.gfx", p.strFilePath);
        Assert.Equal("HH spine", p.parentName);
        Assert.Equal(new Vector3(1, 2, 3), p.vPos);
        Assert.Equal(new Vector3(0, 90.5f, 0), p.vRot);
        Assert.Equal(1.5f, p.length);
        Assert.True(p.isLink && p.bSkillTargetPos && p.isStatic && p.inf);
        Assert.Equal(3, p.eventType);
        Assert.Equal(9, p.tag);
        Assert.Equal(2.5f, p.endTick);
        Assert.False(p.bAnmScope || p.rotate);

        var d = AnimDeserializea.GetGFXParamFromString("PATH=a END=2 STATIC=2 INF=0 ROTATE=1");
        Assert.True(d.bAnmScope && d.rotate);
        Assert.False(d.isStatic || d.inf || d.isLink);
    }

    [Fact]
    public void SoundParamParsesEveryKey()
    {
        // The path is lower-cased, and autoDestroy is true even though no key sets it.
        var s = InCulture("de-DE", () => AnimDeserializea.GetSoundParamFromString("PATH=Sound/Hit.WAV VOL=0.5 FOLLOW=1 POS=4.5,5,6 ENDTICK=3.5"));
        Assert.Equal("sound/hit.wav", s.strFilePath);
        Assert.Equal(0.5f, s.volume);
        Assert.True(s.isFollow && s.autoDestroy);
        Assert.Equal(new Vector3(4.5f, 5, 6), s.vPos);
        Assert.Equal(3.5f, s.endTick);
        // Bad values fall back to defaults: VOL=x keeps volume 1, ENDTICK=y leaves 0, and FOLLOW=2
        // is false.
        var d = AnimDeserializea.GetSoundParamFromString("VOL=x FOLLOW=2 ENDTICK=y POS=1,2");
        Assert.Equal(1f, d.volume);
        Assert.False(d.isFollow);
        Assert.Equal(0f, d.endTick);
    }

    [Fact]
    public void ParamStringsRejectMalformedTokensAndLogBadValues()
    {
        // A token that is not KEY=VALUE (a double space, a bare word, two '=') rejects the string.
        Assert.Null(AnimDeserializea.GetGFXParamFromString("PATH=a  TIME=1"));
        Assert.Null(AnimDeserializea.GetGFXParamFromString("PATH=a LINK"));
        Assert.Null(AnimDeserializea.GetSoundParamFromString("PATH=a=b"));
        Assert.Null(AnimDeserializea.GetSoundParamFromString(null));
        Assert.Null(AnimDeserializea.GetGFXParamFromString(null));

        // A known key with a bad value is logged by its own name; the other keys still apply.
        OutLivedGFXParam p = null;
        // PATH=A is still read even though it comes after the bad keys. vPos stays zero, and a bad
        // END leaves bAnmScope true.
        var log = CaptureLog(() => p = AnimDeserializea.GetGFXParamFromString(
            "POS=1,2 ROT=1 TIME=x EVENTTYPE=x END=x STATIC=x TAG=x PATH=A POS=1,x,3"));
        Assert.Equal("a", p.strFilePath);
        Assert.Equal(Vector3.zero, p.vPos);
        Assert.True(p.bAnmScope);
        Assert.Equal(new[] { "Failed to Parse gfx pos", "Failed to Parse gfx Rot", "Failed to read gfx Time",
            "Failed to read gfx eventType", "Failed to read gfx end", "Failed to read gfx static", "Failed to read gfx tag" },
            log.FindAll(l => !l.StartsWith("Failed to Parse GFXParam")));
        Assert.Equal(7, log.FindAll(l => l.StartsWith("Failed to Parse GFXParam")).Count);
    }

    /// <summary>
    /// MOUNT_POINT entry i, from 1 up, maps to slot i - 1, so entry 0 is not checked. Unknown
    /// names, null and WEAPON all give -1.
    /// </summary>
    [Fact]
    public void MountPointsMapToSlots()
    {
        Assert.Equal(8, EntityMountSlotConst.SLOT_CAPACITY);
        for (int i = 1; i < CharacterConst.MOUNT_POINT.Length; i++)
            Assert.Equal(i - 1, EntityMountSlotConst.GetBindSlotIdx(CharacterConst.MOUNT_POINT[i]));
        Assert.Equal(-1, EntityMountSlotConst.GetBindSlotIdx("000"));
        Assert.Equal(-1, EntityMountSlotConst.GetBindSlotIdx(null));
        Assert.Equal(-1, EntityMountSlotConst.GetBindSlotIdx("WEAPON"));
    }
}
