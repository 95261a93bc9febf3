// Stand-in for NGUI's UIEventListener, here only its callback type.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
}
