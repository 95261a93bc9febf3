using System.Collections.Generic;

namespace FenreVio
{
    /// <summary>
    /// A character kind's clips: each clip name maps to an index into m_loadStrategy.
    /// </summary>
    internal class AnimationCluster
    {
        public Dictionary<string, int> m_animToStrategyMap = new Dictionary<string, int>();
        public AnimLoadStrategy[] m_loadStrategy;
    }
}
