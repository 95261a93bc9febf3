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
        UIWorldMapWrap.Register(L);
        BuildMapWrap.Register(L);
        UIAdjustMapWrap.Register(L);
        UIAnchorWrap.Register(L);
        UITwoFingerWrap.Register(L);
        UIWidgetContainerWrap.Register(L);
        ModelSelectWrap.Register(L);
        AuxLineWrap.Register(L);
        UIUtilWrap.Register(L);
        AudioManagerWrap.Register(L);
        CObjMiniMapManagerWrap.Register(L);
        MainPlayerControllerWrap.Register(L);
        Singleton_FenreVio_C3DCutsceneManagerWrap.Register(L);
        CGamePathFinderWrap.Register(L);
        L.BeginModule("UITweener");
        UITweener_StyleWrap.Register(L);
        L.EndModule();
        L.EndModule();
        SysWarp.Bind(L);
    }
}
