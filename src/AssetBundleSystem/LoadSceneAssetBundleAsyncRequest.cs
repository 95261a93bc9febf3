namespace AssetBundleSystem
{
    /// <summary>
    /// The load of a scene's bundle; done once the bundle is open (or found missing).
    /// </summary>
    public class LoadSceneAssetBundleAsyncRequest
    {
        public bool isDone { get; internal set; }
    }
}
