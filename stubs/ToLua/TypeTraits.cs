// Stand-in for tolua#'s TypeTraits<T>: whether a Lua value can be read as a T. A wrap may set Check.
using System;

namespace LuaInterface
{
    public static class TypeTraits<T>
    {
        public static Func<IntPtr, int, bool> Check = (L, pos) => TypeChecker.CheckType(typeof(T), L, pos);
    }
}
