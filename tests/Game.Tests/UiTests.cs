/*
 * Drives UI components from Lua scripts and then steps PlayerLoop frames of set lengths to check
 * transforms and flags. Components are created in C#, passed in through CallLuaMethod, and read
 * back from R. The scripts pack many values into one string with F and V, so one assert checks
 * them all. Binding errors are caught by Try and compared by their endings. Every test ends with
 * PlayerLoop.Quit.
 */
using System;
using LuaInterface;
using UnityEngine;
using Xunit;
using static LuaGame;

// Issue 13: the UI scripts on the NGUI stand-in and their Lua bindings.
public class UiTests
{
    // Lua helpers: F formats numbers, V a vector, Try records a call's error (or 'ok').
    const string Helpers = @"
R = {}
function Main() end
function F(...) local t = {} for i, v in ipairs({...}) do t[i] = string.format('%g', v) end return table.concat(t, ',') end
function V(v) return F(v.x, v.y, v.z or 0) end
function Try(f, ...) local ok, err = pcall(f, ...) return ok and 'ok' or err end
";

    static LuaState Start(string lua)
    {
        // Helpers defines R and Main, so each script adds only its own functions. F uses %g, so
        // 0.5 stays 0.5 and 10 prints without decimals.
        return LuaGame.Start(Helpers + lua);
    }

    [Fact]
    public void WorldMapFromLua()
    {
        // With BasePoint (100, 0, 200), the world point (110, 5, 230) maps to (10, 30, -5): the x
        // and z offsets give map x and y, and the height of 5 becomes -5. setTargetPosNow at (90,
        // 180) puts the map at (10, 20), and the light at (100, 210) sits at (0, 10). setTargetPos
        // alone leaves mNeedMove false; MoveTo sets it.
        LuaState lua = Start(@"
function Use(map)
    map.BasePoint = {x = 100, y = 0, z = 200}
    map.BaseRotate = {x = -90, y = 0, z = 0}
    map.MapMinPos = {x = -50, y = -50}
    map.MapMaxPos = {x = 50, y = 50}
    map.speed = 10
    map.ScaleSpeed = 0.5 map.MinScale = 1 map.MaxScale = 3
    R.read = F(map.BasePoint.z, map.BaseRotate.x, map.MapMinPos.x, map.MapMaxPos.y, map.speed, map.ScaleSpeed, map.MinScale, map.MaxScale)
    -- World x and z become map x and y; height goes to map z.
    R.loc = V(map:worldPosTolocal({x = 110, y = 5, z = 230}))
    map:setTargetPosNow({x = 90, y = 0, z = 180})
    -- The origin is 100 and 200 away: the map would go to (100, 200) but stops at its bounds.
    map:setTargetPos({x = 0, y = 0, z = 0})
    R.before = map.mNeedMove
    map:MoveTo()
    R.after = map.mNeedMove
    map:SetLightPos({x = 100, y = 0, z = 210})
    map:SetFogofWarState(false)
    R.err = Try(map.MoveTo) .. '|' .. Try(map.SetFogofWarState, map, 1) .. '|' .. Try(function() map.speed = 'fast' end)
end
function Stop(map) map.mNeedMove = false R.stopped = map.mNeedMove end");
        GameObject go = WithChildren("map", "light", "fog");
        UIWorldMap map = go.AddComponent<UIWorldMap>();
        LuaFramework.Util.CallLuaMethod("", "Use", map);
        Assert.Equal("200,-90,-50,50,10,0.5,1,3", R(lua, "read"));
        // This is the traced value above: offsets 10 and 30 from BasePoint, with the height of 5
        // negated.
        Assert.Equal("10,30,-5", R(lua, "loc"));
        Assert.Equal(false, R(lua, "before"));
        Assert.Equal(true, R(lua, "after"));
        Near(new Vector3(10, 20, 0), go.transform.localPosition);
        Near(new Vector3(0, 10, 0), go.transform.Find("light").localPosition);
        Assert.False(go.transform.Find("fog").gameObject.activeSelf);
        // MoveTo called without self finds no 0-argument overload. A number for the fog state and
        // a string for speed fail the type checks.
        Assert.Matches("takes .0. arguments\\|.*boolean expected, got number\\).*\\|.*number expected, got string\\)$", (string)R(lua, "err"));

        // 10 units a second from (10, 20) towards (50, 50), 50 away; the light pulses 1 -> 3 -> 1.
        PlayerLoop.RunFrame(1f);
        PlayerLoop.RunFrame(1f);
        // Two seconds at 10 units a second cover 20 of the 50 units along the direction (0.8,
        // 0.6): (10 + 16, 20 + 12) = (26, 32).
        Near(new Vector3(26, 32, 0), go.transform.localPosition);
        Near(Vector3.one * 3, go.transform.Find("light").localScale);
        Assert.True(map.mNeedMove);
        // Three more seconds cover the remaining 30 units exactly, so the map stops at the (50,
        // 50) bound and clears mNeedMove.
        PlayerLoop.RunFrame(3f);
        Near(new Vector3(50, 50, 0), go.transform.localPosition);
        Assert.False(map.mNeedMove);
        Near(Vector3.one * 2, go.transform.Find("light").localScale);
        map.setTargetPos(Vector3.zero);
        map.MoveTo();
        // MoveTo has started a new move, but Lua clears mNeedMove before the next frame, so the
        // map stays at (50, 50).
        LuaFramework.Util.CallLuaMethod("", "Stop", map);
        PlayerLoop.RunFrame(1f);
        Assert.Equal(false, R(lua, "stopped"));
        Near(new Vector3(50, 50, 0), go.transform.localPosition);
        PlayerLoop.Quit();
    }

    [Fact]
    public void BuildMapFromLua()
    {
        // TryGetSuitable with no mapTarget leaves needMove false. With a target, it copies the
        // target's position into tarpos and sets needMove.
        LuaState lua = Start(@"
function Use(b, target)
    b:TryGetSuitable()
    R.none = b.needMove
    b.mapTarget = target
    b:TryGetSuitable()
    R.found = tostring(b.needMove) .. ' ' .. V(b.tarpos) .. ' ' .. tostring(b.mapTarget == target)
end
function Move(b) b.tarpos = {x = 1, y = 2, z = 3} b.needMove = true end");
        BuildMap b = new GameObject("build").AddComponent<BuildMap>();
        GameObject target = new GameObject("target");
        target.transform.position = new Vector3(5, 0, 7);
        LuaFramework.Util.CallLuaMethod("", "Use", b, target);
        Assert.Equal(false, R(lua, "none"));
        Assert.Equal("true 5,0,7 true", R(lua, "found"));
        // One frame moves the object straight onto tarpos and clears needMove, with no easing.
        PlayerLoop.RunFrame();
        Assert.Equal(new Vector3(5, 0, 7), b.transform.position);
        Assert.False(b.needMove);
        LuaFramework.Util.CallLuaMethod("", "Move", b);
        PlayerLoop.RunFrame();
        Assert.Equal(new Vector3(1, 2, 3), b.transform.position);
        PlayerLoop.Quit();
    }

    [Fact]
    public void AdjustMapAndAnchorFromLua()
    {
        // Sets every field from Lua, including an enum side and vector offsets, and reads them
        // back. Assigning a GameObject to uiCamera must fail its Camera type check.
        LuaState lua = Start(@"
function Use(m, a, b, cam, box)
    m.worldPos = {x = 0, y = 0, z = 10}
    m.flag = true m.scaleFlag = true m.needUpdateScale = true m.updateScale = false
    R.m = V(m.worldPos) .. tostring(m.flag) .. tostring(m.scaleFlag) .. tostring(m.needUpdateScale) .. tostring(m.updateScale)
    a.uiCamera = cam a.container = box a.runOnlyOnce = false a.side = UIAnchor.Side.TopRight
    a.relativeOffset = {x = 0.25, y = 0} a.pixelOffset = {x = 0, y = 3}
    b.side = a.side
    R.a = tostring(a.uiCamera == cam) .. tostring(a.container == box) .. tostring(a.side) .. tostring(a.runOnlyOnce) .. V(a.relativeOffset) .. V(a.pixelOffset)
    R.err = Try(function() a.uiCamera = box end)
end
function Far(m) m.worldPos = {x = 0, y = 0, z = 20} m.updateScale = true end");
        // The UIAnchor b only copies a's side, to show that an enum value read in Lua can be
        // assigned to another component.
        Camera cam = Cameras();
        UIAdjustMap m = new GameObject("overlay").AddComponent<UIAdjustMap>();
        UIAnchor a = new GameObject("a").AddComponent<UIAnchor>();
        UIAnchor b = new GameObject("b").AddComponent<UIAnchor>();
        GameObject box = new GameObject("box");
        LuaFramework.Util.CallLuaMethod("", "Use", m, a, b, cam, box);
        Assert.Equal("0,0,10truetruetruefalse", R(lua, "m"));
        Assert.Equal("truetrueTopRightfalse0.25,0,00,3,0", R(lua, "a"));
        Assert.EndsWith("(Camera expected, got GameObject)", (string)R(lua, "err"));
        Assert.Same(cam, a.uiCamera);
        Assert.Equal(UIAnchor.Side.TopRight, b.side);

        // The point straight ahead of the main camera shows straight ahead of the UI camera.
        PlayerLoop.RunFrame();
        Near(new Vector3(100, 0, 0), m.transform.position);
        Assert.Equal(Vector3.one, m.transform.localScale);
        Assert.False(m.needUpdateScale);
        LuaFramework.Util.CallLuaMethod("", "Far", m);
        PlayerLoop.RunFrame();
        // The point moved from 10 to 20 units away, and the scale halves from 1 to 0.5 once
        // updateScale is set.
        Near(Vector3.one * 0.5f, m.transform.localScale);
        PlayerLoop.Quit();
    }

    [Fact]
    public void UiTypesFromLua()
    {
        // IntToEnum(2) gives PingPong. t1 and t2 are the same component, so they compare equal,
        // while two different containers do not. GetCenterByIndex(1) is the midpoint of children 1
        // and 2, (2, 0, 0) and (2, 4, 0), giving (2, 2, 0); index 2 would need a fourth child and
        // fails.
        LuaState lua = Start(@"
function Use(sel, line, t1, t2, c1, c2, holder)
    R.style = tostring(UITweener.Style.Once) .. tostring(UITweener.Style.IntToEnum(2) == UITweener.Style.PingPong)
    C1, C2 = c1, c2
    R.eq = tostring(t1 == t2) .. tostring(c1 == c2) .. tostring(t1 == c1)
    R.line = V(line:GetCenterByIndex(1)) .. '|' .. Try(line.GetCenterByIndex, line, 2)
    sel.onPicked = function(go) R.picked = go end
    R.getter = sel.onPicked ~= nil
    Bound = function() sel.onPicked = ModelSelect.OnPicked(function(self, go) self.go = go end, holder) end
end
function Eq() R.eq2 = C1 == C2 end");
        ModelSelect sel = new GameObject("model").AddComponent<ModelSelect>();
        GameObject line = WithChildren("line", "p0", "p1", "p2");
        line.transform.GetChild(1).position = new Vector3(2, 0, 0);
        line.transform.GetChild(2).position = new Vector3(2, 4, 0);
        UITwoFinger t = new GameObject("t1").AddComponent<UITwoFinger>();
        UIWidgetContainer c1 = new GameObject("c1").AddComponent<UIWidgetContainer>();
        UIWidgetContainer c2 = new GameObject("c2").AddComponent<UIWidgetContainer>();
        LuaTable holder = lua.NewTable();
        LuaFramework.Util.CallLuaMethod("", "Use", sel, line.AddComponent<AuxLine>(), t, t, c1, c2, holder);
        Assert.Equal("Oncetrue", R(lua, "style"));
        Assert.Equal("truefalsefalse", R(lua, "eq"));
        Assert.Matches("^2,2,0\\|.*Index was out of range", (string)R(lua, "line"));
        Assert.Equal(true, R(lua, "getter"));

        // A click on the model hands its object to the Lua function, also to one bound to a table.
        Action click = () => typeof(ModelSelect).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(sel, null);
        click();
        Assert.Same(sel.gameObject, R(lua, "picked"));
        // OnPicked(function, holder) binds holder as self, so the click stores the model's object
        // in holder.go.
        lua.GetFunction("Bound").Call();
        click();
        Assert.Same(sel.gameObject, holder["go"]);

        // Destroyed containers compare equal, as Unity objects that are gone do.
        UnityEngine.Object.Destroy(c1.gameObject);
        UnityEngine.Object.Destroy(c2.gameObject);
        // Destruction completes at the end of a frame, and only then do the two containers compare
        // equal.
        PlayerLoop.RunFrame();
        LuaFramework.Util.CallLuaMethod("", "Eq");
        Assert.Equal(true, R(lua, "eq2"));
        PlayerLoop.Quit();
    }

    [Fact]
    public void InputChangeAndSubmitReachLua()
    {
        LuaState lua = Start("function Changed(go) R.changed = go end function Submitted(go) R.submitted = go end");
        GameObject go = new GameObject("input");
        UIInput input = go.AddComponent<UIInput>();
        UIInputChangeEvent change = go.AddComponent<UIInputChangeEvent>();
        UIInputSubmitEvent submit = go.AddComponent<UIInputSubmitEvent>();
        PlayerLoop.RunFrame();
        // A submit before any Lua function is set throws, as the script says.
        Assert.Throws<NullReferenceException>(() => input.Submit());

        change.AddLuaChangeFunction(lua.GetFunction("Changed"));
        submit.AddLuaSubmitFunction(lua.GetFunction("Submitted"));
        // Setting the value to the empty string it already holds does not call Changed.
        input.value = "";
        Assert.Null(R(lua, "changed"));
        input.value = "hello";
        Assert.Same(go, R(lua, "changed"));
        Assert.Null(R(lua, "submitted"));
        input.Submit();
        Assert.Same(go, R(lua, "submitted"));
        PlayerLoop.Quit();
    }
}
