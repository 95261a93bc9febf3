using UnityEngine;

namespace FenreVio
{
    /// <summary>
    /// The game's main camera: follows target at a fixed offset from the late tick, eases the field of
    /// view between normal and concentrated values, and shakes on request.
    /// </summary>
    public class CMainCamera : MonoBehaviour
    {
        public static CMainCamera instance = null;

        public GameObject target;
        public Vector3 baseOffset = new Vector3(0, 50, -50);
        public Vector3 baseRotationEuler = new Vector3(45, 0, 0);
        public Camera cmr;

        public float smoothing = 10.0f;
        public bool m_Concentrated = false;
        public const float s_ConcentratedFieldOfView = 8;
        public float m_ConcentratedFieldOfView = 0;
        public float m_CameraFieldChangeRate = 0;
        public float s_NormalFieldOfView = 12f;

        // Shake: time left (counted down decreaseFactor times faster than real time) and strength.
        private float m_shake = 0;
        private float m_shakeAmount = 0;
        private float m_decreaseFactor = 1;
        // Where the camera follows to; the shake is added on top of it.
        private Vector3 m_followPos = Vector3.zero;

        public void Init()
        {
            instance = this;
            transform.rotation = Quaternion.Euler(baseRotationEuler);
            cmr = transform.GetComponent<Camera>();
            m_followPos = transform.position;
        }

        // The cutscene switches this script off to hand the view to its own camera; the camera goes with it.
        void OnEnable()
        {
            Camera c = GetComponent<Camera>();
            if (c != null)
                c.enabled = true;
        }

        void OnDisable()
        {
            Camera c = GetComponent<Camera>();
            if (c != null)
                c.enabled = false;
        }

        public void OnLateUpdate(float dt)
        {
            if (target == null)
                return;

            float rate = smoothing * dt;
            m_followPos = Vector3.Lerp(m_followPos, target.transform.position + baseOffset, rate);
            Vector3 shakeOffset = Vector3.zero;
            if (m_shake > 0)
            {
                shakeOffset = Random.insideUnitSphere * m_shakeAmount;
                m_shake -= dt * m_decreaseFactor;
            }
            transform.position = m_followPos + shakeOffset;

            // A zero field of view or rate means use the default, 8 or the position rate.
            float fieldOfViewValue = m_ConcentratedFieldOfView == 0f ? s_ConcentratedFieldOfView : m_ConcentratedFieldOfView;
            float rateMove = m_CameraFieldChangeRate == 0f ? rate : m_CameraFieldChangeRate * dt;
            if (cmr)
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
            m_followPos = go.transform.position + baseOffset;
            transform.position = m_followPos;
        }

        /// <summary>
        /// Shows or hides the UI by switching the UI root's camera on or off.
        /// </summary>
        public void UILayer(bool on)
        {
            GameObject.Find("UI Root(Clone)/Camera").GetComponent<Camera>().enabled = on;
        }

        public void SetCameraShakeParam(float shake, float shakeAmount, float decreaseFactor)
        {
            m_shake = shake;
            m_shakeAmount = shakeAmount;
            m_decreaseFactor = decreaseFactor;
        }

        public void SetFieldOfView(float value, float rate)
        {
            m_ConcentratedFieldOfView = value;
            m_CameraFieldChangeRate = rate;
        }

        public void Concentrate(bool value)
        {
            m_Concentrated = value;
            // Turning concentration off clears any custom field of view so the default is used next
            // time.
            m_ConcentratedFieldOfView = !value ? 0f : m_ConcentratedFieldOfView;
        }
    }
}
