// Stand-in for NGUI's UIAnchor: keeps its object at a side of the UI camera's view, moved by
// relativeOffset (a fraction of the view) and pixelOffset (UI units). The container is kept for
// the callers; this stand-in anchors to the camera's view only.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public enum Side
    {
        BottomLeft,
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        Center,
    }

    public Camera uiCamera;
    public GameObject container;
    public Side side = Side.Center;
    public bool runOnlyOnce = true;
    public Vector2 relativeOffset = Vector2.zero;
    public Vector2 pixelOffset = Vector2.zero;

    static readonly Vector2[] sViewPoints =
    {
        new Vector2(0f, 0f), new Vector2(0f, 0.5f), new Vector2(0f, 1f), new Vector2(0.5f, 1f), new Vector2(1f, 1f),
        new Vector2(1f, 0.5f), new Vector2(1f, 0f), new Vector2(0.5f, 0f), new Vector2(0.5f, 0.5f),
    };

    void Update()
    {
        if (uiCamera == null)
            return;
        Vector2 v = sViewPoints[(int)side] + relativeOffset;
        float depth = uiCamera.WorldToViewportPoint(transform.position).z;
        transform.position = uiCamera.ViewportToWorldPoint(new Vector3(v.x, v.y, depth));
        transform.localPosition += (Vector3)pixelOffset;
        if (runOnlyOnce)
            enabled = false;
    }
}
