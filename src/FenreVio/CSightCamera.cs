using UnityEngine;

namespace FenreVio
{
    /// <summary>
    /// The test-mode free camera: Init takes the view over from the main camera with a camera of its own,
    /// Cancel destroys it and hands the view back. In MMO it follows the player and turns around him; in
    /// SIGHT it flies on its own.
    /// </summary>
    public class CSightCamera
    {
        public static CSightCamera Single = new CSightCamera();

        // The key and wheel offsets are ±100: a held key moves the camera 10 units a second, a wheel step 1 unit.
        private const float MOVE_SPEED = 0.1f;
        private const float WHEEL_STEP = 0.01f;

        private CameraState m_state = CameraState.DEFAULE;
        private Transform m_trans;
        private Vector3 m_euler;
        private Vector3 m_startPos;
        private Quaternion m_startRot;
        private Vector3 m_targetPos;

        /// <summary>
        /// Called again while active (to change mode), it keeps the camera where it is.
        /// </summary>
        public void Init(CameraState state)
        {
            if (m_trans == null)
            {
                GameObject go = new GameObject("SightCamera");
                go.AddComponent<Camera>();
                m_trans = go.transform;
                m_startPos = CMainCamera.instance.transform.position;
                m_startRot = CMainCamera.instance.transform.rotation;
                Reset();
                CMainCamera.instance.enabled = false;
            }
            m_state = state;
            m_targetPos = MainPlayerController.Instance.GetChar().Position;
        }

        public void Cancel()
        {
            if (m_trans != null)
            {
                Object.Destroy(m_trans.gameObject);
                m_trans = null;
            }
            m_state = CameraState.DEFAULE;
            CMainCamera.instance.enabled = true;
        }

        public void UILayer(bool on)
        {
            CMainCamera.instance.UILayer(on);
        }

        public void MoveCameraHigt(Vector3 offset)
        {
            m_trans.position += offset;
        }

        /// <summary>
        /// Back to where the main camera was when the sight camera took over.
        /// </summary>
        public void Reset()
        {
            m_trans.position = m_startPos;
            m_trans.rotation = m_startRot;
            m_euler = m_startRot.eulerAngles;
        }

        public void Rotate(Vector3 eulerDelta)
        {
            Quaternion old = m_trans.rotation;
            m_euler += eulerDelta;
            m_trans.rotation = Quaternion.Euler(m_euler);
            // In MMO the camera turns around the player, keeping its distance to him.
            if (m_state == CameraState.MMO)
            {
                m_trans.position = m_targetPos + m_trans.rotation * (Quaternion.Inverse(old) * (m_trans.position - m_targetPos));
            }
        }

        /// <summary>
        /// Moves along the view: a positive z comes closer.
        /// </summary>
        public void Height(Vector3 offset)
        {
            m_trans.position += m_trans.rotation * (offset * WHEEL_STEP);
        }

        /// <summary>
        /// Follows the player's move since the last call.
        /// </summary>
        public void OnLastUpdata(C3DCharacter c)
        {
            m_trans.position += c.Position - m_targetPos;
            m_targetPos = c.Position;
        }

        /// <summary>
        /// Flies level, the offset turned by the camera's heading.
        /// </summary>
        public void Move(Vector3 offset)
        {
            m_trans.position += Quaternion.Euler(0, m_euler.y, 0) * (offset * (MOVE_SPEED * Time.deltaTime));
        }
    }
}
