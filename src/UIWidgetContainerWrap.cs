/*
 * Registers UIWidgetContainer with Lua as a class deriving from MonoBehaviour, adding only the
 * __eq and __tostring metamethods; equality takes both arguments as UnityEngine.Object values.
 */
using System;
using UnityEngine;

public class UIWidgetContainerWrap {
	public static void Register(LuaInterface.LuaState L) {
		L.BeginClass(typeof(UIWidgetContainer), typeof(MonoBehaviour));
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int op_Equality(System.IntPtr L) {
		try {
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object obj = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object obj2 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			// Unity's overloaded == is used here, so a destroyed container compares equal to null
			// rather than by reference alone.
			bool o = obj == obj2;
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
