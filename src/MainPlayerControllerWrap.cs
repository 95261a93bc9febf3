/*
 * Exposes a MainPlayerController to Lua through ToLua. Register opens a class table, binds each
 * static callback under a Lua name, adds a read-only Instance property and closes the table. Each
 * method callback checks its arguments on the Lua stack, with the controller as self at index 1,
 * converts them to C# values, calls the matching controller method and pushes any result back. It
 * returns how many values it pushed. Exceptions become Lua errors through toluaL_exception rather
 * than escaping into native code.
 */
using System;
using LuaInterface;
using UnityEngine;
using FenreVio;

public class MainPlayerControllerWrap
{
	public static void Register(LuaState L)
	{
		// Every RegFunction and RegVar call must sit between BeginClass and EndClass so that it
		// lands on this class's table.
		L.BeginClass(typeof(MainPlayerController), typeof(System.Object), null);
		L.RegFunction("GetChar", GetChar);
		L.RegFunction("Init", Init);
		L.RegFunction("CreateByLogic", CreateByLogic);
		L.RegFunction("IsDirectionFit", IsDirectionFit);
		L.RegFunction("GetMoveDest", GetMoveDest);
		L.RegFunction("StopMove", StopMove);
		L.RegFunction("SetCameraShakeParam", SetCameraShakeParam);
		L.RegFunction("ChangeCameraViewField", ChangeCameraViewField);
		L.RegFunction("__tostring", ToLua.op_ToString);
		// A null setter makes Instance read-only from Lua, and reading it runs get_Instance.
		L.RegVar("Instance", get_Instance, null);
		L.EndClass();
	}

	/// <summary>
	/// The attribute lets this static method be handed to native Lua as a callback under
	/// ahead-of-time compilation; the returned int is the number of results left on the stack.
	/// </summary>
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetChar(IntPtr L)
	{
		try
		{
			// Exactly one argument, the controller itself, is accepted, so Lua must call it with
			// colon syntax.
			ToLua.CheckArgsCount(L, 1);
			MainPlayerController obj = (MainPlayerController)ToLua.CheckObject<MainPlayerController>(L, 1);
			C3DCharacter o = obj.GetChar();
			ToLua.PushObject(L, o);
			return 1;
		}
		catch (Exception e)
		{
			// The exception is turned into a Lua error, and the return value is what ToLua expects
			// from a failed callback.
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int Init(IntPtr L)
	{
		try
		{
			// The three arguments are self, a 64-bit serial id read without loss as int64, and a
			// position read as a Vector3.
			ToLua.CheckArgsCount(L, 3);
			MainPlayerController obj = (MainPlayerController)ToLua.CheckObject<MainPlayerController>(L, 1);
			long logicSerialId = LuaDLL.tolua_checkint64(L, 2);
			Vector3 pos = ToLua.ToVector3(L, 3);
			obj.Init(logicSerialId, pos);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int CreateByLogic(IntPtr L)
	{
		try
		{
			// Seven arguments: self followed by the six values passed on to CreateByLogic, in
			// order.
			ToLua.CheckArgsCount(L, 7);
			MainPlayerController obj = (MainPlayerController)ToLua.CheckObject<MainPlayerController>(L, 1);
			long logicSerialId = LuaDLL.tolua_checkint64(L, 2);
			string prefabPath = ToLua.CheckString(L, 3);
			Vector3 pos = ToLua.ToVector3(L, 4);
			float angleDir = (float)LuaDLL.luaL_checknumber(L, 5);
			// The Lua number is truncated toward zero by the cast, so 2.9 becomes cluster 2.
			int animClusterID = (int)LuaDLL.luaL_checknumber(L, 6);
			string initedAnimSet = ToLua.CheckString(L, 7);
			C3DCharacter o = obj.CreateByLogic(logicSerialId, prefabPath, pos, angleDir, animClusterID, initedAnimSet);
			ToLua.PushObject(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int IsDirectionFit(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			MainPlayerController obj = (MainPlayerController)ToLua.CheckObject<MainPlayerController>(L, 1);
			Vector3 moveWorldDir = ToLua.ToVector3(L, 2);
			Vector3 playerWorldDir = ToLua.ToVector3(L, 3);
			bool o = obj.IsDirectionFit(moveWorldDir, playerWorldDir);
			// The result goes back as a plain Lua boolean rather than as an object.
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int GetMoveDest(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 4);
			MainPlayerController obj = (MainPlayerController)ToLua.CheckObject<MainPlayerController>(L, 1);
			Vector3 dir = ToLua.ToVector3(L, 2);
			float distance = (float)LuaDLL.luaL_checknumber(L, 3);
			float moveTime = (float)LuaDLL.luaL_checknumber(L, 4);
			// dir, distance and moveTime go through unchanged. Any normalisation happens inside
			// GetMoveDest.
			Vector3 o = obj.GetMoveDest(dir, distance, moveTime);
			// Push is used because the result is a Vector3, while PushObject is used for class
			// instances.
			ToLua.Push(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int StopMove(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			MainPlayerController obj = (MainPlayerController)ToLua.CheckObject<MainPlayerController>(L, 1);
			obj.StopMove();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int SetCameraShakeParam(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 4);
			MainPlayerController obj = (MainPlayerController)ToLua.CheckObject<MainPlayerController>(L, 1);
			float Speed = (float)LuaDLL.luaL_checknumber(L, 2);
			float Magnitude = (float)LuaDLL.luaL_checknumber(L, 3);
			float Damper = (float)LuaDLL.luaL_checknumber(L, 4);
			obj.SetCameraShakeParam(Speed, Magnitude, Damper);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int ChangeCameraViewField(IntPtr L)
	{
		try
		{
			// The overload is picked by argument count, self included:
			// obj:ChangeCameraViewField(true) gives 2 and takes the boolean form, while
			// obj:ChangeCameraViewField(1.5, 2) gives 3 and takes the ratio and speed form.
			int count = LuaDLL.lua_gettop(L);

			if (count == 2)
			{
				MainPlayerController obj = (MainPlayerController)ToLua.CheckObject<MainPlayerController>(L, 1);
				bool _start = LuaDLL.luaL_checkboolean(L, 2);
				obj.ChangeCameraViewField(_start);
				return 0;
			}
			else if (count == 3)
			{
				MainPlayerController obj = (MainPlayerController)ToLua.CheckObject<MainPlayerController>(L, 1);
				float _targetRatio = (float)LuaDLL.luaL_checknumber(L, 2);
				float _speed = (float)LuaDLL.luaL_checknumber(L, 3);
				obj.ChangeCameraViewField(_targetRatio, _speed);
				return 0;
			}
			else
			{
				// Any other count, such as self alone, raises a Lua error that names the method.
				return LuaDLL.luaL_throw(L, "invalid arguments to method: MainPlayerController.ChangeCameraViewField");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_Instance(IntPtr L)
	{
		try
		{
			// The property is static, so no self argument is checked.
			ToLua.PushObject(L, MainPlayerController.Instance);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
