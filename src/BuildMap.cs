using UnityEngine;

/// <summary>
/// The building map's view: TryGetSuitable takes the position of mapTarget, and the next Update
/// moves the view there.
/// </summary>
public class BuildMap : MonoBehaviour
{
    public bool needMove = false;
    public GameObject mapTarget;
    public Vector3 tarpos = Vector3.zero;

    // Without a target nothing changes.
    public void TryGetSuitable()
    {
        if (mapTarget == null)
            return;
        tarpos = mapTarget.transform.position;
        needMove = true;
    }

    void Update()
    {
        if (!needMove)
            return;
        transform.position = tarpos;
        needMove = false;
    }
}
