using UnityEngine;

/// <summary>
/// The on-screen joystick's thumb, which the UI drags about its centre (the parent). DoUpdate keeps it
/// within radius and reads the stick as x/y between -1 and 1.
/// </summary>
public class JoyStickDragObject : MonoBehaviour
{
    public float radius = 100f;

    public Vector3 DoUpdate()
    {
        Vector3 thumb = transform.localPosition;
        if (thumb.magnitude > radius)
        {
            thumb = thumb.normalized * radius;
            transform.localPosition = thumb;
        }
        return thumb / radius;
    }
}
