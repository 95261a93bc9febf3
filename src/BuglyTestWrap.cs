/*
 * Exposes BuglyTest to Lua as a plain object class. New constructs an instance, while InitBuglySDK
 * and AddExtraInfo are static and take no instance argument. Each callback checks its argument
 * count and turns C# exceptions into Lua errors.
 */
using System;
using LuaInterface;

public class BuglyTestWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(BuglyTest), typeof(object), null);
		L.RegFunction("InitBuglySDK", new LuaCSFunction(BuglyTestWrap.InitBuglySDK));
		L.RegFunction("AddExtraInfo", new LuaCSFunction(BuglyTestWrap.AddExtraInfo));
		L.RegFunction("New", new LuaCSFunction(BuglyTestWrap._CreateBuglyTest));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		L.EndClass();
	}

	/// <summary>
	/// Backs BuglyTest.New. Only a zero-argument call is accepted, and the new object is pushed
	/// with PushObject.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateBuglyTest(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			if (count == 0)
			{
				BuglyTest buglyTest = new BuglyTest();
				ToLua.PushObject(L, buglyTest);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: BuglyTest.New");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int InitBuglySDK(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			BuglyTest.InitBuglySDK();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddExtraInfo(IntPtr L)
	{
		try
		{
			// Because the call is static, index 1 holds the string itself rather than an instance,
			// and exactly one argument is allowed.
			ToLua.CheckArgsCount(L, 1);
			string extraInfo = ToLua.CheckString(L, 1);
			BuglyTest.AddExtraInfo(extraInfo);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null, null);
		}
	}
}
