/*
 * Binds C3DCutsceneManager to Lua through ToLua: Register declares the class, its eight methods
 * and a read-only IsPlaying, each tied to one static function below. Every function takes the
 * manager from stack slot 1, reads the remaining slots as arguments, calls the method and returns
 * how many values it pushed: 0 for the methods and 1 for the getter. A wrong slot count or type
 * raises a Lua error. Any exception from the manager is turned into a Lua error by
 * toluaL_exception.
 */
using System;
using LuaInterface;
using UnityEngine;

public class FenreVio_C3DCutsceneManagerWrap
{
	/// <summary>
	/// The string names are what Lua scripts call, so they must stay in step with the script side;
	/// EndClass closes the class that BeginClass opened.
	/// </summary>
	public static void Register(LuaState L)
	{
		// The base is registered under its full name, so Lua finds instance through it.
		L.BeginClass(typeof(FenreVio.C3DCutsceneManager), typeof(Singleton<FenreVio.C3DCutsceneManager>));
		L.RegFunction("Play", Play);
		L.RegFunction("SetCutsceneCameraTarget", SetCutsceneCameraTarget);
		L.RegFunction("Stop", Stop);
		L.RegFunction("CameraSmootMove", CameraSmootMove);
		L.RegFunction("CameraSmootRotate", CameraSmootRotate);
		L.RegFunction("CameraMove", CameraMove);
		L.RegFunction("CameraRotate", CameraRotate);
		L.RegFunction("CameraFov", CameraFov);
		// The null setter leaves IsPlaying read-only from Lua.
		L.RegVar("IsPlaying", get_IsPlaying, null);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Play(IntPtr L)
	{
		try
		{
			// Expects exactly one slot, the manager itself, which a colon call from Lua passes;
			// nothing is pushed, so it returns 0.
			ToLua.CheckArgsCount(L, 1);
			// CheckObject rejects a slot 1 that holds no C3DCutsceneManager.
			FenreVio.C3DCutsceneManager obj = (FenreVio.C3DCutsceneManager)ToLua.CheckObject<FenreVio.C3DCutsceneManager>(L, 1);
			obj.Play();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetCutsceneCameraTarget(IntPtr L)
	{
		try
		{
			// Same one-slot shape as Play: the method gets nothing from Lua but its receiver.
			ToLua.CheckArgsCount(L, 1);
			FenreVio.C3DCutsceneManager obj = (FenreVio.C3DCutsceneManager)ToLua.CheckObject<FenreVio.C3DCutsceneManager>(L, 1);
			obj.SetCutsceneCameraTarget();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Stop(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			FenreVio.C3DCutsceneManager obj = (FenreVio.C3DCutsceneManager)ToLua.CheckObject<FenreVio.C3DCutsceneManager>(L, 1);
			obj.Stop();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CameraSmootMove(IntPtr L)
	{
		try
		{
			// The slot count includes the manager and picks the C# overload; for example,
			// obj:CameraSmootMove(v, 2) fills 3 slots and calls the two-argument overload.
			int count = LuaDLL.lua_gettop(L);

			// Three slots move from where the camera is; four give the start position too.
			if (count == 3)
			{
				FenreVio.C3DCutsceneManager obj = (FenreVio.C3DCutsceneManager)ToLua.CheckObject<FenreVio.C3DCutsceneManager>(L, 1);
				Vector3 arg0 = ToLua.ToVector3(L, 2);
				// luaL_checknumber yields a double, which is narrowed to float for the method.
				float arg1 = (float)LuaDLL.luaL_checknumber(L, 3);
				obj.CameraSmootMove(arg0, arg1);
				return 0;
			}
			else if (count == 4)
			{
				FenreVio.C3DCutsceneManager obj = (FenreVio.C3DCutsceneManager)ToLua.CheckObject<FenreVio.C3DCutsceneManager>(L, 1);
				Vector3 arg0 = ToLua.ToVector3(L, 2);
				Vector3 arg1 = ToLua.ToVector3(L, 3);
				float arg2 = (float)LuaDLL.luaL_checknumber(L, 4);
				obj.CameraSmootMove(arg0, arg1, arg2);
				return 0;
			}
			else
			{
				// Any other count, such as a call with only a vector (2 slots), raises a Lua error
				// that names the method.
				return LuaDLL.luaL_throw(L, "invalid arguments to method: FenreVio.C3DCutsceneManager.CameraSmootMove");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CameraSmootRotate(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			// Same overload rule as CameraSmootMove: 3 slots call the (Vector3, float) overload
			// and 4 slots call the (Vector3, Vector3, float) one.
			if (count == 3)
			{
				FenreVio.C3DCutsceneManager obj = (FenreVio.C3DCutsceneManager)ToLua.CheckObject<FenreVio.C3DCutsceneManager>(L, 1);
				Vector3 arg0 = ToLua.ToVector3(L, 2);
				float arg1 = (float)LuaDLL.luaL_checknumber(L, 3);
				obj.CameraSmootRotate(arg0, arg1);
				return 0;
			}
			else if (count == 4)
			{
				FenreVio.C3DCutsceneManager obj = (FenreVio.C3DCutsceneManager)ToLua.CheckObject<FenreVio.C3DCutsceneManager>(L, 1);
				Vector3 arg0 = ToLua.ToVector3(L, 2);
				Vector3 arg1 = ToLua.ToVector3(L, 3);
				float arg2 = (float)LuaDLL.luaL_checknumber(L, 4);
				obj.CameraSmootRotate(arg0, arg1, arg2);
				return 0;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: FenreVio.C3DCutsceneManager.CameraSmootRotate");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CameraMove(IntPtr L)
	{
		try
		{
			// Exactly two slots: the manager and one vector.
			ToLua.CheckArgsCount(L, 2);
			FenreVio.C3DCutsceneManager obj = (FenreVio.C3DCutsceneManager)ToLua.CheckObject<FenreVio.C3DCutsceneManager>(L, 1);
			Vector3 arg0 = ToLua.ToVector3(L, 2);
			obj.CameraMove(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CameraRotate(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			FenreVio.C3DCutsceneManager obj = (FenreVio.C3DCutsceneManager)ToLua.CheckObject<FenreVio.C3DCutsceneManager>(L, 1);
			Vector3 arg0 = ToLua.ToVector3(L, 2);
			obj.CameraRotate(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CameraFov(IntPtr L)
	{
		try
		{
			// Two slots: the manager and a number, narrowed to float.
			ToLua.CheckArgsCount(L, 2);
			FenreVio.C3DCutsceneManager obj = (FenreVio.C3DCutsceneManager)ToLua.CheckObject<FenreVio.C3DCutsceneManager>(L, 1);
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.CameraFov(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_IsPlaying(IntPtr L)
	{
		// o is declared outside the try so the catch can hand it to toluaL_exception along with
		// the nil-index message.
		object o = null;

		try
		{
			// ToObject does no type check, so a wrong object fails at the cast, and a nil slot
			// gives null and fails at obj.IsPlaying; both land in the catch.
			o = ToLua.ToObject(L, 1);
			FenreVio.C3DCutsceneManager obj = (FenreVio.C3DCutsceneManager)o;
			bool ret = obj.IsPlaying;
			// Pushes one boolean, hence the return of 1.
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index IsPlaying on a nil value");
		}
	}
}
