/*
 * Exposes the static LocalNotification API to Lua scripts through the ToLua binding layer.
 * Register builds a Lua class for LocalNotification and binds its callbacks to it, so it must run
 * on a LuaState before any script uses those names. Each callback reads its arguments from the Lua
 * stack and picks a C# overload by argument count and, for the two send methods, by a type test on
 * each slot. It then calls LocalNotification and pushes any result back. Mismatched arguments
 * become Lua errors through luaL_throw, and any C# exception is caught and passed to
 * toluaL_exception, so none escapes into native code.
 */
using System;
using LuaInterface;
using UnityEngine;

/// <summary>
/// Holds only static members and keeps no state, so every call works purely from the Lua stack it
/// is given.
/// </summary>
public class LocalNotificationWrap
{
	/// <summary>
	/// Registration is bracketed: BeginClass opens the class for LocalNotification with object as
	/// its base type, each RegFunction adds one Lua-visible name to it, and EndClass closes it. The
	/// names given here are what Lua scripts call, and each is bound to the private static callback
	/// below that handles the same operation.
	/// </summary>
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(LocalNotification), typeof(object), null);
		L.RegFunction("SendNotification", new LuaCSFunction(SendNotification));
		L.RegFunction("SendRepeatingNotification", new LuaCSFunction(SendRepeatingNotification));
		L.RegFunction("CancelNotification", new LuaCSFunction(CancelNotification));
		L.RegFunction("ClearNotifications", new LuaCSFunction(ClearNotifications));
		L.RegFunction("CreateChannel", new LuaCSFunction(CreateChannel));
		// New is the Lua-side constructor and is bound to _CreateLocalNotification, which accepts
		// only a call with no arguments.
		L.RegFunction("New", new LuaCSFunction(_CreateLocalNotification));
		// __tostring is served by ToLua's shared op_ToString helper rather than by a callback
		// defined in this class.
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		L.EndClass();
	}

	/// <summary>
	/// MonoPInvokeCallback marks the method as a native callback of the LuaCSFunction delegate
	/// type, which ahead-of-time compiled platforms require before native Lua code can call a
	/// static C# method. Every callback in this class carries it for the same reason.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateLocalNotification(IntPtr L)
	{
		try
		{
			// lua_gettop gives the number of arguments on the Lua stack for this call.
			int count = LuaDLL.lua_gettop(L);
			// Only the empty call is accepted; New with any argument at all falls through to the
			// error below.
			if (count == 0)
			{
				LocalNotification obj = new LocalNotification();
				// The new instance is pushed onto the Lua stack, and returning 1 tells Lua that
				// the call yields exactly one value.
				ToLua.PushObject(L, obj);
				return 1;
			}
			// luaL_throw raises a Lua error carrying this message; its int return value exists
			// only to satisfy the callback signature.
			return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: LocalNotification.New");
		}
		catch (Exception e)
		{
			// Any C# exception, whether from the constructor or from reading the stack, is turned
			// into a Lua error here instead of crossing the native boundary. Every callback below
			// ends with the same catch.
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Dispatches a Lua call to one of the LocalNotification.SendNotification overloads. Branches
	/// are tried top to bottom and the first whose count and type check both pass wins, so swapping
	/// two branches of equal count can change which overload a call reaches if a Lua value
	/// satisfies more than one type test. There are three layout families: no id with a TimeSpan
	/// delay in slot 1, an int id followed by a TimeSpan delay, and an int id followed by a long
	/// delay. Each successful branch pushes the int the overload returns.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SendNotification(IntPtr L)
	{
		try
		{
			// The argument count is the first filter for every fixed-size branch; only the
			// variadic branches further down rely on the type checks alone.
			int count = LuaDLL.lua_gettop(L);
			// The shortest layout is (delay, title, message, bgColor, sound). Every
			// omitted trailing argument gets a fixed default: true, true, empty string, null, and
			// then "default".
			if (count == 5 && TypeChecker.CheckTypes<TimeSpan, string, string, Color32, bool>(L, 1))
			{
				// The To readers are used in these branches because CheckTypes above has already
				// tested every slot, so no second check is needed.
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 1);
				string title = ToLua.ToString(L, 2);
				string message = ToLua.ToString(L, 3);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 4);
				// lua_toboolean returns false only for nil and false, following Lua truthiness.
				bool sound = LuaDLL.lua_toboolean(L, 5);
				// This overload takes no id; whatever int it returns is passed to Lua unchanged.
				int ret = LocalNotification.SendNotification(delay, title, message, bgColor, sound, true, true, string.Empty, null, "default");
				// lua_pushinteger hands the result to Lua as an integer, and returning 1 declares
				// one return value.
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Six arguments can match three layouts: this no-id form with a trailing vibrate flag,
			// the id form with a TimeSpan delay, and the id form with a long delay. Only the types
			// tested in slots 1 and 2 tell them apart.
			if (count == 6 && TypeChecker.CheckTypes<TimeSpan, string, string, Color32, bool, bool>(L, 1))
			{
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 1);
				string title = ToLua.ToString(L, 2);
				string message = ToLua.ToString(L, 3);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 4);
				bool sound = LuaDLL.lua_toboolean(L, 5);
				bool vibrate = LuaDLL.lua_toboolean(L, 6);
				int ret = LocalNotification.SendNotification(delay, title, message, bgColor, sound, vibrate, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// In the id forms slot 1 holds the id and every later field moves one slot right, so
			// sound sits in slot 6 instead of 5.
			if (count == 6 && TypeChecker.CheckTypes<int, TimeSpan, string, string, Color32, bool>(L, 1))
			{
				// lua_tonumber yields a double and the cast drops the fraction, so an id of 3.7
				// reaches LocalNotification as 3.
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				int ret = LocalNotification.SendNotification(id, delay, title, message, bgColor, sound, true, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Same layout as the branch above with the delay as a 64-bit integer; at six arguments
			// the TimeSpan form is tested first.
			if (count == 6 && TypeChecker.CheckTypes<int, long, string, string, Color32, bool>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				// The long delay is forwarded as it is; this wrapper never converts it to a
				// TimeSpan.
				long delay = LuaDLL.tolua_toint64(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				int ret = LocalNotification.SendNotification(id, delay, title, message, bgColor, sound, true, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// At seven arguments the long-delay id form is tested before the TimeSpan one, the
			// reverse of the six-argument group.
			if (count == 7 && TypeChecker.CheckTypes<int, long, string, string, Color32, bool, bool>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				long delay = LuaDLL.tolua_toint64(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				bool vibrate = LuaDLL.lua_toboolean(L, 7);
				int ret = LocalNotification.SendNotification(id, delay, title, message, bgColor, sound, vibrate, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Seven arguments with an id and a TimeSpan delay add vibrate in slot 7; lights keeps
			// its default.
			if (count == 7 && TypeChecker.CheckTypes<int, TimeSpan, string, string, Color32, bool, bool>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				bool vibrate = LuaDLL.lua_toboolean(L, 7);
				int ret = LocalNotification.SendNotification(id, delay, title, message, bgColor, sound, vibrate, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// The no-id form reaches lights at seven arguments, one field further than the id
			// forms of the same count, because it has no id slot.
			if (count == 7 && TypeChecker.CheckTypes<TimeSpan, string, string, Color32, bool, bool, bool>(L, 1))
			{
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 1);
				string title = ToLua.ToString(L, 2);
				string message = ToLua.ToString(L, 3);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 4);
				bool sound = LuaDLL.lua_toboolean(L, 5);
				bool vibrate = LuaDLL.lua_toboolean(L, 6);
				bool lights = LuaDLL.lua_toboolean(L, 7);
				int ret = LocalNotification.SendNotification(delay, title, message, bgColor, sound, vibrate, lights, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Eight arguments without an id add bigIcon in slot 8, while soundName and channel
			// keep their defaults.
			if (count == 8 && TypeChecker.CheckTypes<TimeSpan, string, string, Color32, bool, bool, bool, string>(L, 1))
			{
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 1);
				string title = ToLua.ToString(L, 2);
				string message = ToLua.ToString(L, 3);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 4);
				bool sound = LuaDLL.lua_toboolean(L, 5);
				bool vibrate = LuaDLL.lua_toboolean(L, 6);
				bool lights = LuaDLL.lua_toboolean(L, 7);
				string bigIcon = ToLua.ToString(L, 8);
				// bigIcon is passed through as read; a nil in slot 8 would already have failed the
				// string check above only if CheckTypes rejects nil for strings, so no extra
				// handling happens here.
				int ret = LocalNotification.SendNotification(delay, title, message, bgColor, sound, vibrate, lights, bigIcon, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// With an id, eight arguments stop at lights, so bigIcon stays empty; here the
			// TimeSpan form is tried before the long form again.
			if (count == 8 && TypeChecker.CheckTypes<int, TimeSpan, string, string, Color32, bool, bool, bool>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				bool vibrate = LuaDLL.lua_toboolean(L, 7);
				bool lights = LuaDLL.lua_toboolean(L, 8);
				int ret = LocalNotification.SendNotification(id, delay, title, message, bgColor, sound, vibrate, lights, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// The long-delay twin of the branch above, reached only when slot 2 fails the TimeSpan
			// check but passes the long check.
			if (count == 8 && TypeChecker.CheckTypes<int, long, string, string, Color32, bool, bool, bool>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				long delay = LuaDLL.tolua_toint64(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				bool vibrate = LuaDLL.lua_toboolean(L, 7);
				bool lights = LuaDLL.lua_toboolean(L, 8);
				int ret = LocalNotification.SendNotification(id, delay, title, message, bgColor, sound, vibrate, lights, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Nine arguments with an id and a long delay add bigIcon in slot 9.
			if (count == 9 && TypeChecker.CheckTypes<int, long, string, string, Color32, bool, bool, bool, string>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				long delay = LuaDLL.tolua_toint64(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				bool vibrate = LuaDLL.lua_toboolean(L, 7);
				bool lights = LuaDLL.lua_toboolean(L, 8);
				string bigIcon = ToLua.ToString(L, 9);
				int ret = LocalNotification.SendNotification(id, delay, title, message, bgColor, sound, vibrate, lights, bigIcon, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Nine arguments without an id reach soundName in slot 9; across all fixed counts the
			// no-id form carries one more field than an id form of equal count.
			if (count == 9 && TypeChecker.CheckTypes<TimeSpan, string, string, Color32, bool, bool, bool, string, string>(L, 1))
			{
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 1);
				string title = ToLua.ToString(L, 2);
				string message = ToLua.ToString(L, 3);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 4);
				bool sound = LuaDLL.lua_toboolean(L, 5);
				bool vibrate = LuaDLL.lua_toboolean(L, 6);
				bool lights = LuaDLL.lua_toboolean(L, 7);
				string bigIcon = ToLua.ToString(L, 8);
				string soundName = ToLua.ToString(L, 9);
				// soundName comes from slot 9 while channel still takes its default.
				int ret = LocalNotification.SendNotification(delay, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Nine arguments with an id and a TimeSpan delay, tested after the no-id form of the
			// same count.
			if (count == 9 && TypeChecker.CheckTypes<int, TimeSpan, string, string, Color32, bool, bool, bool, string>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				bool vibrate = LuaDLL.lua_toboolean(L, 7);
				bool lights = LuaDLL.lua_toboolean(L, 8);
				string bigIcon = ToLua.ToString(L, 9);
				int ret = LocalNotification.SendNotification(id, delay, title, message, bgColor, sound, vibrate, lights, bigIcon, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Ten arguments with an id add soundName in slot 10; channel keeps its default.
			if (count == 10 && TypeChecker.CheckTypes<int, long, string, string, Color32, bool, bool, bool, string, string>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				long delay = LuaDLL.tolua_toint64(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				bool vibrate = LuaDLL.lua_toboolean(L, 7);
				bool lights = LuaDLL.lua_toboolean(L, 8);
				string bigIcon = ToLua.ToString(L, 9);
				string soundName = ToLua.ToString(L, 10);
				int ret = LocalNotification.SendNotification(id, delay, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// The TimeSpan twin of the branch above, tested after the long form at this count.
			if (count == 10 && TypeChecker.CheckTypes<int, TimeSpan, string, string, Color32, bool, bool, bool, string, string>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				bool vibrate = LuaDLL.lua_toboolean(L, 7);
				bool lights = LuaDLL.lua_toboolean(L, 8);
				string bigIcon = ToLua.ToString(L, 9);
				string soundName = ToLua.ToString(L, 10);
				int ret = LocalNotification.SendNotification(id, delay, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Ten arguments without an id form the complete fixed layout, so channel comes from
			// slot 10 and nothing is filled from defaults.
			if (count == 10 && TypeChecker.CheckTypes<TimeSpan, string, string, Color32, bool, bool, bool, string, string, string>(L, 1))
			{
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 1);
				string title = ToLua.ToString(L, 2);
				string message = ToLua.ToString(L, 3);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 4);
				bool sound = LuaDLL.lua_toboolean(L, 5);
				bool vibrate = LuaDLL.lua_toboolean(L, 6);
				bool lights = LuaDLL.lua_toboolean(L, 7);
				string bigIcon = ToLua.ToString(L, 8);
				string soundName = ToLua.ToString(L, 9);
				string channel = ToLua.ToString(L, 10);
				int ret = LocalNotification.SendNotification(delay, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel);
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Eleven arguments form the complete fixed id layout, with channel in slot 11; the
			// TimeSpan form is tried before the long form.
			if (count == 11 && TypeChecker.CheckTypes<int, TimeSpan, string, string, Color32, bool, bool, bool, string, string, string>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				bool vibrate = LuaDLL.lua_toboolean(L, 7);
				bool lights = LuaDLL.lua_toboolean(L, 8);
				string bigIcon = ToLua.ToString(L, 9);
				string soundName = ToLua.ToString(L, 10);
				string channel = ToLua.ToString(L, 11);
				int ret = LocalNotification.SendNotification(id, delay, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel);
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Long-delay twin of the complete fixed id layout.
			if (count == 11 && TypeChecker.CheckTypes<int, long, string, string, Color32, bool, bool, bool, string, string, string>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				long delay = LuaDLL.tolua_toint64(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				bool vibrate = LuaDLL.lua_toboolean(L, 7);
				bool lights = LuaDLL.lua_toboolean(L, 8);
				string bigIcon = ToLua.ToString(L, 9);
				string soundName = ToLua.ToString(L, 10);
				string channel = ToLua.ToString(L, 11);
				int ret = LocalNotification.SendNotification(id, delay, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel);
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Variadic form. Any arguments from slot 12 onward must all be
			// LocalNotification.Action, and their number is count - 11. For example, 13 arguments
			// give 2 actions. There is no count check, so this branch can also match exactly 11
			// arguments with zero actions, but the fixed-count branch above would already have
			// taken that call.
			if (TypeChecker.CheckTypes<int, long, string, string, Color32, bool, bool, bool, string, string, string>(L, 1) && TypeChecker.CheckParamsType<LocalNotification.Action>(L, 12, count - 11))
			{
				// Reached only after every fixed-count branch has failed, which is the case when
				// actions follow the channel.
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				long delay = LuaDLL.tolua_toint64(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				bool vibrate = LuaDLL.lua_toboolean(L, 7);
				bool lights = LuaDLL.lua_toboolean(L, 8);
				string bigIcon = ToLua.ToString(L, 9);
				string soundName = ToLua.ToString(L, 10);
				string channel = ToLua.ToString(L, 11);
				// ToParamsObject gathers slots 12 to count into an array in stack order, so the
				// first action written in Lua becomes actions[0].
				LocalNotification.Action[] actions = ToLua.ToParamsObject<LocalNotification.Action>(L, 12, count - 11);
				int ret = LocalNotification.SendNotification(id, delay, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel, actions);
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Same variadic layout with a TimeSpan delay, tried only after the long-delay variant
			// fails.
			if (TypeChecker.CheckTypes<int, TimeSpan, string, string, Color32, bool, bool, bool, string, string, string>(L, 1) && TypeChecker.CheckParamsType<LocalNotification.Action>(L, 12, count - 11))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				bool vibrate = LuaDLL.lua_toboolean(L, 7);
				bool lights = LuaDLL.lua_toboolean(L, 8);
				string bigIcon = ToLua.ToString(L, 9);
				string soundName = ToLua.ToString(L, 10);
				string channel = ToLua.ToString(L, 11);
				// Here too the actions array holds count - 11 entries, starting at slot 12.
				LocalNotification.Action[] actions = ToLua.ToParamsObject<LocalNotification.Action>(L, 12, count - 11);
				int ret = LocalNotification.SendNotification(id, delay, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel, actions);
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// With no id, the actions start one slot earlier, at 11, and their number is count - 10.
			if (TypeChecker.CheckTypes<TimeSpan, string, string, Color32, bool, bool, bool, string, string, string>(L, 1) && TypeChecker.CheckParamsType<LocalNotification.Action>(L, 11, count - 10))
			{
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 1);
				string title = ToLua.ToString(L, 2);
				string message = ToLua.ToString(L, 3);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 4);
				bool sound = LuaDLL.lua_toboolean(L, 5);
				bool vibrate = LuaDLL.lua_toboolean(L, 6);
				bool lights = LuaDLL.lua_toboolean(L, 7);
				string bigIcon = ToLua.ToString(L, 8);
				string soundName = ToLua.ToString(L, 9);
				string channel = ToLua.ToString(L, 10);
				// Actions run from slot 11 to the top of the stack, so 12 arguments give 2
				// actions.
				LocalNotification.Action[] actions = ToLua.ToParamsObject<LocalNotification.Action>(L, 11, count - 10);
				int ret = LocalNotification.SendNotification(delay, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel, actions);
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Reached when no layout matches, for example a number where the Color32 in the
			// bgColor slot is expected.
			return LuaDLL.luaL_throw(L, "invalid arguments to method: LocalNotification.SendNotification");
		}
		catch (Exception e)
		{
			// Exceptions thrown inside LocalNotification.SendNotification itself also end here and
			// surface in Lua as errors.
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Mirrors SendNotification with a second duration, timeout, placed right after delay, so every
	/// later field sits one slot further right than in SendNotification. The id forms take delay
	/// and timeout as a pair of one type, both TimeSpan or both long; no branch declares a mixed
	/// pair, so such a call ends at the error below. Branches are tried top to bottom and the first
	/// match wins, and the returned int is pushed as the single result.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SendRepeatingNotification(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			// The shortest form is (delay, timeout, title, message, bgColor, sound),
			// with the same trailing defaults as SendNotification.
			if (count == 6 && TypeChecker.CheckTypes<TimeSpan, TimeSpan, string, string, Color32, bool>(L, 1))
			{
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 1);
				// timeout is read the same way as delay and passed straight through; this wrapper
				// never compares the two values.
				TimeSpan timeout = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				int ret = LocalNotification.SendRepeatingNotification(delay, timeout, title, message, bgColor, sound, true, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Seven arguments without an id add vibrate in slot 7; lights and the later fields
			// keep their defaults.
			if (count == 7 && TypeChecker.CheckTypes<TimeSpan, TimeSpan, string, string, Color32, bool, bool>(L, 1))
			{
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 1);
				TimeSpan timeout = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				bool vibrate = LuaDLL.lua_toboolean(L, 7);
				int ret = LocalNotification.SendRepeatingNotification(delay, timeout, title, message, bgColor, sound, vibrate, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Seven arguments can match three layouts, as six do for SendNotification: this id
			// form with a TimeSpan pair, the id form with a long pair, and the no-id form above
			// with vibrate.
			if (count == 7 && TypeChecker.CheckTypes<int, TimeSpan, TimeSpan, string, string, Color32, bool>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 2);
				TimeSpan timeout = StackTraits<TimeSpan>.To.Invoke(L, 3);
				string title = ToLua.ToString(L, 4);
				string message = ToLua.ToString(L, 5);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 6);
				bool sound = LuaDLL.lua_toboolean(L, 7);
				int ret = LocalNotification.SendRepeatingNotification(id, delay, timeout, title, message, bgColor, sound, true, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Both durations are read with tolua_toint64 from slots 2 and 3.
			if (count == 7 && TypeChecker.CheckTypes<int, long, long, string, string, Color32, bool>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				long delay = LuaDLL.tolua_toint64(L, 2);
				// A timeout read here is forwarded as a long, with no conversion to TimeSpan.
				long timeout = LuaDLL.tolua_toint64(L, 3);
				string title = ToLua.ToString(L, 4);
				string message = ToLua.ToString(L, 5);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 6);
				bool sound = LuaDLL.lua_toboolean(L, 7);
				int ret = LocalNotification.SendRepeatingNotification(id, delay, timeout, title, message, bgColor, sound, true, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// At eight arguments the long-pair id form is tested first, ahead of the TimeSpan
			// pair.
			if (count == 8 && TypeChecker.CheckTypes<int, long, long, string, string, Color32, bool, bool>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				long delay = LuaDLL.tolua_toint64(L, 2);
				long timeout = LuaDLL.tolua_toint64(L, 3);
				string title = ToLua.ToString(L, 4);
				string message = ToLua.ToString(L, 5);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 6);
				bool sound = LuaDLL.lua_toboolean(L, 7);
				bool vibrate = LuaDLL.lua_toboolean(L, 8);
				int ret = LocalNotification.SendRepeatingNotification(id, delay, timeout, title, message, bgColor, sound, vibrate, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Eight arguments with a TimeSpan pair add vibrate in slot 8; lights keeps its
			// default.
			if (count == 8 && TypeChecker.CheckTypes<int, TimeSpan, TimeSpan, string, string, Color32, bool, bool>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 2);
				TimeSpan timeout = StackTraits<TimeSpan>.To.Invoke(L, 3);
				string title = ToLua.ToString(L, 4);
				string message = ToLua.ToString(L, 5);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 6);
				bool sound = LuaDLL.lua_toboolean(L, 7);
				bool vibrate = LuaDLL.lua_toboolean(L, 8);
				int ret = LocalNotification.SendRepeatingNotification(id, delay, timeout, title, message, bgColor, sound, vibrate, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Eight arguments without an id reach lights in slot 8.
			if (count == 8 && TypeChecker.CheckTypes<TimeSpan, TimeSpan, string, string, Color32, bool, bool, bool>(L, 1))
			{
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 1);
				TimeSpan timeout = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				bool vibrate = LuaDLL.lua_toboolean(L, 7);
				bool lights = LuaDLL.lua_toboolean(L, 8);
				int ret = LocalNotification.SendRepeatingNotification(delay, timeout, title, message, bgColor, sound, vibrate, lights, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Nine arguments without an id add bigIcon in slot 9.
			if (count == 9 && TypeChecker.CheckTypes<TimeSpan, TimeSpan, string, string, Color32, bool, bool, bool, string>(L, 1))
			{
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 1);
				TimeSpan timeout = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				bool vibrate = LuaDLL.lua_toboolean(L, 7);
				bool lights = LuaDLL.lua_toboolean(L, 8);
				string bigIcon = ToLua.ToString(L, 9);
				int ret = LocalNotification.SendRepeatingNotification(delay, timeout, title, message, bgColor, sound, vibrate, lights, bigIcon, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Nine arguments with an id and a TimeSpan pair stop at lights in slot 9, so bigIcon
			// stays empty.
			if (count == 9 && TypeChecker.CheckTypes<int, TimeSpan, TimeSpan, string, string, Color32, bool, bool, bool>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 2);
				TimeSpan timeout = StackTraits<TimeSpan>.To.Invoke(L, 3);
				string title = ToLua.ToString(L, 4);
				string message = ToLua.ToString(L, 5);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 6);
				bool sound = LuaDLL.lua_toboolean(L, 7);
				bool vibrate = LuaDLL.lua_toboolean(L, 8);
				bool lights = LuaDLL.lua_toboolean(L, 9);
				int ret = LocalNotification.SendRepeatingNotification(id, delay, timeout, title, message, bgColor, sound, vibrate, lights, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Long-pair twin of the branch above, tried after it.
			if (count == 9 && TypeChecker.CheckTypes<int, long, long, string, string, Color32, bool, bool, bool>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				long delay = LuaDLL.tolua_toint64(L, 2);
				long timeout = LuaDLL.tolua_toint64(L, 3);
				string title = ToLua.ToString(L, 4);
				string message = ToLua.ToString(L, 5);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 6);
				bool sound = LuaDLL.lua_toboolean(L, 7);
				bool vibrate = LuaDLL.lua_toboolean(L, 8);
				bool lights = LuaDLL.lua_toboolean(L, 9);
				int ret = LocalNotification.SendRepeatingNotification(id, delay, timeout, title, message, bgColor, sound, vibrate, lights, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Ten arguments with an id and a long pair add bigIcon in slot 10.
			if (count == 10 && TypeChecker.CheckTypes<int, long, long, string, string, Color32, bool, bool, bool, string>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				long delay = LuaDLL.tolua_toint64(L, 2);
				long timeout = LuaDLL.tolua_toint64(L, 3);
				string title = ToLua.ToString(L, 4);
				string message = ToLua.ToString(L, 5);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 6);
				bool sound = LuaDLL.lua_toboolean(L, 7);
				bool vibrate = LuaDLL.lua_toboolean(L, 8);
				bool lights = LuaDLL.lua_toboolean(L, 9);
				string bigIcon = ToLua.ToString(L, 10);
				int ret = LocalNotification.SendRepeatingNotification(id, delay, timeout, title, message, bgColor, sound, vibrate, lights, bigIcon, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Ten arguments without an id reach soundName in slot 10; channel keeps its default.
			if (count == 10 && TypeChecker.CheckTypes<TimeSpan, TimeSpan, string, string, Color32, bool, bool, bool, string, string>(L, 1))
			{
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 1);
				TimeSpan timeout = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				bool vibrate = LuaDLL.lua_toboolean(L, 7);
				bool lights = LuaDLL.lua_toboolean(L, 8);
				string bigIcon = ToLua.ToString(L, 9);
				string soundName = ToLua.ToString(L, 10);
				int ret = LocalNotification.SendRepeatingNotification(delay, timeout, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// TimeSpan-pair twin of the ten-argument id form, tested after the no-id layout of the
			// same count.
			if (count == 10 && TypeChecker.CheckTypes<int, TimeSpan, TimeSpan, string, string, Color32, bool, bool, bool, string>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 2);
				TimeSpan timeout = StackTraits<TimeSpan>.To.Invoke(L, 3);
				string title = ToLua.ToString(L, 4);
				string message = ToLua.ToString(L, 5);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 6);
				bool sound = LuaDLL.lua_toboolean(L, 7);
				bool vibrate = LuaDLL.lua_toboolean(L, 8);
				bool lights = LuaDLL.lua_toboolean(L, 9);
				string bigIcon = ToLua.ToString(L, 10);
				int ret = LocalNotification.SendRepeatingNotification(id, delay, timeout, title, message, bgColor, sound, vibrate, lights, bigIcon, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Eleven arguments with an id add soundName in slot 11.
			if (count == 11 && TypeChecker.CheckTypes<int, long, long, string, string, Color32, bool, bool, bool, string, string>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				long delay = LuaDLL.tolua_toint64(L, 2);
				long timeout = LuaDLL.tolua_toint64(L, 3);
				string title = ToLua.ToString(L, 4);
				string message = ToLua.ToString(L, 5);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 6);
				bool sound = LuaDLL.lua_toboolean(L, 7);
				bool vibrate = LuaDLL.lua_toboolean(L, 8);
				bool lights = LuaDLL.lua_toboolean(L, 9);
				string bigIcon = ToLua.ToString(L, 10);
				string soundName = ToLua.ToString(L, 11);
				int ret = LocalNotification.SendRepeatingNotification(id, delay, timeout, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// TimeSpan-pair twin of the branch above.
			if (count == 11 && TypeChecker.CheckTypes<int, TimeSpan, TimeSpan, string, string, Color32, bool, bool, bool, string, string>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 2);
				TimeSpan timeout = StackTraits<TimeSpan>.To.Invoke(L, 3);
				string title = ToLua.ToString(L, 4);
				string message = ToLua.ToString(L, 5);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 6);
				bool sound = LuaDLL.lua_toboolean(L, 7);
				bool vibrate = LuaDLL.lua_toboolean(L, 8);
				bool lights = LuaDLL.lua_toboolean(L, 9);
				string bigIcon = ToLua.ToString(L, 10);
				string soundName = ToLua.ToString(L, 11);
				int ret = LocalNotification.SendRepeatingNotification(id, delay, timeout, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Eleven arguments without an id form the complete fixed layout, with channel in slot
			// 11.
			if (count == 11 && TypeChecker.CheckTypes<TimeSpan, TimeSpan, string, string, Color32, bool, bool, bool, string, string, string>(L, 1))
			{
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 1);
				TimeSpan timeout = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				bool vibrate = LuaDLL.lua_toboolean(L, 7);
				bool lights = LuaDLL.lua_toboolean(L, 8);
				string bigIcon = ToLua.ToString(L, 9);
				string soundName = ToLua.ToString(L, 10);
				string channel = ToLua.ToString(L, 11);
				int ret = LocalNotification.SendRepeatingNotification(delay, timeout, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel);
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Twelve arguments form the complete fixed id layout, with channel in slot 12; the
			// TimeSpan pair is tried before the long pair here.
			if (count == 12 && TypeChecker.CheckTypes<int, TimeSpan, TimeSpan, string, string, Color32, bool, bool, bool, string, string, string>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 2);
				TimeSpan timeout = StackTraits<TimeSpan>.To.Invoke(L, 3);
				string title = ToLua.ToString(L, 4);
				string message = ToLua.ToString(L, 5);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 6);
				bool sound = LuaDLL.lua_toboolean(L, 7);
				bool vibrate = LuaDLL.lua_toboolean(L, 8);
				bool lights = LuaDLL.lua_toboolean(L, 9);
				string bigIcon = ToLua.ToString(L, 10);
				string soundName = ToLua.ToString(L, 11);
				string channel = ToLua.ToString(L, 12);
				int ret = LocalNotification.SendRepeatingNotification(id, delay, timeout, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel);
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Long-pair twin of the complete fixed id layout.
			if (count == 12 && TypeChecker.CheckTypes<int, long, long, string, string, Color32, bool, bool, bool, string, string, string>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				long delay = LuaDLL.tolua_toint64(L, 2);
				long timeout = LuaDLL.tolua_toint64(L, 3);
				string title = ToLua.ToString(L, 4);
				string message = ToLua.ToString(L, 5);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 6);
				bool sound = LuaDLL.lua_toboolean(L, 7);
				bool vibrate = LuaDLL.lua_toboolean(L, 8);
				bool lights = LuaDLL.lua_toboolean(L, 9);
				string bigIcon = ToLua.ToString(L, 10);
				string soundName = ToLua.ToString(L, 11);
				string channel = ToLua.ToString(L, 12);
				int ret = LocalNotification.SendRepeatingNotification(id, delay, timeout, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel);
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Variadic form with an id. Actions start at slot 13 and their number is count - 12. For
			// example, 14 arguments give 2 actions.
			if (TypeChecker.CheckTypes<int, long, long, string, string, Color32, bool, bool, bool, string, string, string>(L, 1) && TypeChecker.CheckParamsType<LocalNotification.Action>(L, 13, count - 12))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				long delay = LuaDLL.tolua_toint64(L, 2);
				long timeout = LuaDLL.tolua_toint64(L, 3);
				string title = ToLua.ToString(L, 4);
				string message = ToLua.ToString(L, 5);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 6);
				bool sound = LuaDLL.lua_toboolean(L, 7);
				bool vibrate = LuaDLL.lua_toboolean(L, 8);
				bool lights = LuaDLL.lua_toboolean(L, 9);
				string bigIcon = ToLua.ToString(L, 10);
				string soundName = ToLua.ToString(L, 11);
				string channel = ToLua.ToString(L, 12);
				// Actions occupy slots 13 to count in stack order.
				LocalNotification.Action[] actions = ToLua.ToParamsObject<LocalNotification.Action>(L, 13, count - 12);
				int ret = LocalNotification.SendRepeatingNotification(id, delay, timeout, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel, actions);
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Same variadic layout with a TimeSpan pair, tried only after the long-pair variant
			// fails.
			if (TypeChecker.CheckTypes<int, TimeSpan, TimeSpan, string, string, Color32, bool, bool, bool, string, string, string>(L, 1) && TypeChecker.CheckParamsType<LocalNotification.Action>(L, 13, count - 12))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 2);
				TimeSpan timeout = StackTraits<TimeSpan>.To.Invoke(L, 3);
				string title = ToLua.ToString(L, 4);
				string message = ToLua.ToString(L, 5);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 6);
				bool sound = LuaDLL.lua_toboolean(L, 7);
				bool vibrate = LuaDLL.lua_toboolean(L, 8);
				bool lights = LuaDLL.lua_toboolean(L, 9);
				string bigIcon = ToLua.ToString(L, 10);
				string soundName = ToLua.ToString(L, 11);
				string channel = ToLua.ToString(L, 12);
				LocalNotification.Action[] actions = ToLua.ToParamsObject<LocalNotification.Action>(L, 13, count - 12);
				int ret = LocalNotification.SendRepeatingNotification(id, delay, timeout, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel, actions);
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Variadic form without an id. Actions start at slot 12 and their number is count - 11.
			if (TypeChecker.CheckTypes<TimeSpan, TimeSpan, string, string, Color32, bool, bool, bool, string, string, string>(L, 1) && TypeChecker.CheckParamsType<LocalNotification.Action>(L, 12, count - 11))
			{
				TimeSpan delay = StackTraits<TimeSpan>.To.Invoke(L, 1);
				TimeSpan timeout = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string title = ToLua.ToString(L, 3);
				string message = ToLua.ToString(L, 4);
				Color32 bgColor = StackTraits<Color32>.To.Invoke(L, 5);
				bool sound = LuaDLL.lua_toboolean(L, 6);
				bool vibrate = LuaDLL.lua_toboolean(L, 7);
				bool lights = LuaDLL.lua_toboolean(L, 8);
				string bigIcon = ToLua.ToString(L, 9);
				string soundName = ToLua.ToString(L, 10);
				string channel = ToLua.ToString(L, 11);
				// Actions run from slot 12 to the top of the stack, so 13 arguments give 2
				// actions.
				LocalNotification.Action[] actions = ToLua.ToParamsObject<LocalNotification.Action>(L, 12, count - 11);
				int ret = LocalNotification.SendRepeatingNotification(delay, timeout, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel, actions);
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Reached when no layout matches, including any mixed TimeSpan and long pair for delay
			// and timeout.
			return LuaDLL.luaL_throw(L, "invalid arguments to method: LocalNotification.SendRepeatingNotification");
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Takes exactly one argument, the id. CheckArgsCount raises a Lua error for any other count,
	/// and luaL_checknumber raises one if slot 1 is neither a number nor a string convertible to a
	/// number.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int CancelNotification(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			// The double is cast to int with its fraction dropped, so 12.9 cancels id 12.
			int id = (int)LuaDLL.luaL_checknumber(L, 1);
			LocalNotification.CancelNotification(id);
			// Returning 0 pushes nothing, so the Lua call yields no values.
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Accepts no arguments; passing any raises an error from CheckArgsCount before
	/// LocalNotification is reached.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ClearNotifications(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			LocalNotification.ClearNotifications();
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Unlike the send wrappers, this picks a branch by argument count alone and reads each slot
	/// with a Check reader, which raises a Lua error on a wrong type instead of trying another
	/// layout. Each count from 4 to 9 adds one trailing field over the previous one, and nothing is
	/// pushed, so every branch returns 0.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int CreateChannel(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);
			if (count == 4)
			{
				string identifier = ToLua.CheckString(L, 1);
				string name = ToLua.CheckString(L, 2);
				string description = ToLua.CheckString(L, 3);
				Color32 lightColor = StackTraits<Color32>.Check.Invoke(L, 4);
				// With four arguments, enableLights becomes true, soundName null, importance
				// Importance.Default, vibrate true and vibrationPattern null.
				LocalNotification.CreateChannel(identifier, name, description, lightColor, true, null, LocalNotification.Importance.Default, true, null);
				return 0;
			}
			// Five arguments let the caller set enableLights; the later fields keep the defaults
			// listed above.
			if (count == 5)
			{
				string identifier = ToLua.CheckString(L, 1);
				string name = ToLua.CheckString(L, 2);
				string description = ToLua.CheckString(L, 3);
				Color32 lightColor = StackTraits<Color32>.Check.Invoke(L, 4);
				bool enableLights = LuaDLL.luaL_checkboolean(L, 5);
				LocalNotification.CreateChannel(identifier, name, description, lightColor, enableLights, null, LocalNotification.Importance.Default, true, null);
				return 0;
			}
			// From six arguments on, soundName comes from the caller instead of null.
			if (count == 6)
			{
				string identifier = ToLua.CheckString(L, 1);
				string name = ToLua.CheckString(L, 2);
				string description = ToLua.CheckString(L, 3);
				Color32 lightColor = StackTraits<Color32>.Check.Invoke(L, 4);
				bool enableLights = LuaDLL.luaL_checkboolean(L, 5);
				string soundName = ToLua.CheckString(L, 6);
				LocalNotification.CreateChannel(identifier, name, description, lightColor, enableLights, soundName, LocalNotification.Importance.Default, true, null);
				return 0;
			}
			if (count == 7)
			{
				string identifier = ToLua.CheckString(L, 1);
				string name = ToLua.CheckString(L, 2);
				string description = ToLua.CheckString(L, 3);
				Color32 lightColor = StackTraits<Color32>.Check.Invoke(L, 4);
				bool enableLights = LuaDLL.luaL_checkboolean(L, 5);
				string soundName = ToLua.CheckString(L, 6);
				// CheckObject tests slot 7 against the Importance enum type and returns an object,
				// which the cast turns back into the enum value.
				LocalNotification.Importance importance = (LocalNotification.Importance)ToLua.CheckObject(L, 7, typeof(LocalNotification.Importance));
				LocalNotification.CreateChannel(identifier, name, description, lightColor, enableLights, soundName, importance, true, null);
				return 0;
			}
			if (count == 8)
			{
				string identifier = ToLua.CheckString(L, 1);
				string name = ToLua.CheckString(L, 2);
				string description = ToLua.CheckString(L, 3);
				Color32 lightColor = StackTraits<Color32>.Check.Invoke(L, 4);
				bool enableLights = LuaDLL.luaL_checkboolean(L, 5);
				string soundName = ToLua.CheckString(L, 6);
				LocalNotification.Importance importance = (LocalNotification.Importance)ToLua.CheckObject(L, 7, typeof(LocalNotification.Importance));
				// vibrate from slot 8 replaces the true default; the vibration pattern stays null
				// until nine arguments are given.
				bool vibrate = LuaDLL.luaL_checkboolean(L, 8);
				LocalNotification.CreateChannel(identifier, name, description, lightColor, enableLights, soundName, importance, vibrate, null);
				return 0;
			}
			if (count == 9)
			{
				string identifier = ToLua.CheckString(L, 1);
				string name = ToLua.CheckString(L, 2);
				string description = ToLua.CheckString(L, 3);
				Color32 lightColor = StackTraits<Color32>.Check.Invoke(L, 4);
				bool enableLights = LuaDLL.luaL_checkboolean(L, 5);
				string soundName = ToLua.CheckString(L, 6);
				LocalNotification.Importance importance = (LocalNotification.Importance)ToLua.CheckObject(L, 7, typeof(LocalNotification.Importance));
				bool vibrate = LuaDLL.luaL_checkboolean(L, 8);
				// CheckNumberArray reads slot 9 as an array of longs for the pattern.
				long[] vibrationPattern = ToLua.CheckNumberArray<long>(L, 9);
				LocalNotification.CreateChannel(identifier, name, description, lightColor, enableLights, soundName, importance, vibrate, vibrationPattern);
				return 0;
			}
			// Counts outside 4 to 9 land here, including a call with no arguments at all.
			return LuaDLL.luaL_throw(L, "invalid arguments to method: LocalNotification.CreateChannel");
		}
		catch (Exception e)
		{
			// Exceptions from LocalNotification.CreateChannel itself also surface in Lua through
			// this catch.
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
