/*
 * Tests CGamePathFinder on a small map written to a temp folder. The map text gives the width and
 * height, then rows where '#' is blocked and digits are regions, then item and mine size lines.
 * LoadMap sets the base folder, initializes the map pool and loads map 1. The tests cover paths,
 * reachable stop points, skill line checks, walls and doors, occupying buildings, boards and
 * mines, map size and regions, missing or short maps, and the same calls made from Lua after the
 * game starts. The path finder's state is static, so each test ends with Release.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PathFinderTests
{
    // Cells: '#' blocked, digits are regions. Item 5 covers 2 x 1 big cells, mine 7 covers 1 x 2 cells.
    const string Map = "8 6\n........\n..##....\n..##..11\n......11\n22......\n22......\nitem 5 2 1\nmine 7 1 2\n";

    /// <summary>
    /// x and z are map coordinates, with cell centres at .5. Cell ids are row-major: x + 8z.
    /// </summary>
    static Vector3 V(float x, float z) { return new Vector3(x, 0, z); }

    static bool LoadMap(string text = Map)
    {
        string dir = Path.Combine(Path.GetTempPath(), "pathfinder-tests");
        TestData.Write(Path.Combine(dir, "maps", "1.txt"), text);
        AFileWrapper.exp_af_SetBaseDir(dir);
        Assert.True(CGamePathFinder.InitMapDataPool());
        return CGamePathFinder.LoadMapData(1);
    }

    [Fact]
    public void FindPathGoesAroundObstaclesAndGivesNoStalePath()
    {
        Assert.True(LoadMap());
        // The straight line at z = 2.5 meets the blocked cells at x 2–3, z 1–3. The path steps
        // down to z 3.5, passes the block and comes back up.
        Vector3[] path = CGamePathFinder.FindPathV3(V(0.5f, 2.5f), V(5.5f, 2.5f), false);
        Assert.Equal(new[] { V(0.5f, 2.5f), V(1.5f, 2.5f), V(1.5f, 3.5f), V(5.5f, 3.5f), V(5.5f, 2.5f) }, path);
        for (int k = 1; k < path.Length; ++k)
        {
            // Each leg of the path must be a clear straight line.
            Assert.True(CGamePathFinder.LinkCheck(path[k - 1], path[k]));
        }
        Pos2D[] way = CGamePathFinder.FindPath(new Pos2D(0.5f, 2.5f), new Pos2D(5.5f, 2.5f), true);
        Assert.Equal(5, way.Length);
        Assert.Equal(5.5f, way[4].x);

        // A blocked target and a target off the map give no path, not the previous one.
        Assert.Null(CGamePathFinder.FindPath(new Pos2D(0.5f, 2.5f), new Pos2D(2.5f, 1.5f), false));
        Assert.Null(CGamePathFinder.FindPath(new Pos2D(0.5f, 2.5f), new Pos2D(9.5f, 1.5f), true));
        Assert.Null(CGamePathFinder.FindPathV3(V(0.5f, 2.5f), V(3.5f, 2.5f), false));
        CGamePathFinder.Release();
    }

    [Fact]
    public void ReachableStopPointsAndSkillLines()
    {
        Assert.True(LoadMap());
        Vector3 stop, lt, rb;
        // The move stops just short of x = 2. lt and rb are the corners of the blocking cell, x
        // 2–3 and z 2–3.
        Assert.False(CGamePathFinder.GetReachablePos(V(0.5f, 2.5f), V(5.5f, 2.5f), out stop, out lt, out rb));
        Assert.InRange(stop.x, 1.9f, 1.999f);
        Assert.Equal(2.5f, stop.z);
        Assert.Equal(V(2, 3), lt);
        Assert.Equal(V(3, 2), rb);
        // Heading to z = −3 leaves the map at z = 0, so the stop is just inside it.
        Assert.False(CGamePathFinder.GetReachablePos(V(4.5f, 1.5f), V(4.5f, -3f), out stop));
        Assert.InRange(stop.z, 0.001f, 0.1f);
        // A clear line returns the target itself.
        Assert.True(CGamePathFinder.GetReachablePos(V(0.5f, 3.5f), V(7.5f, 2.6f), out stop));
        Assert.Equal(V(7.5f, 2.6f), stop);
        Assert.False(CGamePathFinder.LinkCheck(V(5.5f, 0.5f), V(0.5f, 2.5f)));

        // A thin skill passes beside the block, a wide one touches it; obstacles touched at the start do not count.
        Assert.True(CGamePathFinder.SkillLinkCheck(V(0.5f, 0.5f), V(7.5f, 0.5f), 0.3f));
        Assert.False(CGamePathFinder.SkillLinkCheck(V(0.5f, 3.5f), V(7.5f, 3.5f), 0.6f));
        // At x = 1.9, the start is within 0.3 of the block at x = 2, but the line leads away from
        // it.
        Assert.True(CGamePathFinder.SkillLinkCheck(V(1.9f, 1.5f), V(0.5f, 1.5f), 0.3f));
        // On a blocked skill line, stop is the last clear point, short of the block at x = 2.
        Assert.False(CGamePathFinder.SkillLinkCheckEx(V(0.5f, 1.5f), V(5.5f, 1.5f), out stop));
        Assert.InRange(stop.x, 1.5f, 1.71f);
        Assert.Equal(1.5f, stop.z);
        CGamePathFinder.Release();
    }

    [Fact]
    public void WallsAndDoorsBlockEdges()
    {
        Assert.True(LoadMap());
        // Cells 0 and 1 are (0.5, 0.5) and (1.5, 0.5). The wall blocks only that edge, so cells 8
        // and 9 in the next row still link.
        int wall = CGamePathFinder.AddWall(0, 1, 3);
        Assert.False(CGamePathFinder.LinkCheck(V(0.5f, 0.5f), V(1.5f, 0.5f)));
        Assert.True(CGamePathFinder.LinkCheck(V(0.5f, 1.5f), V(1.5f, 1.5f)));
        CGamePathFinder.RemoveWall(wall);
        Assert.True(CGamePathFinder.LinkCheck(V(0.5f, 0.5f), V(1.5f, 0.5f)));

        // Cell 0 is left only through the door: the owner passes it closed, others only when it is open.
        CGamePathFinder.API_PathFinder_PlaceWall(new MapWallPos(0, 8), 3);
        int door = CGamePathFinder.AddDoor(1, 0, 4, false);
        Assert.Null(CGamePathFinder.FindPathV3(V(0.5f, 0.5f), V(4.5f, 3.5f), false));
        Assert.NotNull(CGamePathFinder.FindPathV3(V(0.5f, 0.5f), V(4.5f, 3.5f), true));
        CGamePathFinder.API_PathFinder_OpenDoor(door, true);
        Assert.NotNull(CGamePathFinder.FindPathV3(V(0.5f, 0.5f), V(4.5f, 3.5f), false));
        CGamePathFinder.API_PathFinder_OpenDoor(door, false);
        // Closing the door again blocks the entry into cell 0 as well.
        Assert.False(CGamePathFinder.LinkCheck(V(1.5f, 0.5f), V(0.5f, 0.5f)));
        CGamePathFinder.RemoveDoor(door);
        Assert.NotNull(CGamePathFinder.FindPathV3(V(0.5f, 0.5f), V(4.5f, 3.5f), false));
        CGamePathFinder.Release();
    }

    [Fact]
    public void BuildingsBoardsAndMinesOccupyCells()
    {
        Assert.True(LoadMap());
        // Two later checks follow from these placements: the second building at the same place is
        // refused with −1, and (3.5, 5.5) is cell 3 + 5 × 8 = 43, which is in the red list.
        int building = CGamePathFinder.AddBuilding(8, 5, 0);
        int board = CGamePathFinder.AddBoard(7, 1);
        int mine = CGamePathFinder.AddMine(6, 7, 1);
        Assert.Equal(-1, CGamePathFinder.AddBuilding(8, 5, 1));
        Assert.True(CGamePathFinder.isInObstacle(V(3.5f, 5.5f)));
        Assert.False(CGamePathFinder.isInObstacle(V(4.5f, 5.5f)));
        Assert.Equal(new[] { 6, 7, 32, 33, 34, 35, 40, 41, 42, 43 }, CGamePathFinder.GetAllRedCells());
        CGamePathFinder.ReleasePtr();
        Assert.Equal(new[] { 6, 7, 22, 23, 30, 31, 32, 33, 34, 35, 40, 41, 42, 43 }, CGamePathFinder.GetAllBlueAndRedCells());
        CGamePathFinder.ReleasePtr();
        // The target (7.5, 3.5) is cell 7 + 3 × 8 = 31, which is among the occupied cells.
        Assert.Null(CGamePathFinder.FindPath(new Pos2D(0.5f, 0.5f), new Pos2D(7.5f, 3.5f), false));

        CGamePathFinder.RemoveBuilding(building);
        CGamePathFinder.RemoveBoardBuilding(board);
        CGamePathFinder.RemoveMine(mine);
        Assert.False(CGamePathFinder.isInObstacle(V(3.5f, 5.5f)));
        // Removing all three leaves no occupied cells.
        Assert.Empty(CGamePathFinder.GetAllBlueAndRedCells());
        CGamePathFinder.ReleasePtr();
        CGamePathFinder.Release();
    }

    [Fact]
    public void MapSizeRegionsAndMissingMaps()
    {
        Assert.True(LoadMap());
        Assert.Equal(8, CGamePathFinder.GetMapWidth());
        Assert.Equal(6, CGamePathFinder.GetMapHeight());
        // Cells in the '1' and '2' blocks report those regions. A '.' cell reports 0.
        Assert.Equal(1, CGamePathFinder.GetRegionID(7.5f, 3.5f));
        Assert.Equal(2, CGamePathFinder.GetRegionID(0.5f, 4.5f));
        Assert.Equal(0, CGamePathFinder.GetRegionID(0.5f, 0.5f));
        // 19 = 3 + 2 × 8, which is a '#' cell.
        Assert.Equal(19, CGamePathFinder.API_PathFinder_GetCellId(new Pos2D(3.5f, 2.5f)));
        Assert.False(CGamePathFinder.API_PathFinder_IsCellReachable(19));

        // A missing map leaves no map data: queries answer permissively.
        Assert.False(CGamePathFinder.LoadMapData(2));
        Assert.Equal(0, CGamePathFinder.GetMapWidth());
        Assert.Null(CGamePathFinder.FindPath(new Pos2D(0.5f, 0.5f), new Pos2D(1.5f, 0.5f), false));
        Assert.True(CGamePathFinder.LinkCheck(V(0.5f, 2.5f), V(5.5f, 2.5f)));
        Assert.False(CGamePathFinder.isInObstacle(V(2.5f, 2.5f)));
        Assert.Equal(0, CGamePathFinder.GetRegionID(7.5f, 3.5f));

        // A short map file does not load, and nothing loads after Release.
        Assert.False(LoadMap("4 2\n....\n"));
        CGamePathFinder.Release();
        // After Release, loading fails until InitMapDataPool runs again, as LoadMap does.
        Assert.False(CGamePathFinder.LoadMapData(1));
    }

    /// <summary>
    /// Main runs when the game starts. Lua tables with x and z fields stand in for Pos2D and
    /// Vector3 arguments. The out arguments are passed as nil and come back as extra return values.
    /// </summary>
    const string Script = @"
Result = {}
function Main()
    local r, P = Result, CGamePathFinder
    r.loaded = P.LoadMapData(1)
    local path = P.FindPath({x = 0.5, z = 2.5}, {x = 5.5, z = 2.5}, false)
    r.n = path.Length .. ' ' .. path[4].x .. ' ' .. path[4].z
    r.cell = P.API_PathFinder_GetCellId(path[4])
    r.none = P.FindPath({x = 0.5, z = 2.5}, {x = 2.5, z = 1.5}, false) == nil
    r.v3 = P.FindPathV3({x = 0.5, y = 0, z = 2.5}, {x = 5.5, y = 0, z = 2.5}, true)[3].x
    local ok, stop, lt, rb = P.GetReachablePos({x = 0.5, y = 0, z = 2.5}, {x = 5.5, y = 0, z = 2.5}, nil, nil, nil)
    r.reach = tostring(ok) .. ' ' .. lt.x .. ' ' .. rb.z
    r.skill = P.SkillLinkCheck({x = 0.5, y = 0, z = 1.5}, {x = 7.5, y = 0, z = 1.5}, 0.3)
    P.AddWall(0, 8, 3)
    local door = P.API_PathFinder_PlaceDoor({one = 1, another = 0}, 4, false)
    r.closed = P.LinkCheck({x = 0.5, y = 0, z = 0.5}, {x = 1.5, y = 0, z = 0.5})
    P.API_PathFinder_OpenDoor(door, true)
    r.open = P.FindPathV3({x = 0.5, y = 0, z = 0.5}, {x = 4.5, y = 0, z = 3.5}, false) ~= nil
    local b = P.AddBuilding(8, 5, 0)
    r.red = P.GetAllRedCells().Length
    P.ReleasePtr()
    r.inside = P.isInObstacle({x = 0.5, y = 0, z = 4.5})
    P.RemoveBuilding(b)
    r.size = P.GetMapWidth() * P.GetMapHeight() + P.GetRegionID(7.5, 3.5)
    r.bad = pcall(P.API_PathFinder_GetCellId, 5)
end
";

    [Fact]
    public void LuaFindsPathsOnTheMapAfterTheStart()
    {
        CGamePathFinder.Release();
        string dir = Path.Combine(Path.GetTempPath(), "pathfinder-lua");
        TestData.Write(Path.Combine(dir, "maps", "1.txt"), Map);
        // The map and the script are written first, so Main's LoadMapData(1) finds the file.
        TestData.StartGame(dir, Script);
        LuaInterface.LuaTable r = LuaClient.Instance.Lua.GetTable("Result");
        // Returned arrays index from 0, so path[4] is the last of the five points. The cell is 5 +
        // 2 × 8 = 21. The skill line at z = 1.5 runs into the block.
        Assert.Equal("True 5 5.5 2.5 21 True 5.5 false 2.0 2.0 False", string.Join(" ", r["loaded"], r["n"], r["cell"], r["none"], r["v3"], r["reach"], r["skill"]));
        // The wall and closed door block cell 0. The building covers 8 cells, including (0.5,
        // 4.5). 8 × 6 + region 1 = 49. A number instead of a table makes the pcall fail.
        Assert.Equal("False True 8 True 49 False", string.Join(" ", r["closed"], r["open"], r["red"], r["inside"], r["size"], r["bad"]));
        r.Dispose();
        CGamePathFinder.Release();
        PlayerLoop.Quit();
    }
}
