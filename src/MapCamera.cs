/*
 * Follows a target object at baseOffset with a fixed rotation and eases the field of view between
 * a normal value and a concentrated one. Init, run from Awake, stores the static instance and
 * creates a placeholder "help" target when none is set. Update moves the camera toward the target
 * each frame unless bLockPos is set, jumping there or lerping depending on lerpFlag.
 */
using UnityEngine;

public class MapCamera : MonoBehaviour
{
    public GameObject target;
    public Vector3 baseOffset;
    public Camera cmr;
    public Transform trans;
    public Vector3 baseRotationEuler = Vector3.zero;

    public bool bLockPos = false;  //拍照模式下锁定摄像机

    private Quaternion baseRotation = Quaternion.identity;

    public float smoothing = 10.0f;
    public bool m_Concentrated = false;
    public const float s_ConcentratedFieldOfView = 8;
    public float m_ConcentratedFieldOfView = 0;
    public float m_CameraFieldChangeRate = 0;
    public bool lerpFlag = false;
    public Vector3 followOffset
    {
        get { return baseOffset; }
    }
    private Vector3 originPos = Vector3.zero;

   


    public float s_NormalFieldOfView = 12f;

    public bool changeFOV = true;

    public static MapCamera instance = null;
    public void Awake()
    {
        Init();
    }

    public void Init()
    {
        instance = this;
        if (target == null)
        {
            target = new GameObject("help");
        }
        // Rotation is set here from baseRotationEuler; Update changes position and field of view
        // but not rotation.
        baseRotation = Quaternion.Euler(baseRotationEuler);
        transform.rotation = baseRotation;
        cmr = transform.GetComponent<Camera>();
       
    }

    public void Update()
    {
        if (target == null)
        {
            target = new GameObject("help");
        }

        if (target == null)
            return;
        
        if (bLockPos)  //拍照模式下不更新摄像机的位置
            return;

        float rate = 0;
        // With smoothing at 10 and 60 frames per second, rate is about 0.17, so lerping covers
        // that share of the remaining distance each frame.
        rate = smoothing * Time.deltaTime;
        Vector3 destPos = target.transform.position + followOffset;
        if (lerpFlag)
        {
            transform.position = Vector3.Lerp(transform.position, destPos, rate);
        }
        else
        {
            transform.position = destPos;
        }
        originPos = transform.localPosition;

        // A zero m_ConcentratedFieldOfView falls back to the constant 8, and a zero change rate
        // falls back to the position rate.
        float fieldOfViewValue = m_ConcentratedFieldOfView == 0f ? s_ConcentratedFieldOfView : m_ConcentratedFieldOfView;
        float rateMove = m_CameraFieldChangeRate == 0f ? rate : m_CameraFieldChangeRate * Time.deltaTime;

        if (cmr && changeFOV)
        {
            cmr.fieldOfView = Mathf.Lerp(cmr.fieldOfView, m_Concentrated ? fieldOfViewValue : s_NormalFieldOfView, rateMove);
        }
    }

    public Quaternion GetCameraRotation()
    {
        return Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
    }

    public void LookAtImmidiate(GameObject go)
    {
        target = go;
        transform.position = go.transform.position + followOffset;
    }

    /// <summary>
    /// Jumps to the new position by running Update once with lerping off, then sets lerpFlag to
    /// true whatever its earlier value was.
    /// </summary>
    public void setTargetPosNow(Vector3 pos)
    {
        if (target == null)
            return;
        lerpFlag = false;
        target.transform.position = pos;
        Update();
        lerpFlag = true;
    }

    public void SetFieldOfView(float value, float rate)
    {
        m_ConcentratedFieldOfView = value;
        m_CameraFieldChangeRate = rate;
    }

    public void Concentrate(bool value)
    {
        m_Concentrated = value;
        // Turning concentration off clears the custom field of view, so the next Concentrate(true)
        // uses 8 unless SetFieldOfView runs again first.
        m_ConcentratedFieldOfView = !value ? 0f : m_ConcentratedFieldOfView;
    }
}
