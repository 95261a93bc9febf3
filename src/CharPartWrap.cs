/*
 * Publishes the CharPart enum to Lua as read-only values plus an IntToEnum converter. It also
 * registers check and push hooks so ToLua's generic paths can handle CharPart values.
 */
using System;
using LuaInterface;

public class CharPartWrap
{
	public static void Register(LuaState L)
	{
		L.BeginEnum(typeof(CharPart));
		// Each entry passes null as its setter, so Lua gets only read access to the value.
		L.RegVar("e_head", get_e_head, null);
		L.RegVar("e_armL", get_e_armL, null);
		L.RegVar("e_armR", get_e_armR, null);
		L.RegVar("e_legL", get_e_legL, null);
		L.RegVar("e_legR", get_e_legR, null);
		L.RegVar("e_torso", get_e_torso, null);
		L.RegVar("e_pelvis", get_e_pelvis, null);
		L.RegVar("count", get_count, null);
		L.RegFunction("IntToEnum", IntToEnum);
		L.EndEnum();
		TypeTraits<CharPart>.Check = CheckType;
		StackTraits<CharPart>.Push = Push;
	}

	private static void Push(IntPtr L, CharPart arg)
	{
		ToLua.Push(L, arg);
	}

	private static bool CheckType(IntPtr L, int pos)
	{
		// CheckEnumType tests whether the Lua value at pos holds a CharPart.
		return TypeChecker.CheckEnumType(typeof(CharPart), L, pos);
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_e_head(IntPtr L)
	{
		ToLua.Push(L, CharPart.e_head);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_e_armL(IntPtr L)
	{
		ToLua.Push(L, CharPart.e_armL);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_e_armR(IntPtr L)
	{
		ToLua.Push(L, CharPart.e_armR);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_e_legL(IntPtr L)
	{
		ToLua.Push(L, CharPart.e_legL);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_e_legR(IntPtr L)
	{
		ToLua.Push(L, CharPart.e_legR);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_e_torso(IntPtr L)
	{
		ToLua.Push(L, CharPart.e_torso);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_e_pelvis(IntPtr L)
	{
		ToLua.Push(L, CharPart.e_pelvis);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_count(IntPtr L)
	{
		// count is pushed the same way as every other member, as a CharPart enum value rather than
		// a plain number.
		ToLua.Push(L, CharPart.count);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int IntToEnum(IntPtr L)
	{
		// Slot 1 is read without checking. A missing or non-numeric argument becomes 0, and
		// out-of-range numbers pass through the cast unchanged.
		int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
		CharPart o = (CharPart)arg0;
		ToLua.Push(L, o);
		return 1;
	}
}
