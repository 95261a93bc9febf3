/*
 * Exposes ChannelSdkManager's static SDK calls to Lua: initialization, login and logout, payment,
 * a customized string call, country and debug-mode queries, push topic subscription and token
 * lookup, and sending and clearing local notifications. Most callbacks first demand an exact
 * argument count with ToLua.CheckArgsCount, read typed values from the stack, forward them to the
 * static method and push at most one result. SendLocalNotification instead branches on how many
 * arguments Lua passed and picks a matching overload. Every exception becomes a Lua error through
 * toluaL_exception, so a failed call surfaces in the calling script.
 */
using System;
using LuaInterface;

public class ChannelSdkManagerWrap
{
	/// <summary>
	/// The names given here are the keys Lua code uses. The wrapped methods are static, so scripts
	/// call them on the class table and need no instance from New.
	/// </summary>
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(ChannelSdkManager), typeof(object));
		L.RegFunction("Init", Init);
		L.RegFunction("Login", Login);
		L.RegFunction("Logout", Logout);
		L.RegFunction("Pay", Pay);
		L.RegFunction("CallCustomizedFunc", CallCustomizedFunc);
		L.RegFunction("GetCountry", GetCountry);
		L.RegFunction("IsSDKDebugModeEnabled", IsSDKDebugModeEnabled);
		L.RegFunction("GamePushInit", GamePushInit);
		L.RegFunction("SubscribePushTopic", SubscribePushTopic);
		L.RegFunction("UnSubscribePushTopic", UnSubscribePushTopic);
		L.RegFunction("GetPushToken", GetPushToken);
		L.RegFunction("SendLocalNotification", SendLocalNotification);
		L.RegFunction("ClearLocalNotifications", ClearLocalNotifications);
		L.RegFunction("New", _CreateChannelSdkManager);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.EndClass();
	}

	/// <summary>
	/// Lua New takes no arguments, and any argument raises an error rather than being ignored.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateChannelSdkManager(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				ChannelSdkManager obj = new ChannelSdkManager();
				ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: ChannelSdkManager.New");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Init(IntPtr L)
	{
		try
		{
			// CheckArgsCount rejects any other count, so Init() and Init(a, b) both raise a Lua
			// error.
			ToLua.CheckArgsCount(L, 1);
			string arg0 = ToLua.CheckString(L, 1);
			ChannelSdkManager.Init(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Login(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			WMUPlatform.RESULT o = ChannelSdkManager.Login();
			// Login hands one value back to Lua, the RESULT from the SDK call.
			ToLua.Push(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Logout(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			ChannelSdkManager.Logout();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Pay(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			string arg0 = ToLua.CheckString(L, 1);
			ChannelSdkManager.Pay(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int CallCustomizedFunc(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			string arg0 = ToLua.CheckString(L, 1);
			ChannelSdkManager.CallCustomizedFunc(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetCountry(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			string o = ChannelSdkManager.GetCountry();
			// The string result is pushed with lua_pushstring, and returning 1 tells Lua that one
			// value is on the stack.
			LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int IsSDKDebugModeEnabled(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			bool o = ChannelSdkManager.IsSDKDebugModeEnabled();
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GamePushInit(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			ChannelSdkManager.GamePushInit();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SubscribePushTopic(IntPtr L)
	{
		try
		{
			// Subscribe and unsubscribe each take exactly one string topic.
			ToLua.CheckArgsCount(L, 1);
			string arg0 = ToLua.CheckString(L, 1);
			ChannelSdkManager.SubscribePushTopic(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int UnSubscribePushTopic(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			string arg0 = ToLua.CheckString(L, 1);
			ChannelSdkManager.UnSubscribePushTopic(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetPushToken(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			string o = ChannelSdkManager.GetPushToken();
			LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SendLocalNotification(IntPtr L)
	{
		try
		{
			// The overload is chosen purely by argument count, from 5 to 10. Each step adds one
			// trailing parameter, and earlier positions keep the same types: 1 int, 2 string, 3
			// DateTime, 4 int, 5 64-bit integer, 6 int, 7 to 9 booleans, and 10 an array of
			// LocalNotification.Action. For example, a call with 7 arguments reads slots 1 through
			// 7 and picks the overload ending in one bool. Types are checked only after the branch
			// is chosen, so a wrong type in any slot raises an error from its check call.
			int count = LuaDLL.lua_gettop(L);

			if (count == 5)
			{
				int arg0 = (int)LuaDLL.luaL_checknumber(L, 1);
				string arg1 = ToLua.CheckString(L, 2);
				// StackTraits<DateTime>.Check converts slot 3 to a DateTime and raises a Lua error
				// if it cannot.
				System.DateTime arg2 = StackTraits<System.DateTime>.Check(L, 3);
				int arg3 = (int)LuaDLL.luaL_checknumber(L, 4);
				// tolua_checkint64 reads a 64-bit integer directly, whereas luaL_checknumber with
				// a cast would pass the value through a double.
				long arg4 = LuaDLL.tolua_checkint64(L, 5);
				ChannelSdkManager.SendLocalNotification(arg0, arg1, arg2, arg3, arg4);
				return 0;
			}
			else if (count == 6)
			{
				int arg0 = (int)LuaDLL.luaL_checknumber(L, 1);
				string arg1 = ToLua.CheckString(L, 2);
				System.DateTime arg2 = StackTraits<System.DateTime>.Check(L, 3);
				int arg3 = (int)LuaDLL.luaL_checknumber(L, 4);
				long arg4 = LuaDLL.tolua_checkint64(L, 5);
				int arg5 = (int)LuaDLL.luaL_checknumber(L, 6);
				ChannelSdkManager.SendLocalNotification(arg0, arg1, arg2, arg3, arg4, arg5);
				return 0;
			}
			else if (count == 7)
			{
				int arg0 = (int)LuaDLL.luaL_checknumber(L, 1);
				string arg1 = ToLua.CheckString(L, 2);
				System.DateTime arg2 = StackTraits<System.DateTime>.Check(L, 3);
				int arg3 = (int)LuaDLL.luaL_checknumber(L, 4);
				long arg4 = LuaDLL.tolua_checkint64(L, 5);
				int arg5 = (int)LuaDLL.luaL_checknumber(L, 6);
				bool arg6 = LuaDLL.luaL_checkboolean(L, 7);
				ChannelSdkManager.SendLocalNotification(arg0, arg1, arg2, arg3, arg4, arg5, arg6);
				return 0;
			}
			else if (count == 8)
			{
				int arg0 = (int)LuaDLL.luaL_checknumber(L, 1);
				string arg1 = ToLua.CheckString(L, 2);
				System.DateTime arg2 = StackTraits<System.DateTime>.Check(L, 3);
				int arg3 = (int)LuaDLL.luaL_checknumber(L, 4);
				long arg4 = LuaDLL.tolua_checkint64(L, 5);
				int arg5 = (int)LuaDLL.luaL_checknumber(L, 6);
				bool arg6 = LuaDLL.luaL_checkboolean(L, 7);
				bool arg7 = LuaDLL.luaL_checkboolean(L, 8);
				ChannelSdkManager.SendLocalNotification(arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
				return 0;
			}
			else if (count == 9)
			{
				int arg0 = (int)LuaDLL.luaL_checknumber(L, 1);
				string arg1 = ToLua.CheckString(L, 2);
				System.DateTime arg2 = StackTraits<System.DateTime>.Check(L, 3);
				int arg3 = (int)LuaDLL.luaL_checknumber(L, 4);
				long arg4 = LuaDLL.tolua_checkint64(L, 5);
				int arg5 = (int)LuaDLL.luaL_checknumber(L, 6);
				bool arg6 = LuaDLL.luaL_checkboolean(L, 7);
				bool arg7 = LuaDLL.luaL_checkboolean(L, 8);
				bool arg8 = LuaDLL.luaL_checkboolean(L, 9);
				ChannelSdkManager.SendLocalNotification(arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8);
				return 0;
			}
			else if (count == 10)
			{
				int arg0 = (int)LuaDLL.luaL_checknumber(L, 1);
				string arg1 = ToLua.CheckString(L, 2);
				System.DateTime arg2 = StackTraits<System.DateTime>.Check(L, 3);
				int arg3 = (int)LuaDLL.luaL_checknumber(L, 4);
				long arg4 = LuaDLL.tolua_checkint64(L, 5);
				int arg5 = (int)LuaDLL.luaL_checknumber(L, 6);
				bool arg6 = LuaDLL.luaL_checkboolean(L, 7);
				bool arg7 = LuaDLL.luaL_checkboolean(L, 8);
				bool arg8 = LuaDLL.luaL_checkboolean(L, 9);
				// Slot 10 must hold an array of Action objects, which CheckObjectArray converts
				// into a C# array.
				LocalNotification.Action[] arg9 = ToLua.CheckObjectArray<LocalNotification.Action>(L, 10);
				ChannelSdkManager.SendLocalNotification(arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9);
				return 0;
			}
			else
			{
				// Counts below 5 or above 10 match no overload and raise an error naming the
				// method.
				return LuaDLL.luaL_throw(L, "invalid arguments to method: ChannelSdkManager.SendLocalNotification");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ClearLocalNotifications(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			// CheckNumberArray converts slot 1 to an int[]. The single argument carries the whole
			// collection of values, not one value per argument.
			int[] arg0 = ToLua.CheckNumberArray<int>(L, 1);
			ChannelSdkManager.ClearLocalNotifications(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
