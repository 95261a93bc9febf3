/*
 * Exposes CObjMiniMapManager to Lua. Register builds the class table with a static GetStatic call,
 * a no-argument constructor, tostring, and read/write access to m_entity and m_miniMapType. Each
 * callback reads its arguments from the Lua stack, calls into the C# object, pushes any result and
 * returns how many values it pushed. C# exceptions are turned into Lua errors rather than escaping
 * into native code.
 */
using System;
using LuaInterface;

public class CObjMiniMapManagerWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(CObjMiniMapManager), typeof(object));
		L.RegFunction("GetStatic", GetStatic);
		L.RegFunction("New", _CreateCObjMiniMapManager);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.RegVar("m_entity", get_m_entity, set_m_entity);
		L.RegVar("m_miniMapType", get_m_miniMapType, set_m_miniMapType);
		L.EndClass();
	}

	/// <summary>
	/// The attribute lets this static method be handed to native Lua as a callback under
	/// ahead-of-time compilation. New accepts only zero arguments, and any argument raises a Lua
	/// error.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateCObjMiniMapManager(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				CObjMiniMapManager obj = new CObjMiniMapManager();
				ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: CObjMiniMapManager.New");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetStatic(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			// The Lua number is truncated toward zero by the cast, so GetStatic(3.9) passes 3.
			int type = (int)LuaDLL.luaL_checknumber(L, 1);
			bool o = CObjMiniMapManager.GetStatic(type);
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_entity(IntPtr L)
	{
		object o = null;

		try
		{
			// Slot 1 holds the receiver. If it is nil, the cast gives null and the field read
			// throws, and the catch receives o so it can report the nil-index message.
			o = ToLua.ToObject(L, 1);
			CObjMiniMapManager obj = (CObjMiniMapManager)o;
			FenreVio.Entity ret = obj.m_entity;
			ToLua.PushObject(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index m_entity on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_miniMapType(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			CObjMiniMapManager obj = (CObjMiniMapManager)o;
			int ret = obj.m_miniMapType;
			LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index m_miniMapType on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_entity(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			CObjMiniMapManager obj = (CObjMiniMapManager)o;
			FenreVio.Entity arg0 = (FenreVio.Entity)ToLua.CheckObject<FenreVio.Entity>(L, 2);
			obj.m_entity = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index m_entity on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_miniMapType(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			CObjMiniMapManager obj = (CObjMiniMapManager)o;
			// Slot 2 is the new value, and the int cast truncates it, so assigning 1.5 stores 1.
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			obj.m_miniMapType = arg0;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index m_miniMapType on a nil value");
		}
	}
}
