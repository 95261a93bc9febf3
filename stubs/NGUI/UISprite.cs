// Stand-in for NGUI's UISprite: a sprite widget, here only its tint.
using UnityEngine;

public class UISprite : MonoBehaviour
{
    public Color color = Color.white;
}
