/*
 * Loads three data pools (element, version and game UI) into a singleton, from loose .dpc files or
 * from the package depending on isReadDPC, and turns pool variables into Lua tables. A static
 * three-state flag set by EnableLuaTbls picks the data source. While it is unset, GetDataStr
 * returns empty; while it is true, lookups go to Lua and the native pools are not loaded.
 * TransVar2Table walks a variable recursively, turning arrays into 1-based Lua sequences and
 * structs into tables keyed by name, and disposes every variable it fetches. LoadDp and
 * GetDpTblNames open their own pool on each call and release it before returning, apart from the
 * cached pools.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using LuaInterface;

/// <summary>
/// DataPoolMgr。
/// 管理数据池的加载、重载以及转成Lua表。
/// </summary>
public class DataPoolMgr
{
    /// <summary>
    /// When true, every loader here reads loose files with Load; when false, it reads from the
    /// package with LoadFromPackage.
    /// </summary>
    public bool isReadDPC;
    /// <summary>
    /// LoadLuaTbl appends this to Application.dataPath, so loose files resolve to a DataPool folder
    /// beside the data folder.
    /// </summary>
    public const string DPC_PATH = "/../DataPool";

    private DataPool ElementDP;
    private DataPool VersionDP;
    private DataPool GameUIDP;

    /// <summary>
    /// null means no mode is chosen yet, true means Lua tables serve the data and the native pools
    /// are skipped, and false means the native pools are loaded. Release resets it to null.
    /// </summary>
    private static bool? _isLuaTblsEnabled;

    /// <summary>
    /// Eagerly created; all the static helpers go through this one instance.
    /// </summary>
    private static DataPoolMgr instance = new DataPoolMgr();

    /// <summary>
    /// GetStore compares values with ==, so only Element or GameUI on its own resolves to a pool;
    /// Server or a combined value such as Element|GameUI gives null.
    /// </summary>
    [System.Flags]
    public enum EDataPoolStore : int
    {
        Element = 1,
        GameUI = 2,
        Server = 4,
    }

    [NoToLua]
    public delegate void OnLoadDpProgress(string tblName, int tblIdx, int tblNum);

    public DataPoolMgr() { }

    public static DataPoolMgr Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Succeeds trivially when the pools already exist or Lua tables are enabled.
    /// </summary>
    public bool Init()
    {
        if (!initElementData())
            return false;
        return true;
    }

    /// <summary>
    /// All three pools are assigned before loading, so after a failed load the guard sees ElementDP
    /// as non-null and a later call returns true without retrying.
    /// </summary>
    private bool initElementData()
    {
        //已经加载过或者使用Lua表时不需要加载
        if (ElementDP != null || _isLuaTblsEnabled == true)
            return true;

        ElementDP = new DataPool();
        VersionDP = new DataPool();
        GameUIDP = new DataPool();

        bool elementOk = false;
        bool versionOk = false;
        bool gameUIOk = false;
        // These literal paths match the DPC_PATH and "DataPool" formats that ReloadDPC and OpenDp
        // build.
        if (isReadDPC)
        {
            elementOk = ElementDP.Load("/../DataPool/elementdata.dpc", DataPool.DataPoolLoad.ReadOnly);
            versionOk = VersionDP.Load("/../DataPool/version.dpc", DataPool.DataPoolLoad.ReadOnly);
            gameUIOk = GameUIDP.Load("/../DataPool/gameui_eng.dpc", DataPool.DataPoolLoad.ReadOnly);
        }
        else
        {
            elementOk = ElementDP.LoadFromPackage("DataPool\\elementdata.dpc", DataPool.DataPoolLoad.ReadOnly);
            versionOk = VersionDP.LoadFromPackage("DataPool\\version.dpc", DataPool.DataPoolLoad.ReadOnly);
            gameUIOk = GameUIDP.LoadFromPackage("DataPool\\gameui_eng.dpc", DataPool.DataPoolLoad.ReadOnly);
        }
        // Each load has already run and stored its result, so one failure does not skip the
        // others; the call succeeds only if all three did.
        return elementOk && versionOk && gameUIOk;
    }

    /// <summary>
    /// 重新加载数据池，完成后通知Lua
    /// </summary>
    /// <param name="tabName"></param>
    /// <param name="dpcName"></param>
    public void ReloadDPC(string tabName, string dpcName)
    {
        // The pool is chosen by a substring test in this order: elementdata, then version, then
        // gameui. For example, "gameui_eng" selects GameUIDP and reloads DataPool/gameui_eng.dpc.
        // A name that matches none returns without notifying Lua.
        DataPool dp = null;
        if (dpcName.Contains("elementdata"))
            dp = ElementDP;
        else if (dpcName.Contains("version"))
            dp = VersionDP;
        else if (dpcName.Contains("gameui"))
            dp = GameUIDP;
        else
            return;

        // The pool is null when it was never loaded, for example in Lua-table mode; nothing is
        // reloaded then, but Lua is still notified.
        if (dp != null)
        {
            // The same DataPool object is released and refilled in place; the load result is not
            // checked.
            dp.Release();
            if (isReadDPC)
                dp.Load(string.Format("{0}/{1}.dpc", DPC_PATH, dpcName), DataPool.DataPoolLoad.ReadOnly);
            else
                dp.LoadFromPackage(string.Format("{0}\\{1}.dpc", "DataPool", dpcName), DataPool.DataPoolLoad.ReadOnly);
        }
        // Lua receives tabName once the reload has been attempted, whatever its outcome.
        LuaFramework.Util.CallLuaMethod(string.Empty, "API_ReloadDatapoolFinished", new object[] { tabName });
    }

    /// <summary>
    /// The flag goes back to unset, so GetDataStr returns empty until EnableLuaTbls runs again.
    /// Nulling the pools lets initElementData rebuild them.
    /// </summary>
    public void Release()
    {
        _isLuaTblsEnabled = null;
        if (ElementDP != null)
        {
            ElementDP.Release();
            ElementDP = null;
        }
        if (VersionDP != null)
        {
            VersionDP.Release();
            VersionDP = null;
        }
        if (GameUIDP != null)
        {
            GameUIDP.Release();
            GameUIDP = null;
        }
    }

    /// <summary>
    /// Collects one variable per member in the iterator range; the caller owns each returned
    /// variable.
    /// </summary>
    private static DataPoolVariable[] getEnumMember(DataPoolIterator itBegin, DataPoolIterator itEnd)
    {
        List<DataPoolVariable> list = new List<DataPoolVariable>();
        for (DataPoolIterator it = itBegin; it != itEnd; it++)
        {
            DataPoolVariable v = it.ToVariable();
            list.Add(v);
        }
        return list.ToArray();
    }

    /// <summary>
    /// Loops over a clone of itFirst rather than itFirst itself.
    /// </summary>
    private static DataPoolVariable[] EnumArray(DataPoolElementIterator itFirst, DataPoolElementIterator itLast)
    {
        List<DataPoolVariable> list = new List<DataPoolVariable>();
        for (DataPoolElementIterator it = itFirst.Clone(); it != itLast; it++)
        {
            DataPoolVariable v = it.ToVariable();
            list.Add(v);
        }
        return list.ToArray();
    }

    /// <summary>
    /// Returns null for an invalid variable instead of an empty array.
    /// </summary>
    private static DataPoolVariable[] GetArray(DataPoolVariable var)
    {
        if (var.IsValid())
            return EnumArray(var.array_begin(), var.array_end());
        return null;
    }

    private static DataPoolVariable[] GetMember(DataPoolVariable var)
    {
        if (var.IsValid())
            return getEnumMember(var.begin(), var.end());
        return null;
    }

    /// <summary>
    /// Anything other than exactly Element or GameUI yields null, which every caller treats as "no
    /// store".
    /// </summary>
    private static DataPool GetStore(EDataPoolStore eDP)
    {
        if (eDP == EDataPoolStore.Element)
            return Instance.ElementDP;
        if (eDP == EDataPoolStore.GameUI)
            return Instance.GameUIDP;
        return null;
    }

    /// <summary>
    /// Gives null when the store is missing; otherwise it returns whatever the pool returns, and
    /// the caller must dispose it, as GetDataStr does.
    /// </summary>
    public static DataPoolVariable FindByKey(EDataPoolStore eDP, string strType, int id)
    {
        DataPoolVariable result = null;
        DataPool dp = GetStore(eDP);
        if (dp != null)
            result = dp.FindByKey(strType, id);
        return result;
    }

    /// <summary>
    /// Converts through the global Lua state; gives null when the store or the query result is
    /// missing.
    /// </summary>
    public static LuaTable GetQueryTable(EDataPoolStore eDP, string name)
    {
        DataPoolVariable var = null;
        DataPool dp = GetStore(eDP);
        if (dp != null)
            var = dp.Query(name);
        if (var != null)
            return TransVar2Table(var);
        return null;
    }

    /// <summary>
    /// With no matching store, it only logs an error.
    /// </summary>
    public static void SetKeyOfArray(EDataPoolStore eDP, string strType, string strTemplate, string strKey)
    {
        DataPool dp = GetStore(eDP);
        if (dp != null)
            dp.SetKeyOfArray(strType, strTemplate, strKey);
        else
            Debug.LogError("There is no datapool to setKeyofArray");
    }

    /// <summary>
    /// DWORD and SDWORD both go through ToInterger, and STRUCT recurses. Any other category leaves
    /// the slot unset, which leaves a hole in the 1-based sequence.
    /// </summary>
    private static void SetArrayTable(LuaState luaState, LuaTable table, int index, DataPoolVariable var)
    {
        DataPool.TypeCategory category = var.GetTypeCategory();
        if (category == DataPool.TypeCategory.STRING)
            table[index] = var.ToString();
        else if (category == DataPool.TypeCategory.FLOAT)
            table[index] = var.ToFloat();
        else if (category == DataPool.TypeCategory.DWORD)
            table[index] = var.ToInterger();
        else if (category == DataPool.TypeCategory.SDWORD)
            table[index] = var.ToInterger();
        else if (category == DataPool.TypeCategory.STRUCT)
            table[index] = TransVar2Table(luaState, var);
    }

    /// <summary>
    /// Same mapping as SetArrayTable but keyed by the variable's name; an unhandled category leaves
    /// that key absent.
    /// </summary>
    private static void SetTable(LuaState luaState, LuaTable table, DataPoolVariable var)
    {
        string name = var.VariableName();
        DataPool.TypeCategory category = var.GetTypeCategory();
        if (category == DataPool.TypeCategory.STRING)
            table[name] = var.ToString();
        else if (category == DataPool.TypeCategory.FLOAT)
            table[name] = var.ToFloat();
        else if (category == DataPool.TypeCategory.DWORD)
            table[name] = var.ToInterger();
        else if (category == DataPool.TypeCategory.SDWORD)
            table[name] = var.ToInterger();
        else if (category == DataPool.TypeCategory.STRUCT)
            table[name] = TransVar2Table(luaState, var);
    }

    /// <summary>
    /// 将数据池变量转成Lua表
    /// </summary>
    [NoToLua]
    public static LuaTable TransVar2Table(LuaState luaState, DataPoolVariable var)
    {
        // A null or invalid variable is logged and gives null rather than an empty table.
        if (var == null)
        {
            Debug.LogError("TransVar2Table DataPoolVariable is null");
            return null;
        }
        if (!var.IsValid())
        {
            Debug.LogError(string.Format(" DataPoolVariable is not valid:{0}", var.VariableName()));
            return null;
        }

        LuaTable table = luaState.NewTable(0, 0);
        // Array handling applies when the length is above 1 or the array is dynamic. A length of 3
        // gives a Lua table {[1],[2],[3]}, while a fixed length of 1 falls through to member
        // iteration.
        if (var.GetLength() > 1 || var.IsDynamicArray())
        {
            DataPoolVariable[] elements = GetArray(var);
            for (int i = 0; i < elements.Length; i++)
            {
                SetArrayTable(luaState, table, i + 1, elements[i]);
                // Each element is disposed once its value has been copied into the Lua table.
                elements[i].Dispose();
            }
        }
        else
        {
            for (DataPoolIterator it = var.begin(); it != var.end(); it++)
            {
                DataPoolVariable member = it.ToVariable();
                // Dynamic-array members get their own subtable here because SetTable has no array
                // case.
                if (member.IsDynamicArray())
                {
                    LuaTable subTable = luaState.NewTable(0, 0);
                    DataPoolVariable[] elements = GetArray(member);
                    for (int i = 0; i < elements.Length; i++)
                    {
                        SetArrayTable(luaState, subTable, i + 1, elements[i]);
                        elements[i].Dispose();
                    }
                    table[member.VariableName()] = subTable;
                }
                else
                {
                    SetTable(luaState, table, member);
                }
                // Every member fetched from the iterator is disposed, whichever branch handled it.
                member.Dispose();
            }
        }
        return table;
    }

    /// <summary>
    /// Uses LuaClient's global state.
    /// </summary>
    public static LuaTable TransVar2Table(DataPoolVariable var)
    {
        return TransVar2Table(LuaClient.Instance.Lua, var);
    }

    [NoToLua]
    public static string GetDataStr(LuaState luaState, EDataPoolStore dpType, string tblAlias, int id, string key)
    {
        // Until EnableLuaTbls is called, every lookup returns empty.
        if (!_isLuaTblsEnabled.HasValue)
            return string.Empty;

        // In Lua mode it returns the result of the Lua function DataPoolManager.GetData, passing
        // true as a fifth argument.
        if (_isLuaTblsEnabled.Value)
            return luaState.Invoke<EDataPoolStore, string, int, string, string>("DataPoolManager.GetData", dpType, tblAlias, id, key, true);

        // In native mode it finds the record by table alias and id, reads member key as a string,
        // and disposes both variables.
        DataPoolVariable var = FindByKey(dpType, tblAlias, id);
        if (var == null)
            return string.Empty;
        string str = string.Empty;
        if (var.IsValid())
        {
            DataPoolVariable member = var.MemberOf(key);
            str = member.ToString();
            member.Dispose();
        }
        var.Dispose();
        return str;
    }

    /// <summary>
    /// Same as the Lua-state overload, using the global state.
    /// </summary>
    public static string GetDataStr(EDataPoolStore dpType, string tblAlias, int id, string key)
    {
        if (!_isLuaTblsEnabled.HasValue)
            return string.Empty;
        return GetDataStr(LuaClient.Instance.Lua, dpType, tblAlias, id, key);
    }

    /// <summary>
    /// The flag is set before initElementData so its guard sees it. Passing false loads the native
    /// pools and logs on failure; passing true leaves any pools already loaded in place.
    /// </summary>
    public static void EnableLuaTbls(bool enable)
    {
        _isLuaTblsEnabled = enable;
        if (!enable && !Instance.initElementData())
            Debug.LogError("Failed to initialize DPC");
    }

    /// <summary>
    /// Paths go into a 1-based Lua array with backslashes turned into slashes, so "a\\b.txt"
    /// becomes "a/b.txt". Directory.GetFiles throws if dir does not exist.
    /// </summary>
    [NoToLua]
    public static LuaTable GetFiles(LuaState luaState, string dir, string searchPattern, bool topDirectoryOnly)
    {
        LuaTable table = luaState.NewTable(0, 0);
        string[] files = Directory.GetFiles(dir, searchPattern, topDirectoryOnly ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories);
        int index = 1;
        foreach (string file in files)
        {
            table[index++] = file.Replace('\\', '/');
        }
        return table;
    }

    public static LuaTable GetFiles(string dir, string searchPattern, bool topDirectoryOnly)
    {
        return GetFiles(LuaClient.Instance.Lua, dir, searchPattern, topDirectoryOnly);
    }

    /// <summary>
    /// Builds a new pool on every call and ignores the load result; the caller must call Release.
    /// </summary>
    private static DataPool OpenDp(string dpName)
    {
        DataPool dp = new DataPool();
        if (instance.isReadDPC)
            dp.Load(string.Format("{0}/{1}.dpc", DPC_PATH, dpName), DataPool.DataPoolLoad.ReadOnly);
        else
            dp.LoadFromPackage(string.Format("{0}\\{1}.dpc", "DataPool", dpName), DataPool.DataPoolLoad.ReadOnly);
        return dp;
    }

    /// <summary>
    /// 加载数据池，转成Lua表，tblName为空时加载全部表
    /// </summary>
    [NoToLua]
    public static LuaTable LoadDp(LuaState luaState, string dpName, string tblName = null, OnLoadDpProgress cb = null)
    {
        // Maps each converted table name to its Lua table.
        LuaTable result = luaState.NewTable(0, 0);
        DataPool dp = OpenDp(dpName);

        // tblNum is computed only when a progress callback is given. Counting every table takes a
        // full pass, after which the pool is released and reopened before the converting pass.
        int tblNum = 0;
        if (cb != null)
        {
            if (string.IsNullOrEmpty(tblName))
            {
                for (DataPoolIterator it = dp.begin(); it != dp.end(); it++)
                {
                    tblNum++;
                }
                dp.Release();
                dp = OpenDp(dpName);
            }
            else
            {
                tblNum = 1;
            }
        }

        // Starts at -1 so the first reported index is 0; with 5 tables, cb sees indices 0 through
        // 4 with a total of 5.
        int tblIdx = -1;
        for (DataPoolIterator it = dp.begin(); it != dp.end(); it++)
        {
            DataPoolVariable var = it.ToVariable();
            string name = var.VariableName();
            // A null or empty tblName converts every table. Otherwise only the first table with
            // that name is converted, and if none matches, the result is empty and cb is never
            // called.
            if (string.IsNullOrEmpty(tblName) || tblName == name)
            {
                tblIdx++;
                if (cb != null)
                    cb(name, tblIdx, tblNum);
                result[name] = TransVar2Table(luaState, var);
                // The variable is disposed here because the break skips the dispose at the end of
                // the loop.
                if (!string.IsNullOrEmpty(tblName))
                {
                    var.Dispose();
                    break;
                }
            }
            var.Dispose();
        }
        // The pool is released after conversion; the returned Lua tables hold copies of the
        // values.
        dp.Release();
        return result;
    }

    /// <summary>
    /// Converts every table with no progress callback, using the global Lua state.
    /// </summary>
    public static LuaTable LoadDp(string dpName)
    {
        return LoadDp(LuaClient.Instance.Lua, dpName, null, null);
    }

    /// <summary>
    /// Reads a Lua source file named "{dpName}+{tblName}.lua"; for example, "elementdata" and "npc"
    /// give DataPool/Lua/elementdata+npc.lua. It returns empty when the file is absent and
    /// otherwise decodes the bytes as UTF-8.
    /// </summary>
    public static string LoadLuaTbl(string dpName, string tblName)
    {
        byte[] buffer = null;
        if (Instance.isReadDPC)
        {
            string path = string.Format("{0}{1}/Lua/{2}+{3}.lua", Application.dataPath, DPC_PATH, dpName, tblName);
            if (File.Exists(path))
                buffer = File.ReadAllBytes(path);
        }
        else
        {
            string path = string.Format("DataPool/Lua/{0}+{1}.lua", dpName, tblName);
            // Logs only when the file exists in the package but cannot be opened; a missing file
            // is silent.
            if (AFileWrapper.exp_af_IsFileExist(path))
            {
                AFileImage file = new AFileImage();
                if (file.Open(new AString(path, true), false))
                {
                    buffer = file.GetBuffer();
                    file.Close();
                }
                else
                {
                    Debug.LogErrorFormat("Failed to open {0}", path);
                }
            }
        }
        return buffer == null ? string.Empty : Encoding.UTF8.GetString(buffer);
    }

    /// <summary>
    /// Lists top-level table names in iteration order from a pool opened just for this call.
    /// </summary>
    [NoToLua]
    public static List<string> GetDpTblNames(string dpName)
    {
        List<string> names = new List<string>();
        DataPool dp = OpenDp(dpName);
        for (DataPoolIterator it = dp.begin(); it != dp.end(); it++)
        {
            DataPoolVariable var = it.ToVariable();
            names.Add(var.VariableName());
            var.Dispose();
        }
        dp.Release();
        return names;
    }
}
