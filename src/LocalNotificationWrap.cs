using System;
using LuaInterface;
using UnityEngine;

/// <summary>
/// ToLua binding that exposes LocalNotification to Lua. Every entry point follows the lua_CFunction
/// contract: it returns how many values it left on the Lua stack, and any managed exception is
/// turned into a Lua error rather than crossing the native boundary.
/// </summary>
public class LocalNotificationWrap
{
	/// <summary>
	/// Registers the static entry points under the LocalNotification class table. The Lua-visible
	/// names are the strings given here, so renaming a C# method does not change the script API,
	/// but changing a string does.
	/// </summary>
	public static void Register(LuaState L)
	{
		// The base type is object and no outer table is given, so the class is registered at the
		// root with no wrapped parent.
		L.BeginClass(typeof(LocalNotification), typeof(object), null);
		L.RegFunction("SendNotification", new LuaCSFunction(SendNotification));
		L.RegFunction("SendRepeatingNotification", new LuaCSFunction(SendRepeatingNotification));
		L.RegFunction("CancelNotification", new LuaCSFunction(CancelNotification));
		L.RegFunction("ClearNotifications", new LuaCSFunction(ClearNotifications));
		L.RegFunction("CreateChannel", new LuaCSFunction(CreateChannel));
		L.RegFunction("New", new LuaCSFunction(_CreateLocalNotification));
		// __tostring routes through ToLua.op_ToString so a pushed LocalNotification prints through
		// its own ToString.
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		L.EndClass();
	}

	/// <summary>
	/// The attribute lets Mono/IL2CPP AOT builds hand this static method to native code as a
	/// callback. It is required on every function registered with RegFunction.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateLocalNotification(IntPtr L)
	{
		int result;
		try
		{
			// lua_gettop is the number of arguments passed from Lua, because a C function's stack
			// starts holding only its arguments.
			int count = LuaDLL.lua_gettop(L);
			if (count == 0)
			{
				LocalNotification obj = new LocalNotification();
				ToLua.PushObject(L, obj);
				return 1;
			}
			// luaL_throw raises a Lua error and does not return normally. The return is only there
			// to satisfy the compiler.
			return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: LocalNotification.New");
		}
		catch (Exception e)
		{
			// Converts the managed exception into a Lua error, so the script sees a catchable
			// error instead of the process crashing across the native call.
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SendNotification(IntPtr L)
	{
		int result;
		try
		{
			int count = LuaDLL.lua_gettop(L);
			// The shortest layout is (delay, title, message, color, checkPermission). Every
			// omitted trailing argument gets a fixed default: true, true, empty string, null, and
			// then "default".
			if (count == 5 && TypeChecker.CheckTypes<TimeSpan, string, string, Color32, bool>(L, 1))
			{
				TimeSpan fireIn = StackTraits<TimeSpan>.To.Invoke(L, 1);
				string text = ToLua.ToString(L, 2);
				string text2 = ToLua.ToString(L, 3);
				Color32 color = StackTraits<Color32>.To.Invoke(L, 4);
				bool checkPermission = LuaDLL.lua_toboolean(L, 5);
				// The literal values fill the omitted parameters. They must stay the same in every
				// branch so that a shorter call behaves like the longer call with those values
				// written out.
				int ret = LocalNotification.SendNotification(fireIn, text, text2, color, checkPermission, true, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			// Two signatures have six arguments. This one starts with a TimeSpan and the next
			// starts with an int, so the type check of the first argument is what tells them
			// apart.
			if (count == 6 && TypeChecker.CheckTypes<TimeSpan, string, string, Color32, bool, bool>(L, 1))
			{
				TimeSpan fireIn2 = StackTraits<TimeSpan>.To.Invoke(L, 1);
				string text3 = ToLua.ToString(L, 2);
				string text4 = ToLua.ToString(L, 3);
				Color32 color2 = StackTraits<Color32>.To.Invoke(L, 4);
				bool checkPermission2 = LuaDLL.lua_toboolean(L, 5);
				bool flag = LuaDLL.lua_toboolean(L, 6);
				int ret2 = LocalNotification.SendNotification(fireIn2, text3, text4, color2, checkPermission2, flag, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret2);
				return 1;
			}
			// When the first argument is an int id, every later value shifts one stack slot to the
			// right. The indexes in this branch are therefore one higher than in the
			// TimeSpan-first branches.
			if (count == 6 && TypeChecker.CheckTypes<int, TimeSpan, string, string, Color32, bool>(L, 1))
			{
				// The id is read as a Lua number and truncated toward zero by the cast. For
				// example, 3.9 becomes id 3.
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan fireIn3 = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string text5 = ToLua.ToString(L, 3);
				string text6 = ToLua.ToString(L, 4);
				Color32 color3 = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission3 = LuaDLL.lua_toboolean(L, 6);
				int ret3 = LocalNotification.SendNotification(id, fireIn3, text5, text6, color3, checkPermission3, true, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret3);
				return 1;
			}
			// Seconds form of the delay. The id and seconds are both numeric, so the earlier
			// TimeSpan branch only takes this call if its TimeSpan check also accepts a plain
			// number. Keep the TimeSpan branch first so a real TimeSpan never reaches the long
			// path.
			if (count == 6 && TypeChecker.CheckTypes<int, long, string, string, Color32, bool>(L, 1))
			{
				int id2 = (int)LuaDLL.lua_tonumber(L, 1);
				// tolua_toint64 accepts both a Lua number and a ToLua int64 userdata, which keeps
				// large second counts exact beyond double precision.
				long seconds = LuaDLL.tolua_toint64(L, 2);
				string text7 = ToLua.ToString(L, 3);
				string text8 = ToLua.ToString(L, 4);
				Color32 color4 = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission4 = LuaDLL.lua_toboolean(L, 6);
				int ret4 = LocalNotification.SendNotification(id2, seconds, text7, text8, color4, checkPermission4, true, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret4);
				return 1;
			}
			// At seven arguments, the id+seconds form is tried before the id+TimeSpan and
			// TimeSpan-first forms. Reordering these three could change which overload a numeric
			// second argument selects.
			if (count == 7 && TypeChecker.CheckTypes<int, long, string, string, Color32, bool, bool>(L, 1))
			{
				int id3 = (int)LuaDLL.lua_tonumber(L, 1);
				long seconds2 = LuaDLL.tolua_toint64(L, 2);
				string text9 = ToLua.ToString(L, 3);
				string text10 = ToLua.ToString(L, 4);
				Color32 color5 = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission5 = LuaDLL.lua_toboolean(L, 6);
				bool flag2 = LuaDLL.lua_toboolean(L, 7);
				int ret5 = LocalNotification.SendNotification(id3, seconds2, text9, text10, color5, checkPermission5, flag2, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret5);
				return 1;
			}
			if (count == 7 && TypeChecker.CheckTypes<int, TimeSpan, string, string, Color32, bool, bool>(L, 1))
			{
				int id4 = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan fireIn4 = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string text11 = ToLua.ToString(L, 3);
				string text12 = ToLua.ToString(L, 4);
				Color32 color6 = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission6 = LuaDLL.lua_toboolean(L, 6);
				bool flag3 = LuaDLL.lua_toboolean(L, 7);
				int ret6 = LocalNotification.SendNotification(id4, fireIn4, text11, text12, color6, checkPermission6, flag3, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret6);
				return 1;
			}
			// TimeSpan-first with seven arguments. The seventh argument fills the second trailing
			// bool that shorter calls default to true.
			if (count == 7 && TypeChecker.CheckTypes<TimeSpan, string, string, Color32, bool, bool, bool>(L, 1))
			{
				TimeSpan fireIn5 = StackTraits<TimeSpan>.To.Invoke(L, 1);
				string text13 = ToLua.ToString(L, 2);
				string text14 = ToLua.ToString(L, 3);
				Color32 color7 = StackTraits<Color32>.To.Invoke(L, 4);
				bool checkPermission7 = LuaDLL.lua_toboolean(L, 5);
				bool flag4 = LuaDLL.lua_toboolean(L, 6);
				bool flag5 = LuaDLL.lua_toboolean(L, 7);
				int ret7 = LocalNotification.SendNotification(fireIn5, text13, text14, color7, checkPermission7, flag4, flag5, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret7);
				return 1;
			}
			// The eighth argument is the first trailing string, which defaults to string.Empty in
			// shorter calls rather than to null.
			if (count == 8 && TypeChecker.CheckTypes<TimeSpan, string, string, Color32, bool, bool, bool, string>(L, 1))
			{
				TimeSpan fireIn6 = StackTraits<TimeSpan>.To.Invoke(L, 1);
				string text15 = ToLua.ToString(L, 2);
				string text16 = ToLua.ToString(L, 3);
				Color32 color8 = StackTraits<Color32>.To.Invoke(L, 4);
				bool checkPermission8 = LuaDLL.lua_toboolean(L, 5);
				bool flag6 = LuaDLL.lua_toboolean(L, 6);
				bool flag7 = LuaDLL.lua_toboolean(L, 7);
				string text17 = ToLua.ToString(L, 8);
				int ret8 = LocalNotification.SendNotification(fireIn6, text15, text16, color8, checkPermission8, flag6, flag7, text17, null, "default");
				LuaDLL.lua_pushinteger(L, ret8);
				return 1;
			}
			if (count == 8 && TypeChecker.CheckTypes<int, TimeSpan, string, string, Color32, bool, bool, bool>(L, 1))
			{
				int id5 = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan fireIn7 = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string text18 = ToLua.ToString(L, 3);
				string text19 = ToLua.ToString(L, 4);
				Color32 color9 = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission9 = LuaDLL.lua_toboolean(L, 6);
				bool flag8 = LuaDLL.lua_toboolean(L, 7);
				bool flag9 = LuaDLL.lua_toboolean(L, 8);
				int ret9 = LocalNotification.SendNotification(id5, fireIn7, text18, text19, color9, checkPermission9, flag8, flag9, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret9);
				return 1;
			}
			if (count == 8 && TypeChecker.CheckTypes<int, long, string, string, Color32, bool, bool, bool>(L, 1))
			{
				int id6 = (int)LuaDLL.lua_tonumber(L, 1);
				long seconds3 = LuaDLL.tolua_toint64(L, 2);
				string text20 = ToLua.ToString(L, 3);
				string text21 = ToLua.ToString(L, 4);
				Color32 color10 = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission10 = LuaDLL.lua_toboolean(L, 6);
				bool flag10 = LuaDLL.lua_toboolean(L, 7);
				bool flag11 = LuaDLL.lua_toboolean(L, 8);
				int ret10 = LocalNotification.SendNotification(id6, seconds3, text20, text21, color10, checkPermission10, flag10, flag11, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret10);
				return 1;
			}
			if (count == 9 && TypeChecker.CheckTypes<int, long, string, string, Color32, bool, bool, bool, string>(L, 1))
			{
				int id7 = (int)LuaDLL.lua_tonumber(L, 1);
				long seconds4 = LuaDLL.tolua_toint64(L, 2);
				string text22 = ToLua.ToString(L, 3);
				string text23 = ToLua.ToString(L, 4);
				Color32 color11 = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission11 = LuaDLL.lua_toboolean(L, 6);
				bool flag12 = LuaDLL.lua_toboolean(L, 7);
				bool flag13 = LuaDLL.lua_toboolean(L, 8);
				string text24 = ToLua.ToString(L, 9);
				int ret11 = LocalNotification.SendNotification(id7, seconds4, text22, text23, color11, checkPermission11, flag12, flag13, text24, null, "default");
				LuaDLL.lua_pushinteger(L, ret11);
				return 1;
			}
			// The ninth argument fills the slot that shorter calls default to null. The final
			// string still defaults to "default".
			if (count == 9 && TypeChecker.CheckTypes<TimeSpan, string, string, Color32, bool, bool, bool, string, string>(L, 1))
			{
				TimeSpan fireIn8 = StackTraits<TimeSpan>.To.Invoke(L, 1);
				string text25 = ToLua.ToString(L, 2);
				string text26 = ToLua.ToString(L, 3);
				Color32 color12 = StackTraits<Color32>.To.Invoke(L, 4);
				bool checkPermission12 = LuaDLL.lua_toboolean(L, 5);
				bool flag14 = LuaDLL.lua_toboolean(L, 6);
				bool flag15 = LuaDLL.lua_toboolean(L, 7);
				string text27 = ToLua.ToString(L, 8);
				string text28 = ToLua.ToString(L, 9);
				int ret12 = LocalNotification.SendNotification(fireIn8, text25, text26, color12, checkPermission12, flag14, flag15, text27, text28, "default");
				LuaDLL.lua_pushinteger(L, ret12);
				return 1;
			}
			if (count == 9 && TypeChecker.CheckTypes<int, TimeSpan, string, string, Color32, bool, bool, bool, string>(L, 1))
			{
				int id8 = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan fireIn9 = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string text29 = ToLua.ToString(L, 3);
				string text30 = ToLua.ToString(L, 4);
				Color32 color13 = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission13 = LuaDLL.lua_toboolean(L, 6);
				bool flag16 = LuaDLL.lua_toboolean(L, 7);
				bool flag17 = LuaDLL.lua_toboolean(L, 8);
				string text31 = ToLua.ToString(L, 9);
				int ret13 = LocalNotification.SendNotification(id8, fireIn9, text29, text30, color13, checkPermission13, flag16, flag17, text31, null, "default");
				LuaDLL.lua_pushinteger(L, ret13);
				return 1;
			}
			if (count == 10 && TypeChecker.CheckTypes<int, long, string, string, Color32, bool, bool, bool, string, string>(L, 1))
			{
				int id9 = (int)LuaDLL.lua_tonumber(L, 1);
				long seconds5 = LuaDLL.tolua_toint64(L, 2);
				string text32 = ToLua.ToString(L, 3);
				string text33 = ToLua.ToString(L, 4);
				Color32 color14 = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission14 = LuaDLL.lua_toboolean(L, 6);
				bool flag18 = LuaDLL.lua_toboolean(L, 7);
				bool flag19 = LuaDLL.lua_toboolean(L, 8);
				string text34 = ToLua.ToString(L, 9);
				string text35 = ToLua.ToString(L, 10);
				int ret14 = LocalNotification.SendNotification(id9, seconds5, text32, text33, color14, checkPermission14, flag18, flag19, text34, text35, "default");
				LuaDLL.lua_pushinteger(L, ret14);
				return 1;
			}
			if (count == 10 && TypeChecker.CheckTypes<int, TimeSpan, string, string, Color32, bool, bool, bool, string, string>(L, 1))
			{
				int id10 = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan fireIn10 = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string text36 = ToLua.ToString(L, 3);
				string text37 = ToLua.ToString(L, 4);
				Color32 color15 = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission15 = LuaDLL.lua_toboolean(L, 6);
				bool flag20 = LuaDLL.lua_toboolean(L, 7);
				bool flag21 = LuaDLL.lua_toboolean(L, 8);
				string text38 = ToLua.ToString(L, 9);
				string text39 = ToLua.ToString(L, 10);
				int ret15 = LocalNotification.SendNotification(id10, fireIn10, text36, text37, color15, checkPermission15, flag20, flag21, text38, text39, "default");
				LuaDLL.lua_pushinteger(L, ret15);
				return 1;
			}
			// Full TimeSpan-first form without actions. All ten values come from Lua and no
			// literal defaults remain.
			if (count == 10 && TypeChecker.CheckTypes<TimeSpan, string, string, Color32, bool, bool, bool, string, string, string>(L, 1))
			{
				TimeSpan fireIn11 = StackTraits<TimeSpan>.To.Invoke(L, 1);
				string text40 = ToLua.ToString(L, 2);
				string text41 = ToLua.ToString(L, 3);
				Color32 color16 = StackTraits<Color32>.To.Invoke(L, 4);
				bool checkPermission16 = LuaDLL.lua_toboolean(L, 5);
				bool flag22 = LuaDLL.lua_toboolean(L, 6);
				bool flag23 = LuaDLL.lua_toboolean(L, 7);
				string text42 = ToLua.ToString(L, 8);
				string text43 = ToLua.ToString(L, 9);
				string text44 = ToLua.ToString(L, 10);
				int ret16 = LocalNotification.SendNotification(fireIn11, text40, text41, color16, checkPermission16, flag22, flag23, text42, text43, text44);
				LuaDLL.lua_pushinteger(L, ret16);
				return 1;
			}
			if (count == 11 && TypeChecker.CheckTypes<int, TimeSpan, string, string, Color32, bool, bool, bool, string, string, string>(L, 1))
			{
				int id11 = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan fireIn12 = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string text45 = ToLua.ToString(L, 3);
				string text46 = ToLua.ToString(L, 4);
				Color32 color17 = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission17 = LuaDLL.lua_toboolean(L, 6);
				bool flag24 = LuaDLL.lua_toboolean(L, 7);
				bool flag25 = LuaDLL.lua_toboolean(L, 8);
				string text47 = ToLua.ToString(L, 9);
				string text48 = ToLua.ToString(L, 10);
				string text49 = ToLua.ToString(L, 11);
				int ret17 = LocalNotification.SendNotification(id11, fireIn12, text45, text46, color17, checkPermission17, flag24, flag25, text47, text48, text49);
				LuaDLL.lua_pushinteger(L, ret17);
				return 1;
			}
			if (count == 11 && TypeChecker.CheckTypes<int, long, string, string, Color32, bool, bool, bool, string, string, string>(L, 1))
			{
				int id12 = (int)LuaDLL.lua_tonumber(L, 1);
				long seconds6 = LuaDLL.tolua_toint64(L, 2);
				string text50 = ToLua.ToString(L, 3);
				string text51 = ToLua.ToString(L, 4);
				Color32 color18 = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission18 = LuaDLL.lua_toboolean(L, 6);
				bool flag26 = LuaDLL.lua_toboolean(L, 7);
				bool flag27 = LuaDLL.lua_toboolean(L, 8);
				string text52 = ToLua.ToString(L, 9);
				string text53 = ToLua.ToString(L, 10);
				string text54 = ToLua.ToString(L, 11);
				int ret18 = LocalNotification.SendNotification(id12, seconds6, text50, text51, color18, checkPermission18, flag26, flag27, text52, text53, text54);
				LuaDLL.lua_pushinteger(L, ret18);
				return 1;
			}
			// Variadic form. Any arguments from slot 12 onward must all be
			// LocalNotification.Action, and their number is count - 11. For example, 13 arguments
			// give 2 actions. There is no count check, so this branch can also match exactly 11
			// arguments with zero actions, but the fixed-count branch above would already have
			// taken that call.
			if (TypeChecker.CheckTypes<int, long, string, string, Color32, bool, bool, bool, string, string, string>(L, 1) && TypeChecker.CheckParamsType<LocalNotification.Action>(L, 12, count - 11))
			{
				int id13 = (int)LuaDLL.lua_tonumber(L, 1);
				long seconds7 = LuaDLL.tolua_toint64(L, 2);
				string text55 = ToLua.ToString(L, 3);
				string text56 = ToLua.ToString(L, 4);
				Color32 color19 = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission19 = LuaDLL.lua_toboolean(L, 6);
				bool flag28 = LuaDLL.lua_toboolean(L, 7);
				bool flag29 = LuaDLL.lua_toboolean(L, 8);
				string text57 = ToLua.ToString(L, 9);
				string text58 = ToLua.ToString(L, 10);
				string text59 = ToLua.ToString(L, 11);
				// Collects the trailing Action arguments into a new array, in call order.
				LocalNotification.Action[] array = ToLua.ToParamsObject<LocalNotification.Action>(L, 12, count - 11);
				int ret19 = LocalNotification.SendNotification(id13, seconds7, text55, text56, color19, checkPermission19, flag28, flag29, text57, text58, text59, array);
				LuaDLL.lua_pushinteger(L, ret19);
				return 1;
			}
			// id+TimeSpan variadic form. It is only reached if the id+seconds variadic check above
			// fails, for example when slot 2 holds a TimeSpan.
			if (TypeChecker.CheckTypes<int, TimeSpan, string, string, Color32, bool, bool, bool, string, string, string>(L, 1) && TypeChecker.CheckParamsType<LocalNotification.Action>(L, 12, count - 11))
			{
				int id14 = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan fireIn13 = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string text60 = ToLua.ToString(L, 3);
				string text61 = ToLua.ToString(L, 4);
				Color32 color20 = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission20 = LuaDLL.lua_toboolean(L, 6);
				bool flag30 = LuaDLL.lua_toboolean(L, 7);
				bool flag31 = LuaDLL.lua_toboolean(L, 8);
				string text62 = ToLua.ToString(L, 9);
				string text63 = ToLua.ToString(L, 10);
				string text64 = ToLua.ToString(L, 11);
				LocalNotification.Action[] array2 = ToLua.ToParamsObject<LocalNotification.Action>(L, 12, count - 11);
				int ret20 = LocalNotification.SendNotification(id14, fireIn13, text60, text61, color20, checkPermission20, flag30, flag31, text62, text63, text64, array2);
				LuaDLL.lua_pushinteger(L, ret20);
				return 1;
			}
			// With no id, the actions start one slot earlier, at 11, and their number is count - 10.
			if (TypeChecker.CheckTypes<TimeSpan, string, string, Color32, bool, bool, bool, string, string, string>(L, 1) && TypeChecker.CheckParamsType<LocalNotification.Action>(L, 11, count - 10))
			{
				TimeSpan fireIn14 = StackTraits<TimeSpan>.To.Invoke(L, 1);
				string text65 = ToLua.ToString(L, 2);
				string text66 = ToLua.ToString(L, 3);
				Color32 color21 = StackTraits<Color32>.To.Invoke(L, 4);
				bool checkPermission21 = LuaDLL.lua_toboolean(L, 5);
				bool flag32 = LuaDLL.lua_toboolean(L, 6);
				bool flag33 = LuaDLL.lua_toboolean(L, 7);
				string text67 = ToLua.ToString(L, 8);
				string text68 = ToLua.ToString(L, 9);
				string text69 = ToLua.ToString(L, 10);
				LocalNotification.Action[] array3 = ToLua.ToParamsObject<LocalNotification.Action>(L, 11, count - 10);
				int ret21 = LocalNotification.SendNotification(fireIn14, text65, text66, color21, checkPermission21, flag32, flag33, text67, text68, text69, array3);
				LuaDLL.lua_pushinteger(L, ret21);
				return 1;
			}
			// Reached when no signature matched by both count and types. It raises a Lua error
			// naming the method.
			return LuaDLL.luaL_throw(L, "invalid arguments to method: LocalNotification.SendNotification");
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SendRepeatingNotification(IntPtr L)
	{
		int result;
		try
		{
			int count = LuaDLL.lua_gettop(L);
			// The shortest form is (delay, repeatDelay, title, message, color, checkPermission),
			// with the same trailing defaults as SendNotification.
			if (count == 6 && TypeChecker.CheckTypes<TimeSpan, TimeSpan, string, string, Color32, bool>(L, 1))
			{
				TimeSpan fireIn = StackTraits<TimeSpan>.To.Invoke(L, 1);
				TimeSpan repeatDelay = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string text = ToLua.ToString(L, 3);
				string text2 = ToLua.ToString(L, 4);
				Color32 color = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission = LuaDLL.lua_toboolean(L, 6);
				int ret = LocalNotification.SendRepeatingNotification(fireIn, repeatDelay, text, text2, color, checkPermission, true, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret);
				return 1;
			}
			if (count == 7 && TypeChecker.CheckTypes<TimeSpan, TimeSpan, string, string, Color32, bool, bool>(L, 1))
			{
				TimeSpan fireIn2 = StackTraits<TimeSpan>.To.Invoke(L, 1);
				TimeSpan repeatDelay2 = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string text3 = ToLua.ToString(L, 3);
				string text4 = ToLua.ToString(L, 4);
				Color32 color2 = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission2 = LuaDLL.lua_toboolean(L, 6);
				bool flag = LuaDLL.lua_toboolean(L, 7);
				int ret2 = LocalNotification.SendRepeatingNotification(fireIn2, repeatDelay2, text3, text4, color2, checkPermission2, flag, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret2);
				return 1;
			}
			// Three seven-argument signatures compete here. They are distinguished first by
			// whether slot 1 is an int or a TimeSpan, then by whether slots 2 and 3 are TimeSpans
			// or numbers.
			if (count == 7 && TypeChecker.CheckTypes<int, TimeSpan, TimeSpan, string, string, Color32, bool>(L, 1))
			{
				int id = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan fireIn3 = StackTraits<TimeSpan>.To.Invoke(L, 2);
				TimeSpan repeatDelay3 = StackTraits<TimeSpan>.To.Invoke(L, 3);
				string text5 = ToLua.ToString(L, 4);
				string text6 = ToLua.ToString(L, 5);
				Color32 color3 = StackTraits<Color32>.To.Invoke(L, 6);
				bool checkPermission3 = LuaDLL.lua_toboolean(L, 7);
				int ret3 = LocalNotification.SendRepeatingNotification(id, fireIn3, repeatDelay3, text5, text6, color3, checkPermission3, true, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret3);
				return 1;
			}
			// Both the first delay and the repeat interval are read as int64 seconds in this form.
			if (count == 7 && TypeChecker.CheckTypes<int, long, long, string, string, Color32, bool>(L, 1))
			{
				int id2 = (int)LuaDLL.lua_tonumber(L, 1);
				long seconds = LuaDLL.tolua_toint64(L, 2);
				long repeatDelay4 = LuaDLL.tolua_toint64(L, 3);
				string text7 = ToLua.ToString(L, 4);
				string text8 = ToLua.ToString(L, 5);
				Color32 color4 = StackTraits<Color32>.To.Invoke(L, 6);
				bool checkPermission4 = LuaDLL.lua_toboolean(L, 7);
				int ret4 = LocalNotification.SendRepeatingNotification(id2, seconds, repeatDelay4, text7, text8, color4, checkPermission4, true, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret4);
				return 1;
			}
			if (count == 8 && TypeChecker.CheckTypes<int, long, long, string, string, Color32, bool, bool>(L, 1))
			{
				int id3 = (int)LuaDLL.lua_tonumber(L, 1);
				long seconds2 = LuaDLL.tolua_toint64(L, 2);
				long repeatDelay5 = LuaDLL.tolua_toint64(L, 3);
				string text9 = ToLua.ToString(L, 4);
				string text10 = ToLua.ToString(L, 5);
				Color32 color5 = StackTraits<Color32>.To.Invoke(L, 6);
				bool checkPermission5 = LuaDLL.lua_toboolean(L, 7);
				bool flag2 = LuaDLL.lua_toboolean(L, 8);
				int ret5 = LocalNotification.SendRepeatingNotification(id3, seconds2, repeatDelay5, text9, text10, color5, checkPermission5, flag2, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret5);
				return 1;
			}
			if (count == 8 && TypeChecker.CheckTypes<int, TimeSpan, TimeSpan, string, string, Color32, bool, bool>(L, 1))
			{
				int id4 = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan fireIn4 = StackTraits<TimeSpan>.To.Invoke(L, 2);
				TimeSpan repeatDelay6 = StackTraits<TimeSpan>.To.Invoke(L, 3);
				string text11 = ToLua.ToString(L, 4);
				string text12 = ToLua.ToString(L, 5);
				Color32 color6 = StackTraits<Color32>.To.Invoke(L, 6);
				bool checkPermission6 = LuaDLL.lua_toboolean(L, 7);
				bool flag3 = LuaDLL.lua_toboolean(L, 8);
				int ret6 = LocalNotification.SendRepeatingNotification(id4, fireIn4, repeatDelay6, text11, text12, color6, checkPermission6, flag3, true, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret6);
				return 1;
			}
			if (count == 8 && TypeChecker.CheckTypes<TimeSpan, TimeSpan, string, string, Color32, bool, bool, bool>(L, 1))
			{
				TimeSpan fireIn5 = StackTraits<TimeSpan>.To.Invoke(L, 1);
				TimeSpan repeatDelay7 = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string text13 = ToLua.ToString(L, 3);
				string text14 = ToLua.ToString(L, 4);
				Color32 color7 = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission7 = LuaDLL.lua_toboolean(L, 6);
				bool flag4 = LuaDLL.lua_toboolean(L, 7);
				bool flag5 = LuaDLL.lua_toboolean(L, 8);
				int ret7 = LocalNotification.SendRepeatingNotification(fireIn5, repeatDelay7, text13, text14, color7, checkPermission7, flag4, flag5, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret7);
				return 1;
			}
			if (count == 9 && TypeChecker.CheckTypes<TimeSpan, TimeSpan, string, string, Color32, bool, bool, bool, string>(L, 1))
			{
				TimeSpan fireIn6 = StackTraits<TimeSpan>.To.Invoke(L, 1);
				TimeSpan repeatDelay8 = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string text15 = ToLua.ToString(L, 3);
				string text16 = ToLua.ToString(L, 4);
				Color32 color8 = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission8 = LuaDLL.lua_toboolean(L, 6);
				bool flag6 = LuaDLL.lua_toboolean(L, 7);
				bool flag7 = LuaDLL.lua_toboolean(L, 8);
				string text17 = ToLua.ToString(L, 9);
				int ret8 = LocalNotification.SendRepeatingNotification(fireIn6, repeatDelay8, text15, text16, color8, checkPermission8, flag6, flag7, text17, null, "default");
				LuaDLL.lua_pushinteger(L, ret8);
				return 1;
			}
			if (count == 9 && TypeChecker.CheckTypes<int, TimeSpan, TimeSpan, string, string, Color32, bool, bool, bool>(L, 1))
			{
				int id5 = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan fireIn7 = StackTraits<TimeSpan>.To.Invoke(L, 2);
				TimeSpan repeatDelay9 = StackTraits<TimeSpan>.To.Invoke(L, 3);
				string text18 = ToLua.ToString(L, 4);
				string text19 = ToLua.ToString(L, 5);
				Color32 color9 = StackTraits<Color32>.To.Invoke(L, 6);
				bool checkPermission9 = LuaDLL.lua_toboolean(L, 7);
				bool flag8 = LuaDLL.lua_toboolean(L, 8);
				bool flag9 = LuaDLL.lua_toboolean(L, 9);
				int ret9 = LocalNotification.SendRepeatingNotification(id5, fireIn7, repeatDelay9, text18, text19, color9, checkPermission9, flag8, flag9, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret9);
				return 1;
			}
			if (count == 9 && TypeChecker.CheckTypes<int, long, long, string, string, Color32, bool, bool, bool>(L, 1))
			{
				int id6 = (int)LuaDLL.lua_tonumber(L, 1);
				long seconds3 = LuaDLL.tolua_toint64(L, 2);
				long repeatDelay10 = LuaDLL.tolua_toint64(L, 3);
				string text20 = ToLua.ToString(L, 4);
				string text21 = ToLua.ToString(L, 5);
				Color32 color10 = StackTraits<Color32>.To.Invoke(L, 6);
				bool checkPermission10 = LuaDLL.lua_toboolean(L, 7);
				bool flag10 = LuaDLL.lua_toboolean(L, 8);
				bool flag11 = LuaDLL.lua_toboolean(L, 9);
				int ret10 = LocalNotification.SendRepeatingNotification(id6, seconds3, repeatDelay10, text20, text21, color10, checkPermission10, flag10, flag11, string.Empty, null, "default");
				LuaDLL.lua_pushinteger(L, ret10);
				return 1;
			}
			if (count == 10 && TypeChecker.CheckTypes<int, long, long, string, string, Color32, bool, bool, bool, string>(L, 1))
			{
				int id7 = (int)LuaDLL.lua_tonumber(L, 1);
				long seconds4 = LuaDLL.tolua_toint64(L, 2);
				long repeatDelay11 = LuaDLL.tolua_toint64(L, 3);
				string text22 = ToLua.ToString(L, 4);
				string text23 = ToLua.ToString(L, 5);
				Color32 color11 = StackTraits<Color32>.To.Invoke(L, 6);
				bool checkPermission11 = LuaDLL.lua_toboolean(L, 7);
				bool flag12 = LuaDLL.lua_toboolean(L, 8);
				bool flag13 = LuaDLL.lua_toboolean(L, 9);
				string text24 = ToLua.ToString(L, 10);
				int ret11 = LocalNotification.SendRepeatingNotification(id7, seconds4, repeatDelay11, text22, text23, color11, checkPermission11, flag12, flag13, text24, null, "default");
				LuaDLL.lua_pushinteger(L, ret11);
				return 1;
			}
			if (count == 10 && TypeChecker.CheckTypes<TimeSpan, TimeSpan, string, string, Color32, bool, bool, bool, string, string>(L, 1))
			{
				TimeSpan fireIn8 = StackTraits<TimeSpan>.To.Invoke(L, 1);
				TimeSpan repeatDelay12 = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string text25 = ToLua.ToString(L, 3);
				string text26 = ToLua.ToString(L, 4);
				Color32 color12 = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission12 = LuaDLL.lua_toboolean(L, 6);
				bool flag14 = LuaDLL.lua_toboolean(L, 7);
				bool flag15 = LuaDLL.lua_toboolean(L, 8);
				string text27 = ToLua.ToString(L, 9);
				string text28 = ToLua.ToString(L, 10);
				int ret12 = LocalNotification.SendRepeatingNotification(fireIn8, repeatDelay12, text25, text26, color12, checkPermission12, flag14, flag15, text27, text28, "default");
				LuaDLL.lua_pushinteger(L, ret12);
				return 1;
			}
			if (count == 10 && TypeChecker.CheckTypes<int, TimeSpan, TimeSpan, string, string, Color32, bool, bool, bool, string>(L, 1))
			{
				int id8 = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan fireIn9 = StackTraits<TimeSpan>.To.Invoke(L, 2);
				TimeSpan repeatDelay13 = StackTraits<TimeSpan>.To.Invoke(L, 3);
				string text29 = ToLua.ToString(L, 4);
				string text30 = ToLua.ToString(L, 5);
				Color32 color13 = StackTraits<Color32>.To.Invoke(L, 6);
				bool checkPermission13 = LuaDLL.lua_toboolean(L, 7);
				bool flag16 = LuaDLL.lua_toboolean(L, 8);
				bool flag17 = LuaDLL.lua_toboolean(L, 9);
				string text31 = ToLua.ToString(L, 10);
				int ret13 = LocalNotification.SendRepeatingNotification(id8, fireIn9, repeatDelay13, text29, text30, color13, checkPermission13, flag16, flag17, text31, null, "default");
				LuaDLL.lua_pushinteger(L, ret13);
				return 1;
			}
			if (count == 11 && TypeChecker.CheckTypes<int, long, long, string, string, Color32, bool, bool, bool, string, string>(L, 1))
			{
				int id9 = (int)LuaDLL.lua_tonumber(L, 1);
				long seconds5 = LuaDLL.tolua_toint64(L, 2);
				long repeatDelay14 = LuaDLL.tolua_toint64(L, 3);
				string text32 = ToLua.ToString(L, 4);
				string text33 = ToLua.ToString(L, 5);
				Color32 color14 = StackTraits<Color32>.To.Invoke(L, 6);
				bool checkPermission14 = LuaDLL.lua_toboolean(L, 7);
				bool flag18 = LuaDLL.lua_toboolean(L, 8);
				bool flag19 = LuaDLL.lua_toboolean(L, 9);
				string text34 = ToLua.ToString(L, 10);
				string text35 = ToLua.ToString(L, 11);
				int ret14 = LocalNotification.SendRepeatingNotification(id9, seconds5, repeatDelay14, text32, text33, color14, checkPermission14, flag18, flag19, text34, text35, "default");
				LuaDLL.lua_pushinteger(L, ret14);
				return 1;
			}
			if (count == 11 && TypeChecker.CheckTypes<int, TimeSpan, TimeSpan, string, string, Color32, bool, bool, bool, string, string>(L, 1))
			{
				int id10 = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan fireIn10 = StackTraits<TimeSpan>.To.Invoke(L, 2);
				TimeSpan repeatDelay15 = StackTraits<TimeSpan>.To.Invoke(L, 3);
				string text36 = ToLua.ToString(L, 4);
				string text37 = ToLua.ToString(L, 5);
				Color32 color15 = StackTraits<Color32>.To.Invoke(L, 6);
				bool checkPermission15 = LuaDLL.lua_toboolean(L, 7);
				bool flag20 = LuaDLL.lua_toboolean(L, 8);
				bool flag21 = LuaDLL.lua_toboolean(L, 9);
				string text38 = ToLua.ToString(L, 10);
				string text39 = ToLua.ToString(L, 11);
				int ret15 = LocalNotification.SendRepeatingNotification(id10, fireIn10, repeatDelay15, text36, text37, color15, checkPermission15, flag20, flag21, text38, text39, "default");
				LuaDLL.lua_pushinteger(L, ret15);
				return 1;
			}
			if (count == 11 && TypeChecker.CheckTypes<TimeSpan, TimeSpan, string, string, Color32, bool, bool, bool, string, string, string>(L, 1))
			{
				TimeSpan fireIn11 = StackTraits<TimeSpan>.To.Invoke(L, 1);
				TimeSpan repeatDelay16 = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string text40 = ToLua.ToString(L, 3);
				string text41 = ToLua.ToString(L, 4);
				Color32 color16 = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission16 = LuaDLL.lua_toboolean(L, 6);
				bool flag22 = LuaDLL.lua_toboolean(L, 7);
				bool flag23 = LuaDLL.lua_toboolean(L, 8);
				string text42 = ToLua.ToString(L, 9);
				string text43 = ToLua.ToString(L, 10);
				string text44 = ToLua.ToString(L, 11);
				int ret16 = LocalNotification.SendRepeatingNotification(fireIn11, repeatDelay16, text40, text41, color16, checkPermission16, flag22, flag23, text42, text43, text44);
				LuaDLL.lua_pushinteger(L, ret16);
				return 1;
			}
			if (count == 12 && TypeChecker.CheckTypes<int, TimeSpan, TimeSpan, string, string, Color32, bool, bool, bool, string, string, string>(L, 1))
			{
				int id11 = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan fireIn12 = StackTraits<TimeSpan>.To.Invoke(L, 2);
				TimeSpan repeatDelay17 = StackTraits<TimeSpan>.To.Invoke(L, 3);
				string text45 = ToLua.ToString(L, 4);
				string text46 = ToLua.ToString(L, 5);
				Color32 color17 = StackTraits<Color32>.To.Invoke(L, 6);
				bool checkPermission17 = LuaDLL.lua_toboolean(L, 7);
				bool flag24 = LuaDLL.lua_toboolean(L, 8);
				bool flag25 = LuaDLL.lua_toboolean(L, 9);
				string text47 = ToLua.ToString(L, 10);
				string text48 = ToLua.ToString(L, 11);
				string text49 = ToLua.ToString(L, 12);
				int ret17 = LocalNotification.SendRepeatingNotification(id11, fireIn12, repeatDelay17, text45, text46, color17, checkPermission17, flag24, flag25, text47, text48, text49);
				LuaDLL.lua_pushinteger(L, ret17);
				return 1;
			}
			if (count == 12 && TypeChecker.CheckTypes<int, long, long, string, string, Color32, bool, bool, bool, string, string, string>(L, 1))
			{
				int id12 = (int)LuaDLL.lua_tonumber(L, 1);
				long seconds6 = LuaDLL.tolua_toint64(L, 2);
				long repeatDelay18 = LuaDLL.tolua_toint64(L, 3);
				string text50 = ToLua.ToString(L, 4);
				string text51 = ToLua.ToString(L, 5);
				Color32 color18 = StackTraits<Color32>.To.Invoke(L, 6);
				bool checkPermission18 = LuaDLL.lua_toboolean(L, 7);
				bool flag26 = LuaDLL.lua_toboolean(L, 8);
				bool flag27 = LuaDLL.lua_toboolean(L, 9);
				string text52 = ToLua.ToString(L, 10);
				string text53 = ToLua.ToString(L, 11);
				string text54 = ToLua.ToString(L, 12);
				int ret18 = LocalNotification.SendRepeatingNotification(id12, seconds6, repeatDelay18, text50, text51, color18, checkPermission18, flag26, flag27, text52, text53, text54);
				LuaDLL.lua_pushinteger(L, ret18);
				return 1;
			}
			// Variadic form with an id. Actions start at slot 13 and their number is count - 12. For
			// example, 14 arguments give 2 actions.
			if (TypeChecker.CheckTypes<int, long, long, string, string, Color32, bool, bool, bool, string, string, string>(L, 1) && TypeChecker.CheckParamsType<LocalNotification.Action>(L, 13, count - 12))
			{
				int id13 = (int)LuaDLL.lua_tonumber(L, 1);
				long seconds7 = LuaDLL.tolua_toint64(L, 2);
				long repeatDelay19 = LuaDLL.tolua_toint64(L, 3);
				string text55 = ToLua.ToString(L, 4);
				string text56 = ToLua.ToString(L, 5);
				Color32 color19 = StackTraits<Color32>.To.Invoke(L, 6);
				bool checkPermission19 = LuaDLL.lua_toboolean(L, 7);
				bool flag28 = LuaDLL.lua_toboolean(L, 8);
				bool flag29 = LuaDLL.lua_toboolean(L, 9);
				string text57 = ToLua.ToString(L, 10);
				string text58 = ToLua.ToString(L, 11);
				string text59 = ToLua.ToString(L, 12);
				LocalNotification.Action[] array = ToLua.ToParamsObject<LocalNotification.Action>(L, 13, count - 12);
				int ret19 = LocalNotification.SendRepeatingNotification(id13, seconds7, repeatDelay19, text55, text56, color19, checkPermission19, flag28, flag29, text57, text58, text59, array);
				LuaDLL.lua_pushinteger(L, ret19);
				return 1;
			}
			if (TypeChecker.CheckTypes<int, TimeSpan, TimeSpan, string, string, Color32, bool, bool, bool, string, string, string>(L, 1) && TypeChecker.CheckParamsType<LocalNotification.Action>(L, 13, count - 12))
			{
				int id14 = (int)LuaDLL.lua_tonumber(L, 1);
				TimeSpan fireIn13 = StackTraits<TimeSpan>.To.Invoke(L, 2);
				TimeSpan repeatDelay20 = StackTraits<TimeSpan>.To.Invoke(L, 3);
				string text60 = ToLua.ToString(L, 4);
				string text61 = ToLua.ToString(L, 5);
				Color32 color20 = StackTraits<Color32>.To.Invoke(L, 6);
				bool checkPermission20 = LuaDLL.lua_toboolean(L, 7);
				bool flag30 = LuaDLL.lua_toboolean(L, 8);
				bool flag31 = LuaDLL.lua_toboolean(L, 9);
				string text62 = ToLua.ToString(L, 10);
				string text63 = ToLua.ToString(L, 11);
				string text64 = ToLua.ToString(L, 12);
				LocalNotification.Action[] array2 = ToLua.ToParamsObject<LocalNotification.Action>(L, 13, count - 12);
				int ret20 = LocalNotification.SendRepeatingNotification(id14, fireIn13, repeatDelay20, text60, text61, color20, checkPermission20, flag30, flag31, text62, text63, text64, array2);
				LuaDLL.lua_pushinteger(L, ret20);
				return 1;
			}
			// Variadic form without an id. Actions start at slot 12 and their number is count - 11.
			if (TypeChecker.CheckTypes<TimeSpan, TimeSpan, string, string, Color32, bool, bool, bool, string, string, string>(L, 1) && TypeChecker.CheckParamsType<LocalNotification.Action>(L, 12, count - 11))
			{
				TimeSpan fireIn14 = StackTraits<TimeSpan>.To.Invoke(L, 1);
				TimeSpan repeatDelay21 = StackTraits<TimeSpan>.To.Invoke(L, 2);
				string text65 = ToLua.ToString(L, 3);
				string text66 = ToLua.ToString(L, 4);
				Color32 color21 = StackTraits<Color32>.To.Invoke(L, 5);
				bool checkPermission21 = LuaDLL.lua_toboolean(L, 6);
				bool flag32 = LuaDLL.lua_toboolean(L, 7);
				bool flag33 = LuaDLL.lua_toboolean(L, 8);
				string text67 = ToLua.ToString(L, 9);
				string text68 = ToLua.ToString(L, 10);
				string text69 = ToLua.ToString(L, 11);
				LocalNotification.Action[] array3 = ToLua.ToParamsObject<LocalNotification.Action>(L, 12, count - 11);
				int ret21 = LocalNotification.SendRepeatingNotification(fireIn14, repeatDelay21, text65, text66, color21, checkPermission21, flag32, flag33, text67, text68, text69, array3);
				LuaDLL.lua_pushinteger(L, ret21);
				return 1;
			}
			// Reached when no signature matched by both count and types. It raises a Lua error
			// naming the method.
			return LuaDLL.luaL_throw(L, "invalid arguments to method: LocalNotification.SendRepeatingNotification");
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int CancelNotification(IntPtr L)
	{
		int result;
		try
		{
			// Raises a Lua error when the argument count is not exactly 1, before any id is read.
			ToLua.CheckArgsCount(L, 1);
			// luaL_checknumber raises a Lua error for a non-number. The cast then truncates a
			// fractional id.
			int id = (int)LuaDLL.luaL_checknumber(L, 1);
			LocalNotification.CancelNotification(id);
			return 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ClearNotifications(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 0);
			LocalNotification.ClearNotifications();
			return 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int CreateChannel(IntPtr L)
	{
		int result;
		try
		{
			int count = LuaDLL.lua_gettop(L);
			// With four arguments, the omitted trailing values default to true, null sound,
			// Importance.Default, true, and null vibrate pattern.
			if (count == 4)
			{
				// CheckString raises a Lua error when slot 1 is not a string.
				string id = ToLua.CheckString(L, 1);
				string name = ToLua.CheckString(L, 2);
				string description = ToLua.CheckString(L, 3);
				Color32 color32Color = StackTraits<Color32>.Check.Invoke(L, 4);
				LocalNotification.CreateChannel(id, name, description, color32Color, true, null, LocalNotification.Importance.Default, true, null);
				return 0;
			}
			if (count == 5)
			{
				string id2 = ToLua.CheckString(L, 1);
				string name2 = ToLua.CheckString(L, 2);
				string description2 = ToLua.CheckString(L, 3);
				Color32 color32Color2 = StackTraits<Color32>.Check.Invoke(L, 4);
				bool flag = LuaDLL.luaL_checkboolean(L, 5);
				LocalNotification.CreateChannel(id2, name2, description2, color32Color2, flag, null, LocalNotification.Importance.Default, true, null);
				return 0;
			}
			if (count == 6)
			{
				string id3 = ToLua.CheckString(L, 1);
				string name3 = ToLua.CheckString(L, 2);
				string description3 = ToLua.CheckString(L, 3);
				Color32 color32Color3 = StackTraits<Color32>.Check.Invoke(L, 4);
				bool flag2 = LuaDLL.luaL_checkboolean(L, 5);
				string soundName = ToLua.CheckString(L, 6);
				LocalNotification.CreateChannel(id3, name3, description3, color32Color3, flag2, soundName, LocalNotification.Importance.Default, true, null);
				return 0;
			}
			if (count == 7)
			{
				string id4 = ToLua.CheckString(L, 1);
				string name4 = ToLua.CheckString(L, 2);
				string description4 = ToLua.CheckString(L, 3);
				Color32 color32Color4 = StackTraits<Color32>.Check.Invoke(L, 4);
				bool flag3 = LuaDLL.luaL_checkboolean(L, 5);
				string soundName2 = ToLua.CheckString(L, 6);
				// Importance has to be passed as the boxed enum object. CheckObject raises a Lua
				// error if slot 7 holds a different type.
				LocalNotification.Importance importance = (LocalNotification.Importance)ToLua.CheckObject(L, 7, typeof(LocalNotification.Importance));
				LocalNotification.CreateChannel(id4, name4, description4, color32Color4, flag3, soundName2, importance, true, null);
				return 0;
			}
			if (count == 8)
			{
				string id5 = ToLua.CheckString(L, 1);
				string name5 = ToLua.CheckString(L, 2);
				string description5 = ToLua.CheckString(L, 3);
				Color32 color32Color5 = StackTraits<Color32>.Check.Invoke(L, 4);
				bool flag4 = LuaDLL.luaL_checkboolean(L, 5);
				string soundName3 = ToLua.CheckString(L, 6);
				LocalNotification.Importance importance2 = (LocalNotification.Importance)ToLua.CheckObject(L, 7, typeof(LocalNotification.Importance));
				bool flag5 = LuaDLL.luaL_checkboolean(L, 8);
				LocalNotification.CreateChannel(id5, name5, description5, color32Color5, flag4, soundName3, importance2, flag5, null);
				return 0;
			}
			if (count == 9)
			{
				string id6 = ToLua.CheckString(L, 1);
				string name6 = ToLua.CheckString(L, 2);
				string description6 = ToLua.CheckString(L, 3);
				Color32 color32Color6 = StackTraits<Color32>.Check.Invoke(L, 4);
				bool flag6 = LuaDLL.luaL_checkboolean(L, 5);
				string soundName4 = ToLua.CheckString(L, 6);
				LocalNotification.Importance importance3 = (LocalNotification.Importance)ToLua.CheckObject(L, 7, typeof(LocalNotification.Importance));
				bool flag7 = LuaDLL.luaL_checkboolean(L, 8);
				// The ninth argument must be a Lua array of numbers, which is converted into a new
				// long[] for the vibrate pattern.
				long[] vibratePattern = ToLua.CheckNumberArray<long>(L, 9);
				LocalNotification.CreateChannel(id6, name6, description6, color32Color6, flag6, soundName4, importance3, flag7, vibratePattern);
				return 0;
			}
			// Reached for fewer than four or more than nine arguments. It raises a Lua error
			// naming the method.
			return LuaDLL.luaL_throw(L, "invalid arguments to method: LocalNotification.CreateChannel");
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}
}
