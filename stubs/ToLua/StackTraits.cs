// Stand-in for tolua#'s StackTraits<T>: reads a T from the Lua stack (To, or Check, which fails on
// a value of another type) and pushes one (Push, which a wrap may set).
using System;

namespace LuaInterface
{
    public static class StackTraits<T>
    {
        public static Action<IntPtr, T> Push = (L, value) => ToLua.Push(L, (object)value);

        public static Func<IntPtr, int, T> To = (L, pos) => (T)ToLua.ChangeType(ToLua.ToObject(L, pos), typeof(T));

        public static Func<IntPtr, int, T> Check = (L, pos) =>
        {
            if (!TypeTraits<T>.Check(L, pos))
                throw LuaDLL.ArgError(L, pos, typeof(T).Name);
            return To(L, pos);
        };
    }
}
