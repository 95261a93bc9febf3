/*
 * Registers C3DObjectManager for Lua with UpdateObjectManager as its base, exposing the two
 * creation calls, a string conversion and a read-only Instance. Each creation function checks the
 * slot count and reads the arguments in order from slot 2 onward with type checks. It then calls
 * the manager and pushes the created object as its one result. Any exception becomes a Lua error.
 */
using System;
using LuaInterface;
using UnityEngine;
using FenreVio;

/// <summary>
/// Binds C3DObjectManager's creations that take a Lua callback: a dynamic object whose callback
/// runs once its GameObject exists, and a vehicle whose callback runs before its creation.
/// </summary>
public class FenreVio_C3DObjectManagerWrap
{
	public static void Register(LuaState L)
	{
		// Naming UpdateObjectManager as the base lets lookups that miss here fall back to that
		// class's registration.
		L.BeginClass(typeof(C3DObjectManager), typeof(UpdateObjectManager));
		L.RegFunction("CreateDynamicObject", CreateDynamicObject);
		L.RegFunction("CreateVehicle", CreateVehicle);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.RegVar("Instance", get_Instance, null);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CreateDynamicObject(IntPtr L)
	{
		try
		{
			// The callback is optional: seven slots leave it out, eight pass it.
			int count = LuaDLL.lua_gettop(L);

			if (count == 7 || count == 8)
			{
				C3DObjectManager obj = (C3DObjectManager)ToLua.CheckObject<C3DObjectManager>(L, 1);
				// The first argument is read as a 64-bit integer rather than a double.
				long arg0 = LuaDLL.tolua_checkint64(L, 2);
				int arg1 = (int)LuaDLL.luaL_checknumber(L, 3);
				string arg2 = ToLua.CheckString(L, 4);
				Vector3 arg3 = ToLua.ToVector3(L, 5);
				float arg4 = (float)LuaDLL.luaL_checknumber(L, 6);
				bool arg5 = LuaDLL.luaL_checkboolean(L, 7);
				// When the eighth slot is absent, null is passed as the callback.
				LuaFunction arg6 = count == 8 ? ToLua.CheckLuaFunction(L, 8) : null;
				C3DDynamicObject o = obj.CreateDynamicObject(arg0, arg1, arg2, arg3, arg4, arg5, arg6);
				ToLua.PushObject(L, o);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: FenreVio.C3DObjectManager.CreateDynamicObject");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CreateVehicle(IntPtr L)
	{
		try
		{
			// enableRunBack is optional: seven slots leave it out, eight pass it.
			int count = LuaDLL.lua_gettop(L);

			if (count == 7 || count == 8)
			{
				C3DObjectManager obj = (C3DObjectManager)ToLua.CheckObject<C3DObjectManager>(L, 1);
				long arg0 = LuaDLL.tolua_checkint64(L, 2);
				string arg1 = ToLua.CheckString(L, 3);
				Vector3 arg2 = ToLua.ToVector3(L, 4);
				float arg3 = (float)LuaDLL.luaL_checknumber(L, 5);
				// Here the Lua function in slot 6 is required: a missing one raises an error even
				// though a count of seven is allowed.
				LuaFunction arg4 = ToLua.CheckLuaFunction(L, 6);
				int arg5 = (int)LuaDLL.luaL_checknumber(L, 7);
				// With seven slots the && stops before reading slot 8, so the flag defaults to
				// false.
				bool arg6 = count == 8 && LuaDLL.luaL_checkboolean(L, 8);
				C3DVehicle o = obj.CreateVehicle(arg0, arg1, arg2, arg3, arg4, arg5, arg6);
				ToLua.PushObject(L, o);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to method: FenreVio.C3DObjectManager.CreateVehicle");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Instance(IntPtr L)
	{
		try
		{
			// Needs no slot: Lua reads Instance as a property and gets the static manager pushed.
			ToLua.PushObject(L, C3DObjectManager.Instance);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
