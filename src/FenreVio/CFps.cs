using UnityEngine;

namespace FenreVio
{
    /// <summary>
    /// Frame rate of the last frame; 0 before the first one.
    /// </summary>
    public static class CFps
    {
        public static float FPS
        {
            get { return Time.deltaTime > 0f ? 1f / Time.deltaTime : 0f; }
        }
    }
}
