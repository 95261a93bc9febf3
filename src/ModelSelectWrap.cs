/*
 * Exposes ModelSelect to Lua through ToLua bindings. Register declares it as a MonoBehaviour
 * subclass and maps equality, string conversion, the onPicked field and an OnPicked delegate
 * constructor to the static callbacks below. Each callback reads its arguments from the Lua stack,
 * returns how many values it pushed, and turns any exception into a Lua error.
 */
using System;
using LuaInterface;

public class ModelSelectWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(ModelSelect), typeof(UnityEngine.MonoBehaviour));
		// Both operands are cast to UnityEngine.Object, so the comparison uses Unity's overloaded
		// == operator.
		L.RegFunction("__eq", op_Equality);

		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		L.RegVar("onPicked", get_onPicked, set_onPicked);
		L.RegFunction("OnPicked", ModelSelect_OnPicked);
		L.EndClass();
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int op_Equality(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object arg0 = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)ToLua.ToObject(L, 2);
			bool o = arg0 == arg1;
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L,e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_onPicked(IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			ModelSelect obj = (ModelSelect)o;
			ModelSelect.OnPicked ret = obj.onPicked;
			ToLua.Push(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			// Passing o lets the error handler report a nil receiver with this message.
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index onPicked on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_onPicked(IntPtr L)
	{
		object o = null;
		try
		{
			o = ToLua.ToObject(L, 1);
			ModelSelect obj = (ModelSelect)o;
			// CheckDelegate raises a Lua error if argument 2 cannot be taken as an OnPicked
			// delegate.
			ModelSelect.OnPicked arg0 = (ModelSelect.OnPicked)ToLua.CheckDelegate<ModelSelect.OnPicked>(L, 2);
			obj.onPicked = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index onPicked on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ModelSelect_OnPicked(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			LuaFunction func = ToLua.CheckLuaFunction(L, 1);

			// With one argument the delegate wraps a plain Lua function; with a second, that table
			// is bound as self.
			if (count == 1)
			{
				Delegate arg0 = DelegateTraits<ModelSelect.OnPicked>.Create(func);
				ToLua.Push(L, arg0);
			}
			else
			{
				LuaTable self = ToLua.CheckLuaTable(L, 2);
				Delegate arg0 = DelegateTraits<ModelSelect.OnPicked>.Create(func, self);
				ToLua.Push(L, arg0);
			}

			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
