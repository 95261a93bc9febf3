namespace AssetBundleSystem
{
    /// <summary>
    /// Early unloads a bundle as soon as its asset has been taken out, leaving the asset alive; Normal
    /// keeps the bundle until its asset is unloaded, which then destroys the asset with it.
    /// </summary>
    public enum AssetBundleUnloadMode
    {
        Early,
        Normal,
    }
}
