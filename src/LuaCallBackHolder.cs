/*
 * Caches Lua functions by name, fetches each from LuaClient on first request, and disposes them
 * all together in Release.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;
using FenreVio;
using LuaFramework;

public static class LuaCallBackHolder
{
    public static Dictionary<string, LuaFunction> m_functionDic = new Dictionary<string, LuaFunction>();

    public static LuaFunction GetFunction(string name)
    {
        LuaFunction func = null;
        // Only non-null results are cached, so a missing name is looked up again on every call.
        if (m_functionDic.TryGetValue(name, out func))
        {
            return func;
        }
        func = LuaClient.Instance.Lua.GetFunction(name, true);
        if (func != null)
        {
            m_functionDic.Add(name, func);
        }
        return func;
    }
    public static void Release()
    {
        // Disposes the same functions handed out earlier, so callers must not use them after
        // Release.
        Dictionary<string, LuaFunction>.Enumerator it = m_functionDic.GetEnumerator();
        while (it.MoveNext())
        {
            it.Current.Value.Dispose();
        }
        it.Dispose();
        m_functionDic.Clear();
    }
}
