using UnityEngine;
using LuaFramework;

/// <summary>
/// Keeps a UI overlay over a world position: while flag is set, each LateUpdate puts it where the
/// main camera shows worldPos, as seen by the UI camera. With scaleFlag it also shrinks as
/// worldPos gets farther: needUpdateScale takes the current distance as scale 1 (once), and
/// updateScale rescales every frame rather than only then.
/// </summary>
public class UIAdjustMap : MonoBehaviour
{
    public Vector3 worldPos = Vector3.zero;
    public bool flag = false;
    public bool scaleFlag = false;
    public bool needUpdateScale = false;
    public bool updateScale = false;

    float m_baseDistance = 1f;

    void LateUpdate()
    {
        if (!flag || UICamera.currentCamera == null)
            return;
        Vector3 screenPos = Util.GetMainCam().WorldToViewportPoint(worldPos);
        transform.position = UICamera.currentCamera.ViewportToWorldPoint(screenPos);
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);

        if (!scaleFlag || !(needUpdateScale || updateScale))
            return;
        if (needUpdateScale)
        {
            m_baseDistance = screenPos.z;
            needUpdateScale = false;
        }
        transform.localScale = Vector3.one * (m_baseDistance / screenPos.z);
    }
}
