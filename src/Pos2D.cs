using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// A point on the XZ plane as the native path finder takes it: two floats, 8 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct Pos2D
{
    public float x;
    public float z;

    public Pos2D(float x, float z)
    {
        this.x = x;
        this.z = z;
    }

    /// <summary>
    /// Writes x and z into v; v.y keeps the caller's value.
    /// </summary>
    public static void ToVector3(Pos2D p, ref Vector3 v)
    {
        v.x = p.x;
        v.z = p.z;
    }
}
