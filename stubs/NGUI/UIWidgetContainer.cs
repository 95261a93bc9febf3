// Stand-in for NGUI's UIWidgetContainer: the plain base type of NGUI's widget containers.
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}
