/*
 * Runs on every enable, and the recursion in SetChildLayer reaches children at any depth, not just
 * direct ones.
 */
using UnityEngine;

/// <summary>
///  视野单位的渲染层设置为非瞄准ui层
/// </summary>
public class SightUnAim : MonoBehaviour
{

    void OnEnable()
    {
        gameObject.layer = (int)UILayer.SightUnAim;
        SetChildLayer(transform, gameObject.layer);
    }

    void SetChildLayer(Transform t, int layer)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            Transform ct = t.GetChild(i);
            ct.gameObject.layer = layer;
            SetChildLayer(ct, layer);
        }
    }
}
