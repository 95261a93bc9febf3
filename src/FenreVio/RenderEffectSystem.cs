using UnityEngine;

namespace FenreVio
{
    /// <summary>
    /// Render effects' shared resources: the pool of effect material copies.
    /// </summary>
    public static class RenderEffectSystem
    {
        public static TUnityObjectPool<Material> materialPool = TUnityObjectPool<Material>.instance;
    }
}
