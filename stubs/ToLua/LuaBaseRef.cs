// Stand-in for tolua#'s LuaBaseRef: a Lua value held from C# through a registry reference.
using System;
using KeraLua;

namespace LuaInterface
{
    public abstract class LuaBaseRef : IDisposable
    {
        internal readonly LuaState state;
        internal int reference;

        internal LuaBaseRef(LuaState state, int reference)
        {
            this.state = state;
            this.reference = reference;
        }

        public void Dispose()
        {
            if (reference != 0 && !state.closed)
                state.L.Unref(LuaRegistry.Index, reference);
            reference = 0;
        }
    }
}
