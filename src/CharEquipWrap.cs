/*
 * Publishes the CharEquip enum to Lua as read-only values with an IntToEnum converter. It also
 * installs type-check and push hooks so generic ToLua code can move CharEquip values between Lua
 * and C#.
 */
using System;
using LuaInterface;

public class CharEquipWrap
{
	public static void Register(LuaState L)
	{
		L.BeginEnum(typeof(CharEquip));
		L.RegVar("e_Hair", get_e_Hair, null);
		L.RegVar("e_Torso", get_e_Torso, null);
		L.RegVar("e_Leg", get_e_Leg, null);
		L.RegVar("e_Feet", get_e_Feet, null);
		L.RegVar("count", get_count, null);
		L.RegFunction("IntToEnum", IntToEnum);
		L.EndEnum();
		// These assignments make the generic TypeTraits and StackTraits code check and push
		// CharEquip through CheckType and Push below.
		TypeTraits<CharEquip>.Check = CheckType;
		StackTraits<CharEquip>.Push = Push;
	}

	private static void Push(IntPtr L, CharEquip arg)
	{
		ToLua.Push(L, arg);
	}

	private static bool CheckType(IntPtr L, int pos)
	{
		return TypeChecker.CheckEnumType(typeof(CharEquip), L, pos);
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_e_Hair(IntPtr L)
	{
		ToLua.Push(L, CharEquip.e_Hair);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_e_Torso(IntPtr L)
	{
		ToLua.Push(L, CharEquip.e_Torso);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_e_Leg(IntPtr L)
	{
		ToLua.Push(L, CharEquip.e_Leg);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_e_Feet(IntPtr L)
	{
		ToLua.Push(L, CharEquip.e_Feet);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_count(IntPtr L)
	{
		ToLua.Push(L, CharEquip.count);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int IntToEnum(IntPtr L)
	{
		// lua_tonumber yields 0 for a non-number, and the cast truncates, so 2.9 gives value 2. No
		// range check is made, so 9 yields an unnamed CharEquip with value 9.
		int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
		CharEquip o = (CharEquip)arg0;
		ToLua.Push(L, o);
		return 1;
	}
}
