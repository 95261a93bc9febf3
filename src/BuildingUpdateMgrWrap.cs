/*
 * Binds BuildingUpdateMgr for Lua through tolua. Register declares it as a plain object class with
 * a zero-argument constructor New, a read-only static instance, six forwarding methods, two events
 * and a factory for the OnCloseToRoleDelegate type. Method callbacks check the argument count and
 * receiver, convert Lua numbers or GameObjects, and call straight through to the manager. Lua
 * never reads the events as values: their getters hand Lua a fresh EventObject, so += and -= build
 * an add or remove request that the matching setter applies. The delegates for those events come
 * from the OnCloseToRoleDelegate factory, built from a Lua function.
 */
using System;
using LuaInterface;

public class BuildingUpdateMgrWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(BuildingUpdateMgr), typeof(System.Object));
		L.RegFunction("SetRole", SetRole);
		L.RegFunction("AddBuilding", AddBuilding);
		L.RegFunction("DelBuilding", DelBuilding);
		L.RegFunction("ClearAllBuildings", ClearAllBuildings);
		L.RegFunction("SetCloseToRoleRadius", SetCloseToRoleRadius);
		L.RegFunction("SetArrangeBuildingsThreshold", SetArrangeBuildingsThreshold);
		L.RegFunction("New", _CreateBuildingUpdateMgr);
		L.RegFunction("__tostring", ToLua.op_ToString);
		// The null setter makes instance read-only from Lua, and the getter reads the static
		// field, so it needs no receiver argument.
		L.RegVar("instance", get_instance, null);
		// Both events are typed OnCloseToRoleDelegate, and Lua can only subscribe or unsubscribe;
		// it can neither read nor replace the handler list.
		L.RegVar("onCloseToRole", get_onCloseToRole, set_onCloseToRole);
		L.RegVar("onFarFromRole", get_onFarFromRole, set_onFarFromRole);
		L.RegFunction("OnCloseToRoleDelegate", BuildingUpdateMgr_OnCloseToRoleDelegate);

		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateBuildingUpdateMgr(IntPtr L)
	{
		try
		{
			// lua_gettop gives the argument count, and any argument at all, as in
			// BuildingUpdateMgr.New(1), raises the ctor error because only the parameterless
			// constructor is bound.
			int count = LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				BuildingUpdateMgr obj = new BuildingUpdateMgr();
				ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: BuildingUpdateMgr.New");
			}
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetRole(IntPtr L)
	{
		try
		{
			// Two arguments are required: the manager receiver and the GameObject.
			ToLua.CheckArgsCount(L, 2);
			BuildingUpdateMgr obj = (BuildingUpdateMgr)ToLua.CheckObject<BuildingUpdateMgr>(L, 1);
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)ToLua.CheckObject(L, 2, typeof(UnityEngine.GameObject));
			obj.SetRole(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddBuilding(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			BuildingUpdateMgr obj = (BuildingUpdateMgr)ToLua.CheckObject<BuildingUpdateMgr>(L, 1);
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)ToLua.CheckObject(L, 2, typeof(UnityEngine.GameObject));
			obj.AddBuilding(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int DelBuilding(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			BuildingUpdateMgr obj = (BuildingUpdateMgr)ToLua.CheckObject<BuildingUpdateMgr>(L, 1);
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)ToLua.CheckObject(L, 2, typeof(UnityEngine.GameObject));
			obj.DelBuilding(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ClearAllBuildings(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			BuildingUpdateMgr obj = (BuildingUpdateMgr)ToLua.CheckObject<BuildingUpdateMgr>(L, 1);
			obj.ClearAllBuildings();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetCloseToRoleRadius(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			BuildingUpdateMgr obj = (BuildingUpdateMgr)ToLua.CheckObject<BuildingUpdateMgr>(L, 1);
			// The Lua number arrives as a double and is narrowed to float.
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.SetCloseToRoleRadius(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetArrangeBuildingsThreshold(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			BuildingUpdateMgr obj = (BuildingUpdateMgr)ToLua.CheckObject<BuildingUpdateMgr>(L, 1);
			// Casting the double to int truncates toward zero, so 2.9 becomes 2 and -1.5 becomes
			// -1.
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			obj.SetArrangeBuildingsThreshold(arg0);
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
			ToLua.PushObject(L, BuildingUpdateMgr.instance);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_onCloseToRole(IntPtr L)
	{
		// Returns a new EventObject tagged with the delegate type, not the current handlers. Lua's
		// += or -= on it yields an EventObject that carries the operation and the function, and
		// Lua then assigns it back, which runs set_onCloseToRole.
		ToLua.Push(L, new EventObject(typeof(BuildingUpdateMgr.OnCloseToRoleDelegate)));
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_onFarFromRole(IntPtr L)
	{
		// onFarFromRole shares OnCloseToRoleDelegate as its type, so one delegate factory serves
		// both events.
		ToLua.Push(L, new EventObject(typeof(BuildingUpdateMgr.OnCloseToRoleDelegate)));
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_onCloseToRole(IntPtr L)
	{
		try
		{
			BuildingUpdateMgr obj = (BuildingUpdateMgr)ToLua.CheckObject(L, 1, typeof(BuildingUpdateMgr));
			EventObject e = null;

			// Only userdata passes this check. Assigning a function or nil directly is rejected
			// with the error below, so plain assignment cannot overwrite the event.
			if (LuaDLL.lua_isuserdata(L, 2) != 0)
			{
				e = (EventObject)ToLua.ToObject(L, 2);
			}
			else
			{
				return LuaDLL.luaL_throw(L, "The event 'BuildingUpdateMgr.onCloseToRole' can only appear on the left hand side of += or -= when used outside of the type 'BuildingUpdateMgr'");
			}

			// An EventObject whose op is neither Add nor Sub leaves the event unchanged and the
			// call still returns 0.
			if (e.op == EventOp.Add)
			{
				BuildingUpdateMgr.OnCloseToRoleDelegate fn = (BuildingUpdateMgr.OnCloseToRoleDelegate)e.func;
				obj.onCloseToRole += fn;
			}
			else if (e.op == EventOp.Sub)
			{
				BuildingUpdateMgr.OnCloseToRoleDelegate fn = (BuildingUpdateMgr.OnCloseToRoleDelegate)e.func;
				obj.onCloseToRole -= fn;
			}

			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_onFarFromRole(IntPtr L)
	{
		try
		{
			BuildingUpdateMgr obj = (BuildingUpdateMgr)ToLua.CheckObject(L, 1, typeof(BuildingUpdateMgr));
			EventObject e = null;

			if (LuaDLL.lua_isuserdata(L, 2) != 0)
			{
				e = (EventObject)ToLua.ToObject(L, 2);
			}
			else
			{
				return LuaDLL.luaL_throw(L, "The event 'BuildingUpdateMgr.onFarFromRole' can only appear on the left hand side of += or -= when used outside of the type 'BuildingUpdateMgr'");
			}

			// Same add and remove dispatch as set_onCloseToRole, applied to onFarFromRole.
			if (e.op == EventOp.Add)
			{
				BuildingUpdateMgr.OnCloseToRoleDelegate fn = (BuildingUpdateMgr.OnCloseToRoleDelegate)e.func;
				obj.onFarFromRole += fn;
			}
			else if (e.op == EventOp.Sub)
			{
				BuildingUpdateMgr.OnCloseToRoleDelegate fn = (BuildingUpdateMgr.OnCloseToRoleDelegate)e.func;
				obj.onFarFromRole -= fn;
			}

			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int BuildingUpdateMgr_OnCloseToRoleDelegate(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			// The first argument must be a Lua function. This check runs before the count is
			// examined, so a call with no arguments fails here.
			LuaFunction func = ToLua.CheckLuaFunction(L, 1);

			// With one argument the delegate calls func directly. With more, the second argument
			// must be a table that is bound as self, so a Lua method can act as the handler, for
			// example OnCloseToRoleDelegate(handler.OnClose, handler).
			if (count == 1)
			{
				Delegate obj = DelegateTraits<BuildingUpdateMgr.OnCloseToRoleDelegate>.Create(func);
				ToLua.Push(L, obj);
			}
			else
			{
				LuaTable self = ToLua.CheckLuaTable(L, 2);
				Delegate obj = DelegateTraits<BuildingUpdateMgr.OnCloseToRoleDelegate>.Create(func, self);
				ToLua.Push(L, obj);
			}

			// Either branch leaves exactly one delegate on the stack.
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
