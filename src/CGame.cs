/// <summary>
/// The game: owns its systems and does its own per-frame work.
/// </summary>
public class CGame
{
    public static readonly CGame Instance = new CGame();

    public AssetBundleSystem.AssetBundleLoader abLoader = new AssetBundleSystem.AssetBundleLoader();
}
