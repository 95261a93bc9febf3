using System;
using LuaInterface;

/// <summary>
/// Binds UIInputSubmitEvent so Lua can give it the function that hears the input field.
/// </summary>
public class UIInputSubmitEventWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(UIInputSubmitEvent), typeof(UnityEngine.MonoBehaviour));
		L.RegFunction("AddLuaSubmitFunction", AddLuaSubmitFunction);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddLuaSubmitFunction(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UIInputSubmitEvent obj = (UIInputSubmitEvent)ToLua.CheckObject<UIInputSubmitEvent>(L, 1);
			LuaFunction arg0 = ToLua.CheckLuaFunction(L, 2);
			obj.AddLuaSubmitFunction(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
