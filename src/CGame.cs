/// <summary>
/// The game: owns its systems and does its own per-frame work.
/// </summary>
public class CGame
{
    public static readonly CGame Instance = new CGame();

    public AssetBundleSystem.AssetBundleLoader abLoader = new AssetBundleSystem.AssetBundleLoader();

    // The session to the game server; the start creates it.
    public CGameSession GameSession;

    public void Tick(float deltaTime)
    {
        GameSession.Tick(deltaTime);
    }

    /// <summary>
    /// Reads a loose file, outside the packages, under the data folder.
    /// </summary>
    public byte[] LoadSepFile(string file)
    {
        return System.IO.File.ReadAllBytes(System.IO.Path.Combine(UnityEngine.Application.dataPath, file));
    }

    public void Exit()
    {
        GameSession.Close();
        UnityEngine.Application.Quit();
    }
}
