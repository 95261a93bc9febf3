// Stand-in for tolua#'s NoToLuaAttribute: keeps a member out of generated wraps; only a marker here.
using System;

namespace LuaInterface
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class NoToLuaAttribute : Attribute
    {
    }
}
