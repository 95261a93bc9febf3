/*
 * Registers two C# functions in a Lua table named sys that send raw protocol bytes through the
 * game session. Each one checks its argument count, reads the Lua string's pointer and an explicit
 * size, and passes them on. Any exception is turned into a Lua error through toluaL_exception.
 */
#region usings

using System;
using Debugger = UnityEngine.Debug;
using LuaInterface;

#endregion

public class SysWarp
{
    public static void Bind(LuaState L)
    {
        L.BeginModule(null);

        L.BeginModule("sys");
        L.RegFunction("SendGameProtocol", SendGameProtocol);
        L.RegFunction("SendGameProtocolByArg", SendGameProtocolByArg);
        L.EndModule();

        L.EndModule();
    }
    
    /// <summary>
    /// The attribute lets the native Lua runtime call this static method on platforms that compile
    /// ahead of time.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int SendGameProtocol(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 2);
            int len = 0;
            // The string's raw pointer is passed on, and the size comes from argument 2 rather
            // than len.
            System.IntPtr msg = LuaDLL.tolua_tolstring(L, 1, out len);
            int size = (int)LuaDLL.luaL_checknumber(L, 2);
            CGame.Instance.GameSession.SendGameProtocolByPtr(msg, size);
            // Zero results are returned to Lua.
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int SendGameProtocolByArg(IntPtr L)
    {
        try
        {
            // Arguments 3 and 4 are the colon-separated role and camp lists that
            // SendGameProtocolByPtr2 parses.
            ToLua.CheckArgsCount(L, 4);
            int len = 0;
            System.IntPtr msg = LuaDLL.tolua_tolstring(L, 1, out len);
            int size = (int)LuaDLL.luaL_checknumber(L, 2);
            string roles = ToLua.CheckString(L, 3);
            string camps = ToLua.CheckString(L, 4);
            CGame.Instance.GameSession.SendGameProtocolByPtr2(msg, size, roles, camps);
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }
}
