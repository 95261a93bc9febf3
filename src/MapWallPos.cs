using System.Runtime.InteropServices;

/// <summary>
/// The two cells a wall or door of the native path finder stands between, by cell id.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct MapWallPos
{
    public int one;
    public int another;

    public MapWallPos(int one, int another)
    {
        this.one = one;
        this.another = another;
    }
}
