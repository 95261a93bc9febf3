using LuaInterface;

/// <summary>
/// Makes the delegate types that wraps take from Lua out of Lua functions (with an optional self
/// table passed first).
/// </summary>
public static class DelegateFactory
{
    public static void Init()
    {
        DelegateTraits<BuildingUpdateMgr.OnCloseToRoleDelegate>.Init((func, self) => new BuildingUpdateMgr.OnCloseToRoleDelegate(go => Call(func, self, go)));
        DelegateTraits<ModelSelect.OnPicked>.Init((func, self) => new ModelSelect.OnPicked(go => Call(func, self, go)));
    }

    static void Call<T>(LuaFunction func, LuaTable self, T arg)
    {
        if (self == null)
        {
            func.Call(arg);
        }
        else
        {
            func.Call(self, arg);
        }
    }
}
