namespace FenreVio
{
    /// <summary>
    /// A sound played at the owner, from a "PlaySound" event.
    /// </summary>
    public class AudioEventStatic : IAnimEventStatic
    {
        public float m_createTime;
        public bool m_grpFlag;
        public string m_audioPath;
        public bool m_isFollow;
        public float m_volume;

        public float CreateTime { get { return m_createTime; } }
        public bool GrpFlag { get { return m_grpFlag; } }
    }
}
