/*
 * Gives Lua read access to a boxed Pos2D's x and z; each getter unboxes argument 1 and pushes that
 * field as a number.
 */
using System;
using LuaInterface;

public class Pos2DWrap
{
	public static void Register(LuaState L)
	{
		// Read-only from Lua: a point in FindPath's result gives its x and z.
		L.BeginClass(typeof(Pos2D), null);
		L.RegVar("x", get_x, null);
		L.RegVar("z", get_z, null);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_x(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pos2D obj = (Pos2D)o;
			LuaDLL.lua_pushnumber(L, obj.x);
			return 1;
		}
		catch (Exception e)
		{
			// When the unboxing fails, for example on a nil argument, the error carries this
			// message together with the object that was read.
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index x on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_z(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Pos2D obj = (Pos2D)o;
			LuaDLL.lua_pushnumber(L, obj.z);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index z on a nil value");
		}
	}
}
