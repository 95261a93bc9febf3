// Stand-in for tolua#'s StackTraits<T>: reads a T from the Lua stack (To, or Check, which fails on
// a value of another type); Push is where a wrap sets its own push.
using System;

namespace LuaInterface
{
    public static class StackTraits<T>
    {
        public static Action<IntPtr, T> Push;

        public static Func<IntPtr, int, T> To = (L, pos) => (T)ToLua.ChangeType(ToLua.ToObject(L, pos), typeof(T));

        public static Func<IntPtr, int, T> Check = (L, pos) =>
        {
            if (!TypeTraits<T>.Check(L, pos))
                throw LuaDLL.ArgError(L, pos, typeof(T).Name);
            return To(L, pos);
        };
    }
}
