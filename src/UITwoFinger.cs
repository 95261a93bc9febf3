using UnityEngine;

/// <summary>
/// Marks a UI object for two-finger gestures; Lua only needs the type.
/// </summary>
public class UITwoFinger : MonoBehaviour
{
}
