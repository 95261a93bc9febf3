/*
 * Tracks registered building objects and, on each Update, measures each one's horizontal distance
 * to a role object, raising onCloseToRole or onFarFromRole when a building crosses the radius. A
 * dictionary maps each object to its list slot, so a removal is a lookup. A removal blanks the
 * slot instead of shifting the list, and the list is compacted once enough blanks build up. Until
 * SetRole is given a live object, Update measures nothing and raises no events.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;

public class BuildingUpdateMgr
{
    public delegate void OnCloseToRoleDelegate(GameObject go);
    public delegate void OnFarFromRoleDelegate(GameObject go);

    /// <summary>
    /// Both events start with an empty handler, so Update can raise them without a null check.
    /// </summary>
    public event OnCloseToRoleDelegate onCloseToRole = delegate (GameObject go) { };
    public event OnCloseToRoleDelegate onFarFromRole = delegate (GameObject go) { };

    static BuildingUpdateMgr _instance;
    GameObject _roleGo;
    Transform _roleTrans;

    float _closeToRoleRadius = 3f;

    // arrange buildings after some buildings removed from list
    // every remove action will leave an invalid item at list's tail
    int _invalidBuildingNum = 0;
    int _arrangeBuildingsThreshold = 100;

    /// <summary>
    /// Holds the list index of each live building. ArrangeBuildings rewrites these entries when it
    /// moves buildings, so this map must stay in step with _buildings.
    /// </summary>
    readonly Dictionary<GameObject, int> _goToIdx = new Dictionary<GameObject, int>();
    readonly List<Building> _buildings = new List<Building>(500);

    public static BuildingUpdateMgr instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BuildingUpdateMgr();
            }
            return _instance;
        }
    }

    public void SetRole(GameObject go)
    {
        _roleGo = go;
        _roleTrans = (go == null) ? null : go.transform;
    }

    public void AddBuilding(GameObject go)
    {
        if (go == null || _goToIdx.ContainsKey(go))
        {
            return;
        }
        _buildings.Add(new Building(go));
        _goToIdx.Add(go, _buildings.Count - 1);
    }

    public void DelBuilding(GameObject go)
    {
        int idx;
        if (go == null || !_goToIdx.TryGetValue(go, out idx))
        {
            return;
        }
        _goToIdx.Remove(go);
        // Building.invalid is the default struct, with enable false. Update skips it and
        // ArrangeBuildings later drops it, while every other slot keeps its index.
        _buildings[idx] = Building.invalid;
        _invalidBuildingNum++;
        // With the default threshold of 100, the hundredth delete since the last compaction or
        // clear compacts the list. A threshold of zero or less compacts on every delete.
        if (_invalidBuildingNum >= _arrangeBuildingsThreshold)
        {
            ArrangeBuildings();
        }
    }

    public void ClearAllBuildings()
    {
        _goToIdx.Clear();
        _buildings.Clear();
        _invalidBuildingNum = 0;
    }

    public void SetCloseToRoleRadius(float radius)
    {
        _closeToRoleRadius = radius;
    }

    public void SetArrangeBuildingsThreshold(int threshold)
    {
        _arrangeBuildingsThreshold = threshold;
    }

    [NoToLua]
    public void Update()
    {
        for (int i = 0; i < _buildings.Count; i++)
        {
            // Building is a struct, so this is a copy; changes reach the list only through the
            // write-back below.
            Building building = _buildings[i];
            if (!building.enable)
            {
                continue;
            }

            if (_roleTrans != null)
            {
                Vector3 offset = building.trans.position - _roleTrans.position;
                // Height is ignored: a building at (3,10,4) and a role at the origin are 5 apart.
                offset.y = 0;
                float prevDist = building.distToRole;
                building.distToRole = Vector3.Magnitude(offset);
                // Written back before the events, whose handlers may delete or move buildings.
                _buildings[i] = building;
                // distToRole is -1 until first measured, so a building first seen inside the
                // radius raises onCloseToRole at once, while one first seen outside raises
                // nothing. The radius itself counts as outside: with radius 3, going from 2.9 to 3
                // raises onFarFromRole.
                if ((prevDist < 0 || prevDist >= _closeToRoleRadius) && building.distToRole < _closeToRoleRadius)
                {
                    onCloseToRole(building.go);
                }
                else if (prevDist >= 0 && prevDist < _closeToRoleRadius && building.distToRole >= _closeToRoleRadius)
                {
                    onFarFromRole(building.go);
                }
            }
        }
    }

    /// <summary>
    /// Compacts in one pass: prev marks the first blank slot, and each later live entry moves down
    /// to prev with its dictionary index updated. Example: [A, x, B, x, C] sets prev to 1, moves B
    /// to 1 and C to 2, then removes the tail from 3, leaving [A, B, C]. With no blanks, prev stays
    /// -1 and nothing changes.
    /// </summary>
    void ArrangeBuildings()
    {
        int prev = -1;
        for (int cur = 0; cur < _buildings.Count; cur++)
        {
            if (_buildings[cur].enable)
            {
                if (prev >= 0)
                {
                    _buildings[prev] = _buildings[cur];
                    _goToIdx[_buildings[cur].go] = prev;
                    prev++;
                }
            }
            else if (prev < 0)
            {
                prev = cur;
            }
        }
        if (prev >= 0)
        {
            _buildings.RemoveRange(prev, _buildings.Count - prev);
        }
        _invalidBuildingNum = 0;
    }
}

/// <summary>
/// Per-building entry; distToRole starts at -1 as the not-yet-measured marker that Update's
/// crossing checks rely on.
/// </summary>
public struct Building
{
    public bool enable;
    public GameObject go;
    public Transform trans;
    public float distToRole;

    public Building(GameObject go)
    {
        this.enable = true;
        this.go = go;
        this.trans = go.transform;
        this.distToRole = -1f;
    }

    public static Building invalid = new Building();
}
