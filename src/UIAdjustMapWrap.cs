/*
 * Exposes the UIAdjustMap component to Lua scripts through the tolua binding layer. Register must
 * run against a LuaState to declare the class under MonoBehaviour and attach an equality
 * metamethod, a string conversion and five field accessors. Each accessor is a static callback
 * that Lua invokes with the component at stack slot 1. Getters push one value and report one
 * result, while setters read the new value from slot 2 and report none. No state is kept here, and
 * every exception raised inside a callback is caught and handed back to Lua as an error.
 */
using System;
using LuaInterface;

public class UIAdjustMapWrap
{
	public static void Register(LuaState L)
	{
		// Everything registered between BeginClass and EndClass attaches to the UIAdjustMap class
		// table, which is declared with MonoBehaviour as its base.
		L.BeginClass(typeof(UIAdjustMap), typeof(UnityEngine.MonoBehaviour));
		// __eq is Lua's equality metamethod, so a == b on two of these objects in Lua runs
		// op_Equality rather than comparing the userdata directly.
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", ToLua.op_ToString);
		// RegVar pairs a getter and a setter under one field name, so both reading map.worldPos
		// and assigning to it in Lua are routed to these callbacks.
		L.RegVar("worldPos", get_worldPos, set_worldPos);
		L.RegVar("flag", get_flag, set_flag);
		L.RegVar("scaleFlag", get_scaleFlag, set_scaleFlag);
		L.RegVar("needUpdateScale", get_needUpdateScale, set_needUpdateScale);
		L.RegVar("updateScale", get_updateScale, set_updateScale);
		L.EndClass();
	}

	/// <summary>
	/// Marks the method as a native-callable Lua C function, which ahead-of-time compiled builds
	/// such as IL2CPP need in order to pass it to the Lua runtime.
	/// </summary>
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_worldPos(IntPtr L)
	{
		// Declared outside the try so the catch can hand whatever was fetched, possibly null, to
		// the error reporter.
		object o = null;
		UIAdjustMap obj = null;
		UnityEngine.Vector3 ret = default(UnityEngine.Vector3);

		try
		{
			o = ToLua.ToObject(L, 1);
			// A non-UIAdjustMap in slot 1 makes this cast throw, and a null makes the field read
			// below throw; both end in the catch.
			obj = (UIAdjustMap)o;
			ret = obj.worldPos;
			ToLua.Push(L, ret);
			// The return value is the count of results left on the Lua stack, here the single
			// pushed Vector3.
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index worldPos on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_flag(IntPtr L)
	{
		object o = null;
		UIAdjustMap obj = null;
		bool ret = default(bool);

		try
		{
			o = ToLua.ToObject(L, 1);
			obj = (UIAdjustMap)o;
			// Same pattern as get_worldPos, but the field is pushed as a Lua boolean.
			ret = obj.flag;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index flag on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_scaleFlag(IntPtr L)
	{
		object o = null;
		UIAdjustMap obj = null;
		bool ret = default(bool);

		try
		{
			o = ToLua.ToObject(L, 1);
			obj = (UIAdjustMap)o;
			ret = obj.scaleFlag;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index scaleFlag on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_needUpdateScale(IntPtr L)
	{
		object o = null;
		UIAdjustMap obj = null;
		bool ret = default(bool);

		try
		{
			o = ToLua.ToObject(L, 1);
			obj = (UIAdjustMap)o;
			ret = obj.needUpdateScale;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index needUpdateScale on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_updateScale(IntPtr L)
	{
		object o = null;
		UIAdjustMap obj = null;
		bool ret = default(bool);

		try
		{
			o = ToLua.ToObject(L, 1);
			obj = (UIAdjustMap)o;
			ret = obj.updateScale;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index updateScale on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_worldPos(IntPtr L)
	{
		object o = null;
		UIAdjustMap obj = null;
		UnityEngine.Vector3 arg0 = default(UnityEngine.Vector3);

		try
		{
			o = ToLua.ToObject(L, 1);
			obj = (UIAdjustMap)o;
			// The target sits in slot 1 and the new value in slot 2, and returning 0 tells Lua the
			// assignment produced no results.
			arg0 = ToLua.ToVector3(L,2);
			obj.worldPos = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index worldPos on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_flag(IntPtr L)
	{
		object o = null;
		UIAdjustMap obj = null;
		bool arg0 = default(bool);

		try
		{
			o = ToLua.ToObject(L, 1);
			obj = (UIAdjustMap)o;
			// The value in slot 2 is checked as a boolean before the field is written.
			arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.flag = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index flag on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_scaleFlag(IntPtr L)
	{
		object o = null;
		UIAdjustMap obj = null;
		bool arg0 = default(bool);

		try
		{
			o = ToLua.ToObject(L, 1);
			obj = (UIAdjustMap)o;
			arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.scaleFlag = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index scaleFlag on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_needUpdateScale(IntPtr L)
	{
		object o = null;
		UIAdjustMap obj = null;
		bool arg0 = default(bool);

		try
		{
			o = ToLua.ToObject(L, 1);
			obj = (UIAdjustMap)o;
			arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.needUpdateScale = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index needUpdateScale on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_updateScale(IntPtr L)
	{
		object o = null;
		UIAdjustMap obj = null;
		bool arg0 = default(bool);

		try
		{
			o = ToLua.ToObject(L, 1);
			obj = (UIAdjustMap)o;
			arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.updateScale = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index updateScale on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int op_Equality(IntPtr L)
	{
		try
		{
			// Lua passes both sides of == to __eq, so exactly two arguments are expected.
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object obj1 = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object obj2 = (UnityEngine.Object)ToLua.ToObject(L, 2);
			// This uses UnityEngine.Object's overloaded ==, under which a destroyed object also
			// compares equal to null.
			bool o = obj1 == obj2;
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch(Exception e)
		{
			// This overload reports the error without an object or a custom message.
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
