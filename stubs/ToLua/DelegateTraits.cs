// Stand-in for tolua#'s DelegateTraits<T>: makes a T that calls a Lua function, through the
// creator that the project's DelegateFactory sets for T.
using System;

namespace LuaInterface
{
    public static class DelegateTraits<T>
    {
        static Func<LuaFunction, LuaTable, Delegate> s_create;

        public static void Init(Func<LuaFunction, LuaTable, Delegate> create)
        {
            s_create = create;
        }

        public static Delegate Create(LuaFunction func)
        {
            return Create(func, null);
        }

        public static Delegate Create(LuaFunction func, LuaTable self)
        {
            return s_create(func, self);
        }
    }
}
