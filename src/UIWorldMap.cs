using UnityEngine;

/// <summary>
/// World-map panel: scrolls the map so that a world position comes to the panel's centre, marks a
/// position with the pulsing light marker and switches the fog of war. The map's children named
/// light and fog are the marker and the fog layer.
/// </summary>
public class UIWorldMap : MonoBehaviour
{
    public bool mNeedMove = false;
    // The world point drawn at the map's origin, and the rotation from world axes to map axes.
    public Vector3 BasePoint = Vector3.zero;
    public Vector3 BaseRotate = Vector3.zero;
    // The light marker pulses between MinScale and MaxScale, ScaleSpeed sweeps a second.
    public float ScaleSpeed = 1f;
    public float MaxScale = 1.2f;
    public float MinScale = 0.8f;
    // Map units a second while moving.
    public float speed = 500f;
    // Bounds of the map's position in its panel.
    public Vector2 MapMinPos = Vector2.zero;
    public Vector2 MapMaxPos = Vector2.zero;

    Transform m_light;
    GameObject m_fog;
    Vector3 m_targetPos;
    float m_pulse;

    void Awake()
    {
        m_light = transform.Find("light");
        m_fog = transform.Find("fog").gameObject;
    }

    void Update()
    {
        if (mNeedMove)
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, m_targetPos, speed * Time.deltaTime);
            mNeedMove = transform.localPosition != m_targetPos;
        }
        m_pulse = Mathf.Repeat(m_pulse + ScaleSpeed * Time.deltaTime, 2f);
        float t = m_pulse > 1f ? 2f - m_pulse : m_pulse;
        m_light.localScale = Vector3.one * Mathf.Lerp(MinScale, MaxScale, t);
    }

    // Starts moving towards the position last given to setTargetPos.
    public void MoveTo()
    {
        mNeedMove = true;
    }

    public void setTargetPos(Vector3 pos)
    {
        // The map moves the opposite way to the point, so that the point lands on the centre.
        Vector3 local = worldPosTolocal(pos);
        m_targetPos = new Vector3(Mathf.Clamp(-local.x, MapMinPos.x, MapMaxPos.x), Mathf.Clamp(-local.y, MapMinPos.y, MapMaxPos.y), transform.localPosition.z);
    }

    public void setTargetPosNow(Vector3 pPos)
    {
        setTargetPos(pPos);
        transform.localPosition = m_targetPos;
        mNeedMove = false;
    }

    public void SetLightPos(Vector3 pos)
    {
        m_light.localPosition = worldPosTolocal(pos);
    }

    public void SetFogofWarState(bool flag)
    {
        m_fog.SetActive(flag);
    }

    public Vector3 worldPosTolocal(Vector3 pos)
    {
        return Quaternion.Euler(BaseRotate) * (pos - BasePoint);
    }
}
