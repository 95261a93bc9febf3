/*
 * Exposes GameSceneManager to Lua: Register builds its class table with three methods, a tostring
 * hook and a read-only instance field, each backed by a static callback below. Each method
 * callback checks the argument count, reads the manager from slot 1 and the rest by position,
 * calls the C# method and returns the number of values it pushed. An exception becomes a Lua error
 * through toluaL_exception rather than crossing back into native code.
 */
using System;
using LuaInterface;

/// <summary>
/// Binds GameSceneManager so Lua can load a scene, and be called back once it is in, clear it and
/// set its quality.
/// </summary>
public class GameSceneManagerWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(GameSceneManager), typeof(System.Object));
		L.RegFunction("LoadScene", LoadScene);
		L.RegFunction("ClearScene", ClearScene);
		L.RegFunction("SetSceneQuality", SetSceneQuality);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.RegVar("instance", get_instance, null);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LoadScene(IntPtr L)
	{
		try
		{
			// Five slots are the manager plus four arguments, so a call without the callback
			// function fails here.
			ToLua.CheckArgsCount(L, 5);
			GameSceneManager obj = (GameSceneManager)ToLua.CheckObject<GameSceneManager>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			bool arg1 = LuaDLL.luaL_checkboolean(L, 3);
			// The Lua number arrives as a double and the cast drops any fraction, so 2.7 becomes
			// 2.
			int arg2 = (int)LuaDLL.luaL_checknumber(L, 4);
			LuaFunction arg3 = ToLua.CheckLuaFunction(L, 5);
			obj.LoadScene(arg0, arg1, arg2, arg3);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ClearScene(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			GameSceneManager obj = (GameSceneManager)ToLua.CheckObject<GameSceneManager>(L, 1);
			obj.ClearScene();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetSceneQuality(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			GameSceneManager obj = (GameSceneManager)ToLua.CheckObject<GameSceneManager>(L, 1);
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			obj.SetSceneQuality(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_instance(IntPtr L)
	{
		try
		{
			ToLua.PushObject(L, GameSceneManager.instance);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
