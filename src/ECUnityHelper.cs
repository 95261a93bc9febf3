using UnityEngine;

/// <summary>
/// Small helpers over the Unity objects.
/// </summary>
public static class ECUnityHelper
{
    /// <summary>
    /// Sets the layer of the object and of every object under it.
    /// </summary>
    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        for (int i = 0; i < go.transform.childCount; i++)
            SetLayer(go.transform.GetChild(i).gameObject, layer);
    }
}
