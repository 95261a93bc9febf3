/*
 * Builds the whole Lua binding in one pass. Inside the global module it registers each wrapped
 * class, then opens named submodules so nested types land under their outer class, closes the
 * global module and binds the system types. Last, FromTable installs check and read traits for
 * Pos2D and MapWallPos, so Lua can pass either the boxed struct or a plain table with the named
 * fields.
 */
using System;
using LuaInterface;
using UnityEngine;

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
        CGameSessionWrap.Register(L);
        Pos2DWrap.Register(L);
        GameSceneManagerWrap.Register(L);
        DataPoolMgrWrap.Register(L);
        UIInputChangeEventWrap.Register(L);
        UIInputSubmitEventWrap.Register(L);
        // Each named BeginModule is closed by the EndModule after its wraps, and the outer null
        // module is closed only after all nested ones.
        L.BeginModule("FenreVio");
        FenreVio_C3DCutsceneManagerWrap.Register(L);
        FenreVio_C3DObjectManagerWrap.Register(L);
        L.EndModule();
        L.BeginModule("UITweener");
        UITweener_StyleWrap.Register(L);
        L.EndModule();
        // The class tables registered above take their nested enums.
        L.BeginModule("LocalNotification");
        LocalNotification_ImportanceWrap.Register(L);
        L.EndModule();
        L.BeginModule("UIAnchor");
        UIAnchor_SideWrap.Register(L);
        L.EndModule();
        L.BeginModule("DataPoolMgr");
        DataPoolMgr_EDataPoolStoreWrap.Register(L);
        L.EndModule();
        L.EndModule();
        SysWarp.Bind(L);
        // A table {x = 3, z = 4} becomes new Pos2D(3, 4); Convert.ToSingle turns the boxed Lua
        // number into a float.
        FromTable<Pos2D>(t => new Pos2D(Convert.ToSingle(t["x"]), Convert.ToSingle(t["z"])));
        FromTable<MapWallPos>(t => new MapWallPos(Convert.ToInt32(t["one"]), Convert.ToInt32(t["another"])));
    }

    /// <summary>
    /// Lets Lua pass T as a table ({x, z} for Pos2D, {one, another} for MapWallPos) as well as the object itself.
    /// </summary>
    static void FromTable<T>(Func<LuaTable, T> read)
    {
        // TypeTraits<Vector3>.Check is true for a Lua table.
        TypeTraits<T>.Check = (L, pos) => TypeTraits<Vector3>.Check(L, pos) || ToLua.ToObject(L, pos) is T;
        StackTraits<T>.To = (L, pos) =>
        {
            // An argument that is not a table is taken as the boxed T itself.
            if (!TypeTraits<Vector3>.Check(L, pos))
                return (T)ToLua.ToObject(L, pos);
            LuaTable t = ToLua.CheckLuaTable(L, pos);
            T value = read(t);
            // Dispose releases the reference taken by CheckLuaTable; the returned value keeps no
            // link to the table.
            t.Dispose();
            return value;
        };
    }
}
