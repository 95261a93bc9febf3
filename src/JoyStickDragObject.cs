using UnityEngine;

/// <summary>
/// The on-screen joystick: the UI's press and drag messages move the thumb within radius, and DoUpdate
/// reads the stick as x/y between -1 and 1.
/// </summary>
public class JoyStickDragObject : MonoBehaviour
{
    public float radius = 100f;
    private Vector3 m_thumb = Vector3.zero;

    void OnPress(bool isPressed)
    {
        // Letting go recentres the stick.
        if (!isPressed)
        {
            m_thumb = Vector3.zero;
        }
    }

    void OnDrag(Vector2 delta)
    {
        m_thumb += (Vector3)delta;
        if (m_thumb.magnitude > radius)
        {
            m_thumb = m_thumb.normalized * radius;
        }
    }

    public Vector3 DoUpdate()
    {
        return m_thumb / radius;
    }
}
