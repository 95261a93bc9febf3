// Stand-in for tolua#'s LuaTable: raw reads and writes of a Lua table held from C#.
using KeraLua;

namespace LuaInterface
{
    public class LuaTable : LuaBaseRef
    {
        internal LuaTable(LuaState state, int reference) : base(state, reference)
        {
        }

        public object this[string key]
        {
            get
            {
                Lua L = state.L;
                L.RawGetInteger(LuaRegistry.Index, reference);
                L.PushString(key);
                L.RawGet(-2);
                object o = state.ToObject(L, -1);
                L.Pop(2);
                return o;
            }
            set
            {
                Lua L = state.L;
                L.RawGetInteger(LuaRegistry.Index, reference);
                L.PushString(key);
                state.PushVariant(L, value);
                L.RawSet(-3);
                L.Pop(1);
            }
        }

        public object this[int index]
        {
            get
            {
                Lua L = state.L;
                L.RawGetInteger(LuaRegistry.Index, reference);
                L.RawGetInteger(-1, index);
                object o = state.ToObject(L, -1);
                L.Pop(2);
                return o;
            }
            set
            {
                Lua L = state.L;
                L.RawGetInteger(LuaRegistry.Index, reference);
                state.PushVariant(L, value);
                L.RawSetInteger(-2, index);
                L.Pop(1);
            }
        }
    }
}
