/*
 * Wraps a native path-finding library over P/Invoke: it sets up a map data pool, loads one scene's
 * map at a time, answers path, reachability and region queries, and places or removes obstacles
 * such as items, boards, mines, walls and doors. Two static flags set the order of calls:
 * InitMapDataPool must succeed before LoadMapData does anything, and a successful LoadMapData
 * enables the query wrappers, which otherwise return fixed fallbacks (null, true or 0). Paths
 * arrive through the native callback CopyData, which writes the shared static way_points; FindPath
 * and FindPathV3 clear it before the call and read it after. World Vector3 positions are reduced
 * to their x and z as Pos2D before they cross into native code.
 */
using AOT;
using System;
using System.Runtime.InteropServices;
using UnityEngine;


public static class CGamePathFinder
{
    /// <summary>
    /// Library name shared by every DllImport in this class, so all entry points resolve from the
    /// same native module.
    /// </summary>
    public const string IMPORT_NAME = "AngelicaMobile";
    /// <summary>
    /// Signature of the native callback that hands back a pointer to len consecutive Pos2D values.
    /// </summary>
    private delegate void CopyPathData(IntPtr pt, int len);

    /// <summary>
    /// The InitMapDataPool wrapper treats a return of 0 as success and any other value as an error
    /// code to log.
    /// </summary>
    [DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_InitMapDataPool")]
    static extern int API_PathFinder_InitMapDataPool(bool bLoadFromPck);
    [DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_Release")]
    static extern void API_PathFinder_Release();

    [DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_LoadMapData")]
    static extern bool API_PathFinder_LoadMapData(int id);
    [DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_ClearMapData")]
    static extern void API_PathFinder_ClearMapData();

    /// <summary>
    /// The wrappers read the three ref points only when this returns false; on true they report the
    /// destination itself.
    /// </summary>
    [DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_GetReachablePos")]
    static extern bool API_PathFinder_GetReachablePos(Pos2D src, Pos2D dest, ref Pos2D stop, ref Pos2D stoplt, ref Pos2D stoprb);
    /// <summary>
    /// Both path searches return the path through cb, not through the bool, which the wrappers
    /// ignore.
    /// </summary>
    [DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_FindPath")]
    static extern bool API_PathFinder_FindPath(Pos2D src, Pos2D dest, CopyPathData cb);
    [DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_FindPath4Owner")]
    static extern bool API_PathFinder_FindPath4Owner(Pos2D src, Pos2D dest, CopyPathData cb);
    [DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_IsCellReachable")]
    public static extern bool API_PathFinder_IsCellReachable(int cell_id);
    [DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_GetCellId")]
    public static extern int API_PathFinder_GetCellId(Pos2D pos);

	[DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_PlaceBoard")]
	static extern int API_PathFinder_PlaceBoard(int big_cell_id, int board_tid);
	[DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_RemoveBoard")]
	static extern void API_PathFinder_RemoveBoard(int id);
        
	[DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_PlaceItem")]
	static extern int API_PathFinder_PlaceItem(int lt_big_cell_id, int item_tid, int dir);
	[DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_RemoveItem")]
	static extern void API_PathFinder_RemoveItem(int id);
    [DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_PlaceMine")]
    static extern int API_PathFinder_PlaceMine(int lt_cell_id, int mine_tid, int dir);
    [DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_RemoveMine")]
    static extern void API_PathFinder_RemoveMine(int id);
	[DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_PlaceWall")]
	public static extern int API_PathFinder_PlaceWall(MapWallPos wpos, int wall_tid);
	[DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_RemoveWall")]
	public static extern void API_PathFinder_RemoveWall(int id);
	[DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_PlaceDoor")]
	public static extern int API_PathFinder_PlaceDoor(MapWallPos wpos, int door_tid, bool open);
	[DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_RemoveDoor")]
	public static extern void API_PathFinder_RemoveDoor(int id);
	[DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_OpenDoor")]
	public static extern void API_PathFinder_OpenDoor(int id, bool open);
    
    [DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_GetMapWidth")]
    static extern int API_PathFinder_GetMapWidth();
    [DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_GetMapHeight")]
    static extern int API_PathFinder_GetMapHeight();

    /// <summary>
    /// Both cell queries return a native pointer and a count; the wrappers copy num ints out of it
    /// into a managed array.
    /// </summary>
    [DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_GetAllRedCell")]
    static extern void API_PathFinder_GetAllRedCell(out IntPtr ptr, out int num);
    [DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_GetAllBlueAndRedCell")]
    static extern void API_PathFinder_GetAllBlueAndRedCell(out IntPtr ptr, out int num);
    [DllImport(IMPORT_NAME, EntryPoint = "API_PathFinder_ReleaseMem")]
    static extern void API_PathFinder_ReleaseMem();

    /// <summary>
    /// Skill variant of the reachability test, taking a radius and a single ref stop point.
    /// </summary>
    [DllImport(CGamePathFinder.IMPORT_NAME, EntryPoint = "API_PathFinder_GetReachablePos4Skill")]
    static extern bool API_PathFinder_GetReachablePos4Skill(Pos2D src, Pos2D dest, ref Pos2D stop, float radius);

    [DllImport(CGamePathFinder.IMPORT_NAME, EntryPoint = "API_PathFinder_GetRegionID")]
    static extern int API_PathFinder_GetRegionID(float x, float z);

    /// <summary>
    /// Set only when the native pool init returns 0 and cleared by Release; LoadMapData refuses to
    /// run while it is false.
    /// </summary>
    static bool s_isInited = false;
    /// <summary>
    /// Holds the last LoadMapData result; the query wrappers check it and fall back to fixed
    /// answers when it is false.
    /// </summary>
    static bool s_hasMapData = false;
    /// <summary>
    /// The pck flag is the negation of DataPoolMgr.Instance.isReadDPC, so reading DPC data asks the
    /// native side not to load from pck. Returns true only for native result 0.
    /// </summary>
    public static bool InitMapDataPool()
    {
        int ret = CGamePathFinder.API_PathFinder_InitMapDataPool(!DataPoolMgr.Instance.isReadDPC);
        s_isInited = ret == 0;
        if (!s_isInited)
        {
            Debug.Log(string.Format("InitMapDataPool failed error code : {0}", ret));
        }

        return s_isInited;
    }

    /// <summary>
    /// Clears the map before releasing the pool and drops both flags, so queries fall back to
    /// defaults and LoadMapData returns false until InitMapDataPool succeeds again.
    /// </summary>
    public static void Release()
    {
        CGamePathFinder.API_PathFinder_ClearMapData();
        CGamePathFinder.API_PathFinder_Release();
        s_isInited = false;
        s_hasMapData = false;
    }
    /// <summary>
    /// Previous map data is cleared before loading, so a failed load leaves no map at all and
    /// s_hasMapData false, rather than keeping the old map.
    /// </summary>
    public static bool LoadMapData(int sceneID)
    {
        if (!s_isInited)
        {
            return false;
        }
        CGamePathFinder.API_PathFinder_ClearMapData();
        s_hasMapData = CGamePathFinder.API_PathFinder_LoadMapData(sceneID);
        return s_hasMapData;
    }

    /// <summary>
    /// Written only by CopyData; FindPath and FindPathV3 reset it to null before each search, so a
    /// search that never calls back reads as no path.
    /// </summary>
    static Pos2D[] way_points = null;
    /// <summary>
    /// The attribute lets an AOT-compiled build expose this static method as a native-callable
    /// function pointer for the callback.
    /// </summary>
    [MonoPInvokeCallback(typeof(CopyPathData))]
    static void CopyData(IntPtr pt, int len)
    {
        // With len 0 or less the buffer keeps its reset value of null, so an empty path is
        // reported as null, not as an empty array.
        if (len > 0)
        {
            way_points = new Pos2D[len];
        }
        for (int k = 0; k < len; ++k)
        {
            // Element k is read at pt plus k times the marshaled size of Pos2D; for len 3 that
            // reads at offsets of 0, 1 and 2 sizes.
            way_points[k] = (Pos2D)Marshal.PtrToStructure(pt + k * Marshal.SizeOf(typeof(Pos2D)), typeof(Pos2D));
        }
    }

    /// <summary>
    /// Returns the array CopyData built, or null when no map is loaded, when the native search
    /// produced no points, or when copying threw. Each successful callback allocates a new array,
    /// so an array returned earlier is not overwritten by the next search.
    /// </summary>
    public static Pos2D[] FindPath(Pos2D from, Pos2D to, bool is4Owner)
    {
        if (!s_hasMapData)
        {
            return null;
        }

        try
        {
            way_points = null;
            if (is4Owner)
            {
                // The native bool result is discarded; success is judged only by whether
                // way_points was filled.
                API_PathFinder_FindPath4Owner(from, to, CopyData);
            }
            else
            {
                API_PathFinder_FindPath(from, to, CopyData);
            }
            return way_points;
        }
        catch (System.Exception e)
        {
            Debug.LogError("copy path error! " + e);
        }
        return null;
    }

    /// <summary>
    /// Holds the array from the latest FindPathV3 call; each call allocates a fresh one.
    /// </summary>
    static Vector3[] way_points3 = null;
    /// <summary>
    /// Same search as FindPath, but from and to are taken by their x and z only, and each Pos2D
    /// waypoint is turned back into a Vector3 through Pos2D.ToVector3, which decides the y of every
    /// point.
    /// </summary>
    public static Vector3[] FindPathV3(Vector3 from, Vector3 to, bool is4Owner)
    {
        if (!s_hasMapData)
        {
            return null;
        }

        try
        {
            way_points = null;
            if (is4Owner)
            {
                API_PathFinder_FindPath4Owner(new Pos2D(from.x, from.z), new Pos2D(to.x, to.z), CopyData);
            }
            else
            {
                API_PathFinder_FindPath(new Pos2D(from.x, from.z), new Pos2D(to.x, to.z), CopyData);
            }

            if (way_points == null)
            {
                return null;
            }

            way_points3 = new Vector3[way_points.Length];
            for (int k = 0; k < way_points.Length; ++k)
            {
                Pos2D.ToVector3(way_points[k], ref way_points3[k]);
            }
            return way_points3;
        }
        catch (System.Exception e)
        {
            Debug.LogError("copy path error! " + e);
        }
        return null;
    }

    /// <summary>
    /// Outputs start as to and are replaced by the native stop points only when the native test
    /// returns false; a true result, or no loaded map, leaves all three at to and returns true.
    /// </summary>
    public static bool GetReachablePos(Vector3 from, Vector3 to, out Vector3 stop, out Vector3 stoplt, out Vector3 stoprb)
    {
        stop = to;
        stoplt = to;
        stoprb = to;
        if (!s_hasMapData)
        {
            return true;
        }

        Pos2D src = new Pos2D(from.x, from.z);
        Pos2D dest = new Pos2D(to.x, to.z);
        Pos2D cell_stop, cell_stoplt, cell_stoprb;
        // The ref points are seeded with the destination so the native call starts from defined
        // values.
        cell_stop = cell_stoplt = cell_stoprb = dest;
        bool ret = CGamePathFinder.API_PathFinder_GetReachablePos(src, dest, ref cell_stop, ref cell_stoplt, ref cell_stoprb);

        if (!ret)
        {
            Pos2D.ToVector3(cell_stop, ref stop);
            Pos2D.ToVector3(cell_stoplt, ref stoplt);
            Pos2D.ToVector3(cell_stoprb, ref stoprb);
        }
        return ret;
    }

    /// <summary>
    /// Same native test as the three-point overload; the two corner points are computed and
    /// dropped.
    /// </summary>
    public static bool GetReachablePos(Vector3 from, Vector3 to, out Vector3 stop)
    {
        stop = to;
        if (!s_hasMapData)
        {
            return true;
        }

        Pos2D src = new Pos2D(from.x, from.z);
        Pos2D dest = new Pos2D(to.x, to.z);
        Pos2D cell_stop, cell_stoplt, cell_stoprb;
        cell_stop = cell_stoplt = cell_stoprb = dest;
        bool ret = CGamePathFinder.API_PathFinder_GetReachablePos(src, dest, ref cell_stop, ref cell_stoplt, ref cell_stoprb);

        if (!ret) {
            Pos2D.ToVector3(cell_stop, ref stop);
        }
        return ret;
    }

    /// <summary>
    /// Has no map-data check: it resolves the cell id for pos and reports true when that cell is
    /// not reachable.
    /// </summary>
    public static bool isInObstacle(Vector3 pos) {
        int cellId = CGamePathFinder.API_PathFinder_GetCellId(new Pos2D(pos.x, pos.z));
        
        return !CGamePathFinder.API_PathFinder_IsCellReachable(cellId);
    }

    /// <summary>
    /// Reachability test only; the native stop points are discarded, and no loaded map counts as
    /// reachable.
    /// </summary>
    public static bool LinkCheck(Vector3 from, Vector3 to)
    {
        if (!s_hasMapData)
        {
            return true;
        }
        Pos2D src = new Pos2D(from.x, from.z);
        Pos2D dest = new Pos2D(to.x, to.z);
        Pos2D cell_stop, cell_stoplt, cell_stoprb;
        cell_stop = cell_stoplt = cell_stoprb = dest;

        return CGamePathFinder.API_PathFinder_GetReachablePos(src, dest, ref cell_stop, ref cell_stoplt, ref cell_stoprb);
    }

    /// <summary>
    /// dest is passed both as the target and as the ref stop point, so whatever stop the native
    /// side writes back lands in a local and is discarded; only the bool is returned.
    /// </summary>
    public static bool SkillLinkCheck(Vector3 from, Vector3 to, float radius)
    {
        if (!s_hasMapData)
        {
            return true;
        }
        Pos2D src = new Pos2D(from.x, from.z);
        Pos2D dest = new Pos2D(to.x, to.z);

        return CGamePathFinder.API_PathFinder_GetReachablePos4Skill(src, dest, ref dest, radius);
    }

    /// <summary>
    /// Uses a fixed radius of 0.3; stop starts as to and takes the native stop point only when the
    /// test returns false.
    /// </summary>
    public static bool SkillLinkCheckEx(Vector3 from, Vector3 to, out Vector3 stop)
    {
        stop = to;
        if (!s_hasMapData)
        {
            return true;
        }
        Pos2D src = new Pos2D(from.x, from.z);
        Pos2D dest = new Pos2D(to.x, to.z);
        Pos2D castStop = new Pos2D(stop.x, stop.z);

        bool ret = CGamePathFinder.API_PathFinder_GetReachablePos4Skill(src, dest, ref castStop, 0.3f);
        if (!ret)
        {
            Pos2D.ToVector3(castStop, ref stop);
        }
        return ret;
    }

    /// <summary>
    /// Forwards to the native item placement with no map-data check and returns its result
    /// unchanged; RemoveBuilding forwards to the matching native removal.
    /// </summary>
    public static int AddBuilding(int lefttopindex, int tid, int dir)
    {
        return CGamePathFinder.API_PathFinder_PlaceItem(lefttopindex, tid, dir);
    }

    public static void RemoveBuilding(int id)
    {
        CGamePathFinder.API_PathFinder_RemoveItem(id);
    }


	public static int AddBoard(int lefttopindex, int tid)
	{
		return CGamePathFinder.API_PathFinder_PlaceBoard(lefttopindex, tid);
	}

	public static void RemoveBoardBuilding(int id)
	{
		CGamePathFinder.API_PathFinder_RemoveBoard(id);
	}

    /// <summary>
    /// Packs one and another into a MapWallPos in that order before placing; AddDoor builds its
    /// position the same way and also passes the initial open state.
    /// </summary>
    public static int AddWall(int one, int another, int tid)
    {
        MapWallPos wpos = new MapWallPos(one, another);
        return CGamePathFinder.API_PathFinder_PlaceWall(wpos, tid);
    }

    public static void RemoveWall(int id)
    {
        CGamePathFinder.API_PathFinder_RemoveWall(id);
    }

    public static int AddDoor(int one, int another, int tid, bool opened)
    {
        MapWallPos wpos = new MapWallPos(one, another);
        return CGamePathFinder.API_PathFinder_PlaceDoor(wpos, tid, opened);
    }

    public static void RemoveDoor(int id)
    {
        CGamePathFinder.API_PathFinder_RemoveDoor(id);
    }

    /// <summary>
    /// Width and height are forwarded with no map-data check.
    /// </summary>
    public static int GetMapWidth()
    {
        return API_PathFinder_GetMapWidth();
    }

    public static int GetMapHeight()
    {
        return API_PathFinder_GetMapHeight();
    }

    public static int AddMine(int lt_cell_id, int mine_tid, int dir)
    {
        return CGamePathFinder.API_PathFinder_PlaceMine(lt_cell_id, mine_tid, dir);
    }

    public static void RemoveMine(int id)
    {
        CGamePathFinder.API_PathFinder_RemoveMine(id);
    }
    /// <summary>
    /// A count of 0 gives an empty array, not null; GetAllBlueAndRedCells follows the same copy
    /// steps.
    /// </summary>
    public static int[] GetAllRedCells()
    {
        int size = 0;
        IntPtr cellPtr = new IntPtr();
        API_PathFinder_GetAllRedCell(out cellPtr, out size);
        int[] cells = new int[size];
        Marshal.Copy(cellPtr, cells, 0, size);
       
        return cells;
    }

    public static int[] GetAllBlueAndRedCells()
    {
        int size = 0;
        IntPtr cellPtr = new IntPtr();
        API_PathFinder_GetAllBlueAndRedCell(out cellPtr, out size);
        int[] cells = new int[size];
        Marshal.Copy(cellPtr, cells, 0, size);

        return cells;
    }

    /// <summary>
    /// Forwards to the native ReleaseMem entry with no arguments.
    /// </summary>
    public static void ReleasePtr()
    {
        API_PathFinder_ReleaseMem();
    }

    /// <summary>
    /// Returns 0 when no map is loaded; otherwise returns the native region id for the x/z point.
    /// </summary>
    public static int GetRegionID(float x, float z)
    {
        if (!s_hasMapData)
        {
            return 0;
        }
        return API_PathFinder_GetRegionID(x, z);
    }
}
