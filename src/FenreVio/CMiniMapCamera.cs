using UnityEngine;

namespace FenreVio
{
    /// <summary>
    /// The mini-map camera: looks straight down on target from a fixed height, moved from the late tick.
    /// </summary>
    public class CMiniMapCamera : MonoBehaviour
    {
        public static CMiniMapCamera instance = null;

        public GameObject target;
        public Vector3 baseOffset = new Vector3(0, 100, 0);

        public void Init()
        {
            instance = this;
            transform.rotation = Quaternion.Euler(90, 0, 0);
        }

        public void OnLateUpdate(float dt)
        {
            if (target == null)
                return;
            transform.position = target.transform.position + baseOffset;
        }

        public void LookAtImmidiate(GameObject go)
        {
            target = go;
            transform.position = go.transform.position + baseOffset;
        }
    }
}
