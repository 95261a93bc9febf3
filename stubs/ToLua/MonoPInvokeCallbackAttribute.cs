// Stand-in for tolua#'s MonoPInvokeCallbackAttribute: marks a wrap's callbacks; only a marker here.
using System;

namespace LuaInterface
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}
