// Stand-in for tolua#'s LuaDLL: the stack functions the wraps call. None of them raises a Lua
// error: a failed check and toluaL_exception/luaL_throw record the message, and the Lua wrapper
// around the registered function raises it once the C# code has returned.
using System;
using System.Runtime.InteropServices;
using KeraLua;

namespace LuaInterface
{
    public static class LuaDLL
    {
        [ThreadStatic]
        internal static string s_error;

        [DllImport("lua54", EntryPoint = "lua_tolstring")]
        static extern IntPtr native_tolstring(IntPtr L, int index, out UIntPtr len);

        internal static void Record(string msg)
        {
            if (s_error == null)
                s_error = msg ?? "error";
        }

        // Records a failed check; the exception stops the wrap's own code.
        internal static LuaException ArgError(IntPtr L, int pos, string expected)
        {
            Lua l = Lua.FromIntPtr(L);
            object o = l.Type(pos) == LuaType.UserData ? LuaState.Get(L).GetUserObject(l, l.AbsIndex(pos)) : null;
            string got = o != null ? o.GetType().Name : l.TypeName(pos);
            LuaException e = new LuaException(string.Format("bad argument #{0} ({1} expected, got {2})", pos, expected, got));
            Record(e.Message);
            return e;
        }

        public static int lua_gettop(IntPtr L)
        {
            return Lua.FromIntPtr(L).GetTop();
        }

        public static double lua_tonumber(IntPtr L, int pos)
        {
            return Lua.FromIntPtr(L).ToNumber(pos);
        }

        public static double luaL_checknumber(IntPtr L, int pos)
        {
            Lua l = Lua.FromIntPtr(L);
            if (!l.IsNumber(pos))
                throw ArgError(L, pos, "number");
            return l.ToNumber(pos);
        }

        public static bool lua_toboolean(IntPtr L, int pos)
        {
            return Lua.FromIntPtr(L).ToBoolean(pos);
        }

        public static bool luaL_checkboolean(IntPtr L, int pos)
        {
            Lua l = Lua.FromIntPtr(L);
            if (l.Type(pos) != LuaType.Boolean)
                throw ArgError(L, pos, "boolean");
            return l.ToBoolean(pos);
        }

        public static long tolua_toint64(IntPtr L, int pos)
        {
            Lua l = Lua.FromIntPtr(L);
            return l.IsInteger(pos) ? l.ToInteger(pos) : (long)l.ToNumber(pos);
        }

        public static long tolua_checkint64(IntPtr L, int pos)
        {
            if (!Lua.FromIntPtr(L).IsNumber(pos))
                throw ArgError(L, pos, "long");
            return tolua_toint64(L, pos);
        }

        public static IntPtr tolua_tolstring(IntPtr L, int pos, out int len)
        {
            UIntPtr size;
            IntPtr p = native_tolstring(L, pos, out size);
            len = (int)size;
            return p;
        }

        public static int lua_isuserdata(IntPtr L, int pos)
        {
            return Lua.FromIntPtr(L).IsUserData(pos) ? 1 : 0;
        }

        public static void lua_pushboolean(IntPtr L, bool value)
        {
            Lua.FromIntPtr(L).PushBoolean(value);
        }

        public static void lua_pushinteger(IntPtr L, int n)
        {
            Lua.FromIntPtr(L).PushInteger(n);
        }

        public static void lua_pushnumber(IntPtr L, double n)
        {
            Lua.FromIntPtr(L).PushNumber(n);
        }

        public static void lua_pushstring(IntPtr L, string s)
        {
            if (s == null)
                Lua.FromIntPtr(L).PushNil();
            else
                Lua.FromIntPtr(L).PushString(s);
        }

        public static int luaL_throw(IntPtr L, string message)
        {
            Record(message);
            return 0;
        }

        public static int toluaL_exception(IntPtr L, Exception e, object o = null, string msg = null)
        {
            Record(o != null || msg == null ? e.Message : msg);
            return 0;
        }
    }
}
