// Stand-in for tolua#'s LuaCSFunction: the C# function type that the wraps register.
using System;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr L);
}
