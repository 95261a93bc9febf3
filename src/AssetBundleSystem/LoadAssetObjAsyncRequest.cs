using UnityEngine;

namespace AssetBundleSystem
{
    /// <summary>
    /// An asset load from a bundle; obj is null when the bundle or the asset is missing.
    /// </summary>
    public class LoadAssetObjAsyncRequest
    {
        public bool isDone { get; internal set; }
        public Object obj { get; internal set; }
    }
}
