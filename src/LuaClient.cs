using UnityEngine;
using LuaInterface;

/// <summary>
/// The game's Lua entry: when it wakes it creates the Lua state, registers the bindings and runs
/// Lua/Main.lua's Main.
/// </summary>
public class LuaClient : MonoBehaviour
{
    public static LuaClient Instance;

    public LuaState Lua { get; private set; }

    void Awake()
    {
        Instance = this;
        Lua = new LuaState();
        LuaBinder.Bind(Lua);
        DelegateFactory.Init();
        string luaPath = Application.dataPath + "/Lua";
        Lua.AddSearchPath(luaPath);
        Lua.DoFile(luaPath + "/Main.lua");
        LuaFunction main = Lua.GetFunction("Main");
        main.Call();
        main.Dispose();
    }

    void OnDestroy()
    {
        // The cached functions belong to this state, so they go before it closes.
        LuaCallBackHolder.Release();
        Lua.Dispose();
        Instance = null;
    }
}
