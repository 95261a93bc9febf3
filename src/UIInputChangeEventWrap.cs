using System;
using LuaInterface;

/// <summary>
/// Binds UIInputChangeEvent so Lua can give it the function that hears the input field.
/// </summary>
public class UIInputChangeEventWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(UIInputChangeEvent), typeof(UnityEngine.MonoBehaviour));
		L.RegFunction("AddLuaChangeFunction", AddLuaChangeFunction);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int AddLuaChangeFunction(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UIInputChangeEvent obj = (UIInputChangeEvent)ToLua.CheckObject<UIInputChangeEvent>(L, 1);
			LuaFunction arg0 = ToLua.CheckLuaFunction(L, 2);
			obj.AddLuaChangeFunction(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
