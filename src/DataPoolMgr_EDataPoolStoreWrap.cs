/*
 * Exposes the three EDataPoolStore values to Lua as read-only enum fields, and each getter pushes
 * its value as one result.
 */
using System;
using LuaInterface;

public class DataPoolMgr_EDataPoolStoreWrap
{
	public static void Register(LuaState L)
	{
		// Read-only names for the stores that DataPoolMgr's Lua side takes.
		L.BeginEnum(typeof(DataPoolMgr.EDataPoolStore));
		L.RegVar("Element", get_Element, null);
		L.RegVar("GameUI", get_GameUI, null);
		L.RegVar("Server", get_Server, null);
		L.EndEnum();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Element(IntPtr L)
	{
		// Pushed boxed as the enum type, the form that ToLua.CheckObject in DataPoolMgrWrap checks
		// for.
		ToLua.Push(L, DataPoolMgr.EDataPoolStore.Element);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_GameUI(IntPtr L)
	{
		ToLua.Push(L, DataPoolMgr.EDataPoolStore.GameUI);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Server(IntPtr L)
	{
		ToLua.Push(L, DataPoolMgr.EDataPoolStore.Server);
		return 1;
	}
}
