// Stand-in for tolua#'s EventOp: the change an EventObject carries.
namespace LuaInterface
{
    public enum EventOp
    {
        None,
        Add,
        Sub,
    }
}
