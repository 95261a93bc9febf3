using UnityEngine;

/// <summary>
/// A model that can be picked: when the UI camera reports a click on it, onPicked gets its object.
/// </summary>
public class ModelSelect : MonoBehaviour
{
    public delegate void OnPicked(GameObject go);

    public OnPicked onPicked;

    void OnClick()
    {
        if (onPicked != null)
            onPicked(gameObject);
    }
}
