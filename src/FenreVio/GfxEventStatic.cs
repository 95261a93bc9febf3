using UnityEngine;

namespace FenreVio
{
    /// <summary>
    /// An effect played on the owner, from a "PlayGfx" event.
    /// </summary>
    public class GfxEventStatic : IAnimEventStatic
    {
        public float m_createTime;
        public bool m_grpFlag;
        public string m_gfxPath;
        public string m_mountPt;
        public Vector3 m_offset;
        public Vector3 m_euler;
        public float m_duration;
        public bool m_isFollow;

        public float CreateTime { get { return m_createTime; } }
        public bool GrpFlag { get { return m_grpFlag; } }
    }
}
