/*
 * Exposes the LocalNotification.Importance enum to Lua as read-only members None to Max plus
 * IntToEnum. It also installs the type's check and push traits, which are used whenever the enum
 * crosses between C# and Lua.
 */
using System;
using LuaInterface;

public class LocalNotification_ImportanceWrap
{
	public static void Register(LuaState L)
	{
		L.BeginEnum(typeof(LocalNotification.Importance));
		L.RegVar("None", get_None, null);
		L.RegVar("Min", get_Min, null);
		L.RegVar("Low", get_Low, null);
		L.RegVar("Default", get_Default, null);
		L.RegVar("High", get_High, null);
		L.RegVar("Max", get_Max, null);
		L.RegFunction("IntToEnum", IntToEnum);
		L.EndEnum();
		TypeTraits<LocalNotification.Importance>.Check = CheckType;
		StackTraits<LocalNotification.Importance>.Push = Push;
	}

	static void Push(IntPtr L, LocalNotification.Importance arg)
	{
		ToLua.Push(L, arg);
	}

	static bool CheckType(IntPtr L, int pos)
	{
		return TypeChecker.CheckEnumType(typeof(LocalNotification.Importance), L, pos);
	}

	/// <summary>
	/// Each getter pushes one constant and reports one return value.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_None(IntPtr L)
	{
		ToLua.Push(L, LocalNotification.Importance.None);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Min(IntPtr L)
	{
		ToLua.Push(L, LocalNotification.Importance.Min);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Low(IntPtr L)
	{
		ToLua.Push(L, LocalNotification.Importance.Low);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Default(IntPtr L)
	{
		ToLua.Push(L, LocalNotification.Importance.Default);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_High(IntPtr L)
	{
		ToLua.Push(L, LocalNotification.Importance.High);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Max(IntPtr L)
	{
		ToLua.Push(L, LocalNotification.Importance.Max);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IntToEnum(IntPtr L)
	{
		// lua_tonumber yields 0 for a value that is not a number, and the cast truncates, so 2.9
		// gives the member valued 2. The cast accepts any integer, including one that names no
		// member.
		int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
		LocalNotification.Importance o = (LocalNotification.Importance)arg0;
		ToLua.Push(L, o);
		return 1;
	}
}
