/*
 * Gives Lua read access to the shared Singleton<FenreVio.C3DCutsceneManager> instance, registered
 * under an explicit Lua name.
 */
using System;
using LuaInterface;

public class Singleton_FenreVio_C3DCutsceneManagerWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(Singleton<FenreVio.C3DCutsceneManager>), typeof(System.Object), "Singleton_FenreVio_C3DCutsceneManager");

		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// The null setter makes instance read-only from Lua.
		L.RegVar("instance", get_instance, null);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_instance(IntPtr L)
	{
		try
		{
			ToLua.PushObject(L, Singleton<FenreVio.C3DCutsceneManager>.instance);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
