namespace FenreVio
{
    /// <summary>
    /// Camera modes of the test input: the game's own camera, the free camera that follows the player,
    /// and the free camera that flies on its own.
    /// </summary>
    public enum CameraState
    {
        DEFAULE = 0,
        MMO,
        SIGHT,
    }
}
