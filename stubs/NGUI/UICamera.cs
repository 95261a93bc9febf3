// Stand-in for NGUI's UICamera: the component on the camera that draws and takes input for the UI.
// currentCamera is the camera of the UICamera that woke last.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static Camera currentCamera;

    void Awake()
    {
        currentCamera = GetComponent<Camera>();
    }
}
