/*
 * Exposes a BuildMap component to Lua through tolua. Register declares the class under
 * MonoBehaviour and binds one method, an equality metamethod, tostring and three read-write fields
 * to the static callbacks below. Each callback reads its arguments from the Lua stack, works on
 * the BuildMap, pushes any result and returns the number of values pushed. Exceptions are turned
 * into Lua errors instead of escaping into native code.
 */
using System;
using LuaInterface;

public class BuildMapWrap
{
	public static void Register(LuaState L)
	{
		// Naming MonoBehaviour as the base links this Lua class to the base binding, so members
		// not registered here are looked up there.
		L.BeginClass(typeof(BuildMap), typeof(UnityEngine.MonoBehaviour));
		L.RegFunction("TryGetSuitable", TryGetSuitable);
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.RegVar("needMove", get_needMove, set_needMove);
		L.RegVar("mapTarget", get_mapTarget, set_mapTarget);
		L.RegVar("tarpos", get_tarpos, set_tarpos);

		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int TryGetSuitable(IntPtr L)
	{
		try
		{
			// Only one argument is accepted, the BuildMap itself, so Lua must call it with colon
			// syntax such as map:TryGetSuitable().
			ToLua.CheckArgsCount(L, 1);
			BuildMap obj = (BuildMap)ToLua.CheckObject<BuildMap>(L, 1);
			obj.TryGetSuitable();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int op_Equality(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object a1 = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object a2 = (UnityEngine.Object)ToLua.ToObject(L, 2);
			// The comparison uses UnityEngine.Object's overloaded ==, so a destroyed object and
			// nil compare equal instead of by reference alone.
			bool o = (a1 == a2);
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_needMove(IntPtr L)
	{
		object o = null;

		try
		{
			// The object is stored in o before the cast so that the catch block can pass it to
			// toluaL_exception, which can then report the nil-index message when the receiver is
			// missing.
			o = ToLua.ToObject(L, 1);
			BuildMap obj = (BuildMap)o;
			bool ret = obj.needMove;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index needMove on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_mapTarget(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			BuildMap obj = (BuildMap)o;
			UnityEngine.GameObject ret = obj.mapTarget;
			ToLua.PushSealed(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index mapTarget on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_tarpos(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			BuildMap obj = (BuildMap)o;
			// Vector3 is a struct, so Lua receives a copy; changing it in Lua has no effect on the
			// component until it is written back through set_tarpos.
			UnityEngine.Vector3 ret = obj.tarpos;
			ToLua.Push(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index tarpos on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_needMove(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			BuildMap obj = (BuildMap)o;
			// luaL_checkboolean raises a Lua error for a non-boolean second argument, so needMove
			// is only assigned a real boolean.
			bool arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.needMove = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index needMove on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_mapTarget(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			BuildMap obj = (BuildMap)o;
			// The second argument is checked against GameObject before the field is assigned.
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)ToLua.CheckObject(L, 2, typeof(UnityEngine.GameObject));
			obj.mapTarget = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index mapTarget on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_tarpos(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			BuildMap obj = (BuildMap)o;
			UnityEngine.Vector3 arg0 = ToLua.ToVector3(L, 2);
			obj.tarpos = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index tarpos on a nil value");
		}
	}
}
