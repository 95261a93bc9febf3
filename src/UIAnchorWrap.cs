/*
 * Exposes UIAnchor to Lua as a MonoBehaviour subclass with six field properties, == and tostring.
 * Register runs while the LuaState builds its bindings, and RegVar pairs each field with a getter
 * and a setter callback. Every callback takes the anchor from stack slot 1, casts it, reads or
 * writes one field and returns how many values it left for Lua. Any exception is caught and raised
 * as a Lua error by toluaL_exception rather than escaping into the native caller.
 */
using System;
using LuaInterface;

public class UIAnchorWrap
{
	public static void Register(LuaState L)
	{
		// The base type lets Lua reach inherited MonoBehaviour members through this class's
		// binding.
		L.BeginClass(typeof(UIAnchor), typeof(UnityEngine.MonoBehaviour));
		// Lua calls __eq only when both operands are userdata, so comparing an anchor with nil
		// never reaches op_Equality.
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", ToLua.op_ToString);
		// Reading anchor.uiCamera in Lua runs get_uiCamera and assigning it runs set_uiCamera; the
		// other five fields pair the same way.
		L.RegVar("uiCamera", get_uiCamera, set_uiCamera);
		L.RegVar("container", get_container, set_container);
		L.RegVar("side", get_side, set_side);
		L.RegVar("runOnlyOnce", get_runOnlyOnce, set_runOnlyOnce);
		L.RegVar("relativeOffset", get_relativeOffset, set_relativeOffset);
		L.RegVar("pixelOffset", get_pixelOffset, set_pixelOffset);
		L.EndClass();
	}

	/// <summary>
	/// The attribute lets AOT builds such as IL2CPP hand this static method to the Lua runtime as a
	/// native function pointer.
	/// </summary>
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_uiCamera(IntPtr L)
	{
		// o lives outside the try so the catch can give toluaL_exception whatever came from slot
		// 1, together with the nil-value message.
		object o = null;
		UIAnchor obj = null;
		UnityEngine.Camera ret = default(UnityEngine.Camera);

		try
		{
			o = ToLua.ToObject(L, 1);
			// If slot 1 held nil, the cast yields null and the field read throws
			// NullReferenceException, which the catch reports; a value of another type fails the
			// cast with InvalidCastException.
			obj = (UIAnchor)o;
			ret = obj.uiCamera;
			// PushSealed fits because Camera is sealed, so the value's type needs no subclass
			// lookup.
			ToLua.PushSealed(L, ret);
			// 1 is the number of results left on the Lua stack.
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index uiCamera on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_container(IntPtr L)
	{
		object o = null;
		UIAnchor obj = null;
		UnityEngine.GameObject ret = default(UnityEngine.GameObject);

		try
		{
			o = ToLua.ToObject(L, 1);
			obj = (UIAnchor)o;
			ret = obj.container;
			ToLua.PushSealed(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index container on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_side(IntPtr L)
	{
		object o = null;
		UIAnchor obj = null;
		UIAnchor.Side ret = default(UIAnchor.Side);

		try
		{
			o = ToLua.ToObject(L, 1);
			obj = (UIAnchor)o;
			ret = obj.side;
			ToLua.Push(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index side on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_runOnlyOnce(IntPtr L)
	{
		object o = null;
		UIAnchor obj = null;
		bool ret = default(bool);

		try
		{
			o = ToLua.ToObject(L, 1);
			obj = (UIAnchor)o;
			ret = obj.runOnlyOnce;
			// The flag goes to Lua as a native boolean rather than a boxed object.
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index runOnlyOnce on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_relativeOffset(IntPtr L)
	{
		object o = null;
		UIAnchor obj = null;
		UnityEngine.Vector2 ret = default(UnityEngine.Vector2);

		try
		{
			o = ToLua.ToObject(L, 1);
			obj = (UIAnchor)o;
			ret = obj.relativeOffset;
			ToLua.Push(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index relativeOffset on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int get_pixelOffset(IntPtr L)
	{
		object o = null;
		UIAnchor obj = null;
		UnityEngine.Vector2 ret = default(UnityEngine.Vector2);

		try
		{
			o = ToLua.ToObject(L, 1);
			obj = (UIAnchor)o;
			ret = obj.pixelOffset;
			ToLua.Push(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index pixelOffset on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_uiCamera(IntPtr L)
	{
		object o = null;
		UIAnchor obj = null;
		UnityEngine.Camera arg0 = default(UnityEngine.Camera);

		try
		{
			o = ToLua.ToObject(L, 1);
			obj = (UIAnchor)o;
			// Slot 2 holds the value being assigned; CheckObject checks it against Camera and
			// raises a Lua error on a mismatch.
			arg0 = (UnityEngine.Camera)ToLua.CheckObject(L, 2, typeof(UnityEngine.Camera));
			obj.uiCamera = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index uiCamera on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_container(IntPtr L)
	{
		object o = null;
		UIAnchor obj = null;
		UnityEngine.GameObject arg0 = default(UnityEngine.GameObject);

		try
		{
			o = ToLua.ToObject(L, 1);
			obj = (UIAnchor)o;
			arg0 = (UnityEngine.GameObject)ToLua.CheckObject(L, 2, typeof(UnityEngine.GameObject));
			obj.container = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index container on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_side(IntPtr L)
	{
		object o = null;
		UIAnchor obj = null;
		UIAnchor.Side arg0 = default(UIAnchor.Side);

		try
		{
			o = ToLua.ToObject(L, 1);
			obj = (UIAnchor)o;
			// CheckObject returns the enum boxed as object, and the cast unboxes it.
			arg0 = (UIAnchor.Side)ToLua.CheckObject(L, 2, typeof(UIAnchor.Side));
			obj.side = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index side on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_runOnlyOnce(IntPtr L)
	{
		object o = null;
		UIAnchor obj = null;
		bool arg0 = default(bool);

		try
		{
			o = ToLua.ToObject(L, 1);
			obj = (UIAnchor)o;
			// luaL_checkboolean raises a Lua error unless slot 2 is a boolean.
			arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.runOnlyOnce = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index runOnlyOnce on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_relativeOffset(IntPtr L)
	{
		object o = null;
		UIAnchor obj = null;
		UnityEngine.Vector2 arg0 = default(UnityEngine.Vector2);

		try
		{
			o = ToLua.ToObject(L, 1);
			obj = (UIAnchor)o;
			arg0 = ToLua.ToVector2(L,2);
			obj.relativeOffset = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index relativeOffset on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int set_pixelOffset(IntPtr L)
	{
		object o = null;
		UIAnchor obj = null;
		UnityEngine.Vector2 arg0 = default(UnityEngine.Vector2);

		try
		{
			o = ToLua.ToObject(L, 1);
			obj = (UIAnchor)o;
			arg0 = ToLua.ToVector2(L,2);
			obj.pixelOffset = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index pixelOffset on a nil value");
		}
	}
	
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	static int op_Equality(IntPtr L)
	{
		try
		{
			// Any argument count other than two becomes a Lua error through the catch.
			ToLua.CheckArgsCount(L, 2);
			// Casting to UnityEngine.Object makes == use Unity's overloaded operator, under which
			// a destroyed object counts as null: two destroyed anchors compare true, and a live
			// anchor against a destroyed one compares false. A value that is not a
			// UnityEngine.Object fails the cast.
			UnityEngine.Object obj1 = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object obj2 = (UnityEngine.Object)ToLua.ToObject(L, 2);
			bool o = obj1 == obj2;
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
