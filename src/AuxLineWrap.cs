/*
 * Binds the AuxLine MonoBehaviour for Lua. Register exposes GetCenterByIndex together with the ==
 * and tostring metamethods. Each callback converts its Lua arguments, calls AuxLine, pushes the
 * result and turns C# exceptions into Lua errors.
 */
using System;
using LuaInterface;
using UnityEngine;

public class AuxLineWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(AuxLine), typeof(MonoBehaviour), null);
		L.RegFunction("GetCenterByIndex", new LuaCSFunction(AuxLineWrap.GetCenterByIndex));
		L.RegFunction("__eq", new LuaCSFunction(AuxLineWrap.op_Equality));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetCenterByIndex(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			AuxLine auxLine = (AuxLine)ToLua.CheckObject<AuxLine>(L, 1);
			// The index arrives as a Lua number and is truncated to int, so 2.9 selects index 2.
			int index = (int)LuaDLL.luaL_checknumber(L, 2);
			Vector3 centerByIndex = auxLine.GetCenterByIndex(index);
			ToLua.Push(L, centerByIndex);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null, null);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int op_Equality(IntPtr L)
	{
		try
		{
			// Unity's overloaded == is used, so a destroyed AuxLine compares equal to null.
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object x = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object y = (UnityEngine.Object)ToLua.ToObject(L, 2);
			bool b = x == y;
			LuaDLL.lua_pushboolean(L, b);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, null, null);
		}
	}
}
