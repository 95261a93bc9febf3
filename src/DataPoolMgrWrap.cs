/*
 * Registers DataPoolMgr with the Lua state and forwards each Lua call to it. Every callback checks
 * the exact argument count, reads its arguments by stack position, calls the matching DataPoolMgr
 * member and returns how many values it pushed. An exception is caught and handed to
 * toluaL_exception, which turns it into a Lua error instead of letting it cross back through the
 * native callback. Results that are tables go through PushTable, which drops the C# handle once
 * the value sits on the Lua stack.
 */
using System;
using LuaInterface;

/// <summary>
/// Binds DataPoolMgr's Lua side: the lookup mode, pool rows and values, whole pools as Lua tables,
/// the Lua table files and the reload.
/// </summary>
public class DataPoolMgrWrap
{
	/// <summary>
	/// Declares DataPoolMgr as a Lua class deriving from System.Object; each RegFunction binds a
	/// Lua name to a callback below, and Instance is read-only because its setter is null.
	/// </summary>
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(DataPoolMgr), typeof(System.Object));
		L.RegFunction("EnableLuaTbls", EnableLuaTbls);
		L.RegFunction("GetDataStr", GetDataStr);
		L.RegFunction("GetQueryTable", GetQueryTable);
		L.RegFunction("FindByKey", FindByKey);
		L.RegFunction("TransVar2Table", TransVar2Table);
		L.RegFunction("SetKeyOfArray", SetKeyOfArray);
		L.RegFunction("GetFiles", GetFiles);
		L.RegFunction("LoadDp", LoadDp);
		L.RegFunction("LoadLuaTbl", LoadLuaTbl);
		L.RegFunction("ReloadDPC", ReloadDPC);
		// Lets Lua's tostring print a wrapped DataPoolMgr.
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.RegVar("Instance", get_Instance, null);
		L.EndClass();
	}

	// A table handed to Lua is on its stack; the C# reference to it is dropped.
	static int PushTable(IntPtr L, LuaTable o)
	{
		// Pushing before Dispose means Lua already holds its own reference when the C# handle is
		// released.
		ToLua.Push(L, o);
		if (o != null)
			o.Dispose();
		// One result is reported in every case, even when the table is null and only the push
		// happened.
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int EnableLuaTbls(IntPtr L)
	{
		try
		{
			// Any count other than one fails before DataPoolMgr is reached.
			ToLua.CheckArgsCount(L, 1);
			bool arg0 = LuaDLL.luaL_checkboolean(L, 1);
			// A static call, so Lua uses DataPoolMgr.EnableLuaTbls with no instance; nothing is
			// returned to Lua.
			DataPoolMgr.EnableLuaTbls(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetDataStr(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 4);
			// The store comes in as a boxed EDataPoolStore userdata, such as
			// DataPoolMgr.EDataPoolStore.Server from the enum wrap.
			DataPoolMgr.EDataPoolStore arg0 = (DataPoolMgr.EDataPoolStore)ToLua.CheckObject(L, 1, typeof(DataPoolMgr.EDataPoolStore));
			string arg1 = ToLua.CheckString(L, 2);
			// The cast truncates toward zero, so a Lua number 3.7 reaches DataPoolMgr as row 3.
			int arg2 = (int)LuaDLL.luaL_checknumber(L, 3);
			string arg3 = ToLua.CheckString(L, 4);
			string o = DataPoolMgr.GetDataStr(arg0, arg1, arg2, arg3);
			LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetQueryTable(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			DataPoolMgr.EDataPoolStore arg0 = (DataPoolMgr.EDataPoolStore)ToLua.CheckObject(L, 1, typeof(DataPoolMgr.EDataPoolStore));
			string arg1 = ToLua.CheckString(L, 2);
			// The pool table is pushed as one result and its C# handle released.
			return PushTable(L, DataPoolMgr.GetQueryTable(arg0, arg1));
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int FindByKey(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			DataPoolMgr.EDataPoolStore arg0 = (DataPoolMgr.EDataPoolStore)ToLua.CheckObject(L, 1, typeof(DataPoolMgr.EDataPoolStore));
			string arg1 = ToLua.CheckString(L, 2);
			// Truncated like the row in GetDataStr: 2.9 becomes key 2.
			int arg2 = (int)LuaDLL.luaL_checknumber(L, 3);
			DataPoolVariable o = DataPoolMgr.FindByKey(arg0, arg1, arg2);
			// The variable goes to Lua as a userdata that TransVar2Table can take back.
			ToLua.PushObject(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int TransVar2Table(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			// Accepts only a DataPoolVariable userdata, such as one returned by FindByKey.
			DataPoolVariable arg0 = (DataPoolVariable)ToLua.CheckObject<DataPoolVariable>(L, 1);
			return PushTable(L, DataPoolMgr.TransVar2Table(arg0));
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SetKeyOfArray(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 4);
			DataPoolMgr.EDataPoolStore arg0 = (DataPoolMgr.EDataPoolStore)ToLua.CheckObject(L, 1, typeof(DataPoolMgr.EDataPoolStore));
			string arg1 = ToLua.CheckString(L, 2);
			string arg2 = ToLua.CheckString(L, 3);
			string arg3 = ToLua.CheckString(L, 4);
			// SetKeyOfArray has no result, so zero values are returned.
			DataPoolMgr.SetKeyOfArray(arg0, arg1, arg2, arg3);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetFiles(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			string arg0 = ToLua.CheckString(L, 1);
			string arg1 = ToLua.CheckString(L, 2);
			bool arg2 = LuaDLL.luaL_checkboolean(L, 3);
			// The third argument must be a Lua boolean; the file list comes back as a table.
			return PushTable(L, DataPoolMgr.GetFiles(arg0, arg1, arg2));
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LoadDp(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			string arg0 = ToLua.CheckString(L, 1);
			// The loaded pool arrives in Lua as a table.
			return PushTable(L, DataPoolMgr.LoadDp(arg0));
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LoadLuaTbl(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			string arg0 = ToLua.CheckString(L, 1);
			string arg1 = ToLua.CheckString(L, 2);
			string o = DataPoolMgr.LoadLuaTbl(arg0, arg1);
			// LoadLuaTbl's string result is pushed as the single return value.
			LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ReloadDPC(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			// The only instance method bound here: the first argument is the DataPoolMgr object
			// itself, so Lua calls it with colon syntax and passes two strings.
			DataPoolMgr obj = (DataPoolMgr)ToLua.CheckObject<DataPoolMgr>(L, 1);
			string arg0 = ToLua.CheckString(L, 2);
			string arg1 = ToLua.CheckString(L, 3);
			obj.ReloadDPC(arg0, arg1);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Instance(IntPtr L)
	{
		try
		{
			// Pushes the current DataPoolMgr.Instance on each read, so Lua sees whatever object is
			// current at that moment.
			ToLua.PushObject(L, DataPoolMgr.Instance);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
