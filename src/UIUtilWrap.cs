/*
 * Builds a static Lua library table named UIUtil whose functions forward to the static UIUtil
 * class: game event registration, removal and sending, session access, protocol sending, latency
 * and tick count, file loading and a background UI toggle. Each wrapper checks the arguments on
 * the Lua stack, calls the C# method, pushes any result and returns the number of values pushed, 0
 * or 1. Any exception thrown there, including a failed argument check, is caught and handed to
 * toluaL_exception, whose return value becomes the function's result instead of the exception
 * leaving the callback.
 */
using System;
using UnityEngine;

/// <summary>
/// UIUtil函数
/// </summary>
public class UIUtilWrap {
	public static void Register(LuaInterface.LuaState L) {
		// Every RegFunction between BeginStaticLibs and EndStaticLibs goes into the UIUtil table,
		// and its string is the key scripts call, as in UIUtil.GetLatency().
		L.BeginStaticLibs("UIUtil");
		L.RegFunction("RegisterGameEvent", RegisterGameEvent);
		L.RegFunction("RemoveGameEvent", RemoveGameEvent);
		L.RegFunction("SendGameEvent", SendGameEvent);
		L.RegFunction("GetGameSession", GetGameSession);
		L.RegFunction("SendGameProtocol", SendGameProtocol);
		L.RegFunction("GetLatency", GetLatency);
		L.RegFunction("LoadAFile", LoadAFile);
		L.RegFunction("LoadSepFile", LoadSepFile);
		L.RegFunction("ReadFileAllText", ReadFileAllText);
		L.RegFunction("GetTickCount", GetTickCount);
		L.RegFunction("ShowBgUI", ShowBgUI);
		L.EndStaticLibs();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int RegisterGameEvent(System.IntPtr L) {
		try {
			// Exactly three arguments are required: two strings and a Lua function, all passed
			// unchanged to UIUtil.RegisterGameEvent.
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			string arg1 = LuaInterface.ToLua.CheckString(L, 2);
			LuaInterface.LuaFunction arg2 = LuaInterface.ToLua.CheckLuaFunction(L, 3);
			UIUtil.RegisterGameEvent(arg0, arg1, arg2);
			return 0;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int RemoveGameEvent(System.IntPtr L) {
		try {
			// Takes the same two strings as RegisterGameEvent but no function.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			string arg1 = LuaInterface.ToLua.CheckString(L, 2);
			UIUtil.RemoveGameEvent(arg0, arg1);
			return 0;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int SendGameEvent(System.IntPtr L) {
		try {
			// This is variadic, so there is no count check: lua_gettop gives the argument count,
			// and every value after the first string goes into an object array. For
			// SendGameEvent("x", 1, true), count is 3, so ToParamsObject reads 2 values starting
			// at index 2.
			int count = LuaInterface.LuaDLL.lua_gettop(L);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			object[] objs2 = LuaInterface.ToLua.ToParamsObject(L, 2, count - 1);
			UIUtil.SendGameEvent(arg0, objs2);
			return 0;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetGameSession(System.IntPtr L) {
		try {
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			// The session goes back to Lua through PushObject, one result.
			CGameSession o = UIUtil.GetGameSession();
			LuaInterface.ToLua.PushObject(L, o);
			return 1;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int SendGameProtocol(System.IntPtr L) {
		try {
			// All three arguments must be strings.
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			string arg1 = LuaInterface.ToLua.CheckString(L, 2);
			string arg2 = LuaInterface.ToLua.CheckString(L, 3);
			UIUtil.SendGameProtocol(arg0, arg1, arg2);
			return 0;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetLatency(System.IntPtr L) {
		try {
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			int o = UIUtil.GetLatency();
			// The int result is pushed as a Lua integer.
			LuaInterface.LuaDLL.lua_pushinteger(L, o);
			return 1;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int LoadAFile(System.IntPtr L) {
		try {
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			// The string from UIUtil.LoadAFile is pushed back as one result.
			string o = UIUtil.LoadAFile(arg0);
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int LoadSepFile(System.IntPtr L) {
		try {
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			// Same shape as LoadAFile, forwarding to UIUtil.LoadSepFile.
			string o = UIUtil.LoadSepFile(arg0);
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int ReadFileAllText(System.IntPtr L) {
		try {
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 1);
			// Same shape as LoadAFile, forwarding to UIUtil.ReadFileAllText.
			string o = UIUtil.ReadFileAllText(arg0);
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int GetTickCount(System.IntPtr L) {
		try {
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			// Takes no arguments and pushes the int from UIUtil.GetTickCount as one Lua integer.
			int o = UIUtil.GetTickCount();
			LuaInterface.LuaDLL.lua_pushinteger(L, o);
			return 1;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int ShowBgUI(System.IntPtr L) {
		try {
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			// The first argument must be a Lua boolean and the second a string; nothing is
			// returned to Lua.
			bool arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 1);
			string arg1 = LuaInterface.ToLua.CheckString(L, 2);
			UIUtil.ShowBgUI(arg0, arg1);
			return 0;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
