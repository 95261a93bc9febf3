/*
 * Exposes the UITweener.Style enum to Lua as a read-only enum table with the fields Once, Loop and
 * PingPong plus an IntToEnum converter. Register builds the table on a LuaState and also installs
 * CheckType and Push into the generic trait slots, so other bindings can check and push this enum
 * type.
 */
using System;
using LuaInterface;

public class UITweener_StyleWrap
{
    public static void Register(LuaState L)
    {
		L.BeginEnum(typeof(UITweener.Style));
		L.RegVar("Once", get_Once, null);
		L.RegVar("Loop", get_Loop, null);
		L.RegVar("PingPong", get_PingPong, null);
		L.RegFunction("IntToEnum", IntToEnum);
		L.EndEnum();
		// These are static assignments, so a later Register call replaces whatever Check and Push
		// held before.
		TypeTraits<UITweener.Style>.Check = CheckType;
		StackTraits<UITweener.Style>.Push = Push;
    }

	static void Push(IntPtr L, UITweener.Style arg)
	{
		ToLua.Push(L, arg);
	}

	static bool CheckType(IntPtr L, int pos)
	{
		return TypeChecker.CheckEnumType(typeof(UITweener.Style), L, pos);
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Once(IntPtr L)
	{
		ToLua.Push(L, UITweener.Style.Once);
        return 1;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Loop(IntPtr L)
	{
		ToLua.Push(L, UITweener.Style.Loop);
        return 1;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_PingPong(IntPtr L)
	{
		ToLua.Push(L, UITweener.Style.PingPong);
        return 1;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int IntToEnum(IntPtr L)
    {
        // lua_tonumber yields a double and the cast truncates it, so 2.9 becomes 2; no range check
        // follows, so an int outside the enum still becomes a Style value.
        int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
        UITweener.Style o = (UITweener.Style)arg0;
        ToLua.Push(L, o);
        return 1;
    }
}
