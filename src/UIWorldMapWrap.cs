/*
 * Exposes the UIWorldMap component to Lua through tolua. Register declares UIWorldMap as a
 * MonoBehaviour subclass and binds each Lua name to one static callback in this class. Each
 * callback reads its arguments from the Lua stack behind L, calls or reads the matching UIWorldMap
 * member, pushes any result and returns how many values it pushed. Method callbacks check the
 * argument count and the type of self first. Property getters and setters cast argument 1 without
 * a check and rely on the catch block to report a nil self. Register must run against the LuaState
 * before script can reach any of these callbacks.
 */
using System;
using LuaInterface;

public class UIWorldMapWrap
{
	/// <summary>
	/// Builds the Lua-side class table for UIWorldMap. Every RegFunction and RegVar call between
	/// BeginClass and EndClass attaches to that table, so new members must be registered inside
	/// that pair.
	/// </summary>
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(UIWorldMap), typeof(UnityEngine.MonoBehaviour), null);
		L.RegFunction("MoveTo", new LuaCSFunction(UIWorldMapWrap.MoveTo));
		L.RegFunction("setTargetPos", new LuaCSFunction(UIWorldMapWrap.setTargetPos));
		L.RegFunction("setTargetPosNow", new LuaCSFunction(UIWorldMapWrap.setTargetPosNow));
		L.RegFunction("SetLightPos", new LuaCSFunction(UIWorldMapWrap.SetLightPos));
		L.RegFunction("SetFogofWarState", new LuaCSFunction(UIWorldMapWrap.SetFogofWarState));
		L.RegFunction("worldPosTolocal", new LuaCSFunction(UIWorldMapWrap.worldPosTolocal));
		// __eq makes Lua's == on two wrapped objects go through op_Equality below, and __tostring
		// is delegated to the shared tolua helper.
		L.RegFunction("__eq", new LuaCSFunction(UIWorldMapWrap.op_Equality));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		// Each RegVar pairs a getter with a setter, so a Lua read of mNeedMove goes to
		// get_mNeedMove and an assignment goes to set_mNeedMove. The same pairing holds for the
		// eight names below.
		L.RegVar("mNeedMove", new LuaCSFunction(UIWorldMapWrap.get_mNeedMove), new LuaCSFunction(UIWorldMapWrap.set_mNeedMove));
		L.RegVar("BasePoint", new LuaCSFunction(UIWorldMapWrap.get_BasePoint), new LuaCSFunction(UIWorldMapWrap.set_BasePoint));
		L.RegVar("BaseRotate", new LuaCSFunction(UIWorldMapWrap.get_BaseRotate), new LuaCSFunction(UIWorldMapWrap.set_BaseRotate));
		L.RegVar("ScaleSpeed", new LuaCSFunction(UIWorldMapWrap.get_ScaleSpeed), new LuaCSFunction(UIWorldMapWrap.set_ScaleSpeed));
		L.RegVar("MaxScale", new LuaCSFunction(UIWorldMapWrap.get_MaxScale), new LuaCSFunction(UIWorldMapWrap.set_MaxScale));
		L.RegVar("MinScale", new LuaCSFunction(UIWorldMapWrap.get_MinScale), new LuaCSFunction(UIWorldMapWrap.set_MinScale));
		L.RegVar("speed", new LuaCSFunction(UIWorldMapWrap.get_speed), new LuaCSFunction(UIWorldMapWrap.set_speed));
		L.RegVar("MapMinPos", new LuaCSFunction(UIWorldMapWrap.get_MapMinPos), new LuaCSFunction(UIWorldMapWrap.set_MapMinPos));
		L.RegVar("MapMaxPos", new LuaCSFunction(UIWorldMapWrap.get_MapMaxPos), new LuaCSFunction(UIWorldMapWrap.set_MapMaxPos));
		L.EndClass();
	}

	/// <summary>
	/// A Lua method call passes self as argument 1, hence the expected count of 1. It returns 0
	/// because nothing is pushed back.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int MoveTo(IntPtr L)
	{
		try
		{
			// CheckArgsCount rejects any other number of arguments and CheckObject rejects a first
			// argument that is not a UIWorldMap, both by throwing into the catch below.
			ToLua.CheckArgsCount(L, 1);
			UIWorldMap worldMap = (UIWorldMap)ToLua.CheckObject<UIWorldMap>(L, 1);
			worldMap.MoveTo();
			return 0;
		}
		catch (Exception e)
		{
			// Any exception, whether from the argument checks or from MoveTo itself, goes to
			// toluaL_exception, and its result is returned instead of an exception leaving this
			// native callback.
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Expects self plus a vector at argument 2, which ToVector3 converts before the component is
	/// called.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int setTargetPos(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UIWorldMap worldMap = (UIWorldMap)ToLua.CheckObject<UIWorldMap>(L, 1);
			UnityEngine.Vector3 pos = ToLua.ToVector3(L, 2);
			worldMap.setTargetPos(pos);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Takes the same arguments as setTargetPos, with self first and a vector second, but forwards
	/// to setTargetPosNow.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int setTargetPosNow(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UIWorldMap worldMap = (UIWorldMap)ToLua.CheckObject<UIWorldMap>(L, 1);
			UnityEngine.Vector3 pPos = ToLua.ToVector3(L, 2);
			worldMap.setTargetPosNow(pPos);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetLightPos(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UIWorldMap worldMap = (UIWorldMap)ToLua.CheckObject<UIWorldMap>(L, 1);
			UnityEngine.Vector3 pos = ToLua.ToVector3(L, 2);
			worldMap.SetLightPos(pos);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Argument 2 is read as a boolean and passed as the flag to SetFogofWarState.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetFogofWarState(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UIWorldMap worldMap = (UIWorldMap)ToLua.CheckObject<UIWorldMap>(L, 1);
			bool flag = LuaDLL.luaL_checkboolean(L, 2);
			worldMap.SetFogofWarState(flag);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// This is the only method binding here that returns a value. The converted Vector3 is pushed,
	/// and returning 1 tells Lua that one result is on the stack.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int worldPosTolocal(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UIWorldMap worldMap = (UIWorldMap)ToLua.CheckObject<UIWorldMap>(L, 1);
			UnityEngine.Vector3 pos = ToLua.ToVector3(L, 2);
			UnityEngine.Vector3 localPos = worldMap.worldPosTolocal(pos);
			ToLua.Push(L, localPos);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Both operands are cast to UnityEngine.Object so that Unity's overloaded == is used, under
	/// which a destroyed object compares equal to null. An operand that is not a UnityEngine.Object
	/// makes the cast throw, and the catch reports it.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int op_Equality(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object x = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object y = (UnityEngine.Object)ToLua.ToObject(L, 2);
			bool b = x == y;
			LuaDLL.lua_pushboolean(L, b);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Getters do no argument count check and cast argument 1 without a type check. If self is nil,
	/// the cast gives null, the member read throws, and the catch passes obj together with the
	/// nil-index message.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_mNeedMove(IntPtr L)
	{
		// obj is declared outside the try so the catch can pass the value read from argument 1, or
		// null if it was never set, to toluaL_exception.
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			UIWorldMap worldMap = (UIWorldMap)obj;
			bool mNeedMove = worldMap.mNeedMove;
			LuaDLL.lua_pushboolean(L, mNeedMove);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index mNeedMove on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_BasePoint(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			UIWorldMap worldMap = (UIWorldMap)obj;
			// BasePoint is a Vector3 and is pushed with ToLua.Push rather than as a plain number.
			UnityEngine.Vector3 basePoint = worldMap.BasePoint;
			ToLua.Push(L, basePoint);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index BasePoint on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_BaseRotate(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			UIWorldMap worldMap = (UIWorldMap)obj;
			UnityEngine.Vector3 baseRotate = worldMap.BaseRotate;
			ToLua.Push(L, baseRotate);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index BaseRotate on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_ScaleSpeed(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			UIWorldMap worldMap = (UIWorldMap)obj;
			// The float is pushed as a Lua number, a double. A value set earlier therefore reads
			// back in its float-rounded form; for example, 0.1 comes back as about 0.10000000149.
			float scaleSpeed = worldMap.ScaleSpeed;
			LuaDLL.lua_pushnumber(L, scaleSpeed);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index ScaleSpeed on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_MaxScale(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			UIWorldMap worldMap = (UIWorldMap)obj;
			float maxScale = worldMap.MaxScale;
			LuaDLL.lua_pushnumber(L, maxScale);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index MaxScale on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_MinScale(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			UIWorldMap worldMap = (UIWorldMap)obj;
			float minScale = worldMap.MinScale;
			LuaDLL.lua_pushnumber(L, minScale);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index MinScale on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_speed(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			UIWorldMap worldMap = (UIWorldMap)obj;
			float speed = worldMap.speed;
			LuaDLL.lua_pushnumber(L, speed);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index speed on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_MapMinPos(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			UIWorldMap worldMap = (UIWorldMap)obj;
			// MapMinPos and MapMaxPos are two-component vectors, unlike BasePoint and BaseRotate,
			// so they are pushed as Vector2.
			UnityEngine.Vector2 mapMinPos = worldMap.MapMinPos;
			ToLua.Push(L, mapMinPos);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index MapMinPos on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_MapMaxPos(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			UIWorldMap worldMap = (UIWorldMap)obj;
			UnityEngine.Vector2 mapMaxPos = worldMap.MapMaxPos;
			ToLua.Push(L, mapMaxPos);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index MapMaxPos on a nil value");
		}
	}

	/// <summary>
	/// A Lua assignment passes the object first and the new value second. Setters read the value
	/// from argument 2, push nothing and return 0.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_mNeedMove(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			UIWorldMap worldMap = (UIWorldMap)obj;
			bool mNeedMove = LuaDLL.luaL_checkboolean(L, 2);
			worldMap.mNeedMove = mNeedMove;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index mNeedMove on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_BasePoint(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			UIWorldMap worldMap = (UIWorldMap)obj;
			// The Vector3 read from argument 2 replaces BasePoint as a whole.
			UnityEngine.Vector3 basePoint = ToLua.ToVector3(L, 2);
			worldMap.BasePoint = basePoint;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index BasePoint on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_BaseRotate(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			UIWorldMap worldMap = (UIWorldMap)obj;
			// BaseRotate is read and stored as a Vector3, the same way as BasePoint.
			UnityEngine.Vector3 baseRotate = ToLua.ToVector3(L, 2);
			worldMap.BaseRotate = baseRotate;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index BaseRotate on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_ScaleSpeed(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			UIWorldMap worldMap = (UIWorldMap)obj;
			// luaL_checknumber yields a double, which is narrowed here to float, so digits beyond
			// float precision (about seven significant digits) are lost on assignment.
			float scaleSpeed = (float)LuaDLL.luaL_checknumber(L, 2);
			worldMap.ScaleSpeed = scaleSpeed;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index ScaleSpeed on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_MaxScale(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			UIWorldMap worldMap = (UIWorldMap)obj;
			// The value is stored as given. Nothing in this wrapper relates MaxScale to MinScale
			// or clamps it.
			float maxScale = (float)LuaDLL.luaL_checknumber(L, 2);
			worldMap.MaxScale = maxScale;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index MaxScale on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_MinScale(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			UIWorldMap worldMap = (UIWorldMap)obj;
			// MinScale is narrowed from double to float the same way as ScaleSpeed and MaxScale.
			float minScale = (float)LuaDLL.luaL_checknumber(L, 2);
			worldMap.MinScale = minScale;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index MinScale on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_speed(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			UIWorldMap worldMap = (UIWorldMap)obj;
			// speed is read from argument 2 and narrowed to float like the other numeric setters.
			float speed = (float)LuaDLL.luaL_checknumber(L, 2);
			worldMap.speed = speed;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index speed on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_MapMinPos(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			UIWorldMap worldMap = (UIWorldMap)obj;
			// ToVector2 reads argument 2 as a two-component vector, matching the Vector2 type of
			// MapMinPos.
			UnityEngine.Vector2 mapMinPos = ToLua.ToVector2(L, 2);
			worldMap.MapMinPos = mapMinPos;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index MapMinPos on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_MapMaxPos(IntPtr L)
	{
		object obj = null;
		try
		{
			obj = ToLua.ToObject(L, 1);
			UIWorldMap worldMap = (UIWorldMap)obj;
			// This setter follows the same steps as set_MapMinPos. No ordering between the two
			// bounds is checked here, so setting MapMaxPos below MapMinPos passes through to
			// UIWorldMap unchanged.
			UnityEngine.Vector2 mapMaxPos = ToLua.ToVector2(L, 2);
			worldMap.MapMaxPos = mapMaxPos;
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, obj, "attempt to index MapMaxPos on a nil value");
		}
	}
}
