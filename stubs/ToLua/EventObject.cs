// Stand-in for tolua#'s EventObject: what an event property gives Lua, so that `ev + d` and
// `ev - d` hand the setter the delegate to add or remove.
using System;

namespace LuaInterface
{
    public class EventObject
    {
        public EventOp op = EventOp.None;
        public Delegate func;
        public Type type;

        public EventObject(Type t)
        {
            type = t;
        }
    }
}
