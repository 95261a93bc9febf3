using LuaInterface;
using UnityEngine;

namespace LuaFramework
{
    /// <summary>
    /// Helpers for calling into the game's Lua scripts.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The camera the game world is seen through.
        /// </summary>
        public static Camera GetMainCam()
        {
            return Camera.main;
        }

        /// <summary>
        /// Calls module.func with the given arguments; an empty module name means a global function.
        /// </summary>
        public static void CallLuaMethod(string module, string func, params object[] args)
        {
            string name = string.IsNullOrEmpty(module) ? func : module + "." + func;
            LuaFunction luaFunc = LuaClient.Instance.Lua.GetFunction(name);
            if (luaFunc == null)
            {
                return;
            }
            luaFunc.BeginPCall();
            foreach (object arg in args)
            {
                luaFunc.PushObject(arg);
            }
            luaFunc.PCall();
            luaFunc.EndPCall();
            luaFunc.Dispose();
        }
    }
}
