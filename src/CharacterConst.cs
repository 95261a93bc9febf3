/*
 * Holds character movement thresholds, a mesh-combine flag and the table of mount point names, and
 * maps those names to slot indices. EntityMountSlotConst gives entries 1 to 8 of MOUNT_POINT the
 * slots 0 to 7, so entry 0 has no slot.
 */
using System.Collections.Generic;
using UnityEngine;



public static class CharacterConst
{

    // ------------------- 角色停止移动的距离判定 -----------------
    public static float MOVE_STOP_DISTANCE = 0.001f;
    public static float REPORT_MOVE_DELTA = 0.1f;
    public static bool CHAR_MESH_COMBINE = true;

    // -------------------------挂点名称 -----------------
    public static string[] MOUNT_POINT ={
        "000",          /*!< 悬空 */
        "weapon",      /*!<右手武器 */
		"weapon02",		/*!<左手武器 */
		"HH_bag",		/*!<背部挂载 */
		"HH_r_qiang",	/*!<右手持搶武器 */
		"HH_r_duan",	/*!<右手持短器武器 */
		"HH_r_quan",	/*!<右手拳环 */
		"HH_l_quan",	/*!<左手拳环 */
		"HH_m_chang",	/*!<右手持长器武器 */
    };
}

public static class EntityMountSlotConst
{
    /// <summary>
    /// Filled once in the static constructor; SLOT_CAPACITY is its count, which is 8 with the names
    /// added there.
    /// </summary>
    public readonly static Dictionary<string, int> MOUNT_TO_IDX;
    public static int SLOT_CAPACITY { get { return MOUNT_TO_IDX.Count; } }

    static EntityMountSlotConst()
    {
        MOUNT_TO_IDX = new Dictionary<string, int>();
        MOUNT_TO_IDX.Add(CharacterConst.MOUNT_POINT[1], 0);
        MOUNT_TO_IDX.Add(CharacterConst.MOUNT_POINT[2], 1);
        MOUNT_TO_IDX.Add(CharacterConst.MOUNT_POINT[3], 2);
        MOUNT_TO_IDX.Add(CharacterConst.MOUNT_POINT[4], 3);
        MOUNT_TO_IDX.Add(CharacterConst.MOUNT_POINT[5], 4);
        MOUNT_TO_IDX.Add(CharacterConst.MOUNT_POINT[6], 5);
        MOUNT_TO_IDX.Add(CharacterConst.MOUNT_POINT[7], 6);
        MOUNT_TO_IDX.Add(CharacterConst.MOUNT_POINT[8], 7);
    }

    /// <summary>
    /// Returns -1 for null or any name not in the map, including MOUNT_POINT[0]; for example
    /// "weapon02", entry 2, gives slot 1.
    /// </summary>
    public static int GetBindSlotIdx(string mount)
    {
        if (mount == null)
            return -1;
        int idx = -1;
        if (MOUNT_TO_IDX.TryGetValue(mount, out idx))
            return idx;
        return -1;
    }
}
