using UnityEngine;

/// <summary>
/// An auxiliary line through the positions of its children, in order.
/// </summary>
public class AuxLine : MonoBehaviour
{
    // The middle of the segment from point index to point index + 1; throws when there is none.
    public Vector3 GetCenterByIndex(int index)
    {
        return (transform.GetChild(index).position + transform.GetChild(index + 1).position) * 0.5f;
    }
}
