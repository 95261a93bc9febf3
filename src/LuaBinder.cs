using LuaInterface;

/// <summary>
/// The project's binding registry: registers every wrap with the Lua state.
/// </summary>
public static class LuaBinder
{
    public static void Bind(LuaState L)
    {
        L.BeginModule(null);
        BuildingUpdateMgrWrap.Register(L);
        CharEquipWrap.Register(L);
        CharPartWrap.Register(L);
        LocalNotificationWrap.Register(L);
        ChannelSdkManagerWrap.Register(L);
        BuglyTestWrap.Register(L);
        L.EndModule();
        SysWarp.Bind(L);
    }
}
