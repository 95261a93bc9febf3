/*
 * Exposes three CGameSession methods to Lua through tolua. Each wrapper checks the argument count,
 * takes the session from stack slot 1, converts the remaining slots, calls the method, pushes any
 * result and returns the number of values pushed. Any exception becomes a Lua error through
 * toluaL_exception.
 */
using System;
using LuaInterface;

public class CGameSessionWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(CGameSession), typeof(System.Object));
		L.RegFunction("LoginServer", LoginServer);
		L.RegFunction("IsConnected", IsConnected);
		L.RegFunction("Close", Close);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LoginServer(IntPtr L)
	{
		try
		{
			// Seven slots are needed: the session and six arguments. The two numbers are cast to
			// ushort, which drops any fraction, so 8080.9 becomes 8080.
			ToLua.CheckArgsCount(L, 7);
			CGameSession obj = (CGameSession)ToLua.CheckObject<CGameSession>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			ushort arg1 = (ushort)LuaDLL.luaL_checknumber(L, 3);
			string arg2 = ToLua.CheckString(L, 4);
			string arg3 = ToLua.CheckString(L, 5);
			string arg4 = ToLua.CheckString(L, 6);
			ushort arg5 = (ushort)LuaDLL.luaL_checknumber(L, 7);
			bool o = obj.LoginServer(arg0, arg1, arg2, arg3, arg4, arg5);
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IsConnected(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			CGameSession obj = (CGameSession)ToLua.CheckObject<CGameSession>(L, 1);
			bool o = obj.IsConnected();
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Close(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			CGameSession obj = (CGameSession)ToLua.CheckObject<CGameSession>(L, 1);
			obj.Close();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
