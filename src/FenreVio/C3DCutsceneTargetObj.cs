using UnityEngine;

namespace FenreVio
{
    /// <summary>
    /// The cutscene camera: an entity whose object carries a Camera. Smooth moves and rotations
    /// run over the given time from the entity's ticks; the others apply at once.
    /// </summary>
    public class C3DCutsceneTargetObj : Entity
    {
        private Camera m_camera;
        private float m_fov = -1f;
        private Vector3 m_moveFrom, m_moveTo, m_rotFrom, m_rotTo;
        private float m_moveTime, m_moveLength, m_rotTime, m_rotLength;

        public C3DCutsceneTargetObj() { }

        protected override void afterCreateObject()
        {
            m_camera = m_obj.GetComponent<Camera>();
            if (m_camera == null)
                m_camera = m_obj.AddComponent<Camera>();
            if (m_fov > 0)
                m_camera.fieldOfView = m_fov;
        }

        public void CameraSmootMove(Vector3 toPosition, float time)
        {
            CameraSmootMove(Position, toPosition, time);
        }

        public void CameraSmootMove(Vector3 fromPos, Vector3 toPos, float time)
        {
            m_moveFrom = fromPos;
            m_moveTo = toPos;
            m_moveTime = 0;
            m_moveLength = time;
            SetPose(fromPos, Rotation);
        }

        public void CameraSmootRotate(Vector3 toRotate, float time)
        {
            CameraSmootRotate(Rotation.eulerAngles, toRotate, time);
        }

        public void CameraSmootRotate(Vector3 fromRotate, Vector3 toRotate, float time)
        {
            m_rotFrom = fromRotate;
            m_rotTo = toRotate;
            m_rotTime = 0;
            m_rotLength = time;
            SetPose(Position, Quaternion.Euler(fromRotate));
        }

        public void CameraMove(Vector3 offset)
        {
            m_moveLength = 0;
            SetPose(Position + offset, Rotation);
        }

        public void CameraRotate(Vector3 offset)
        {
            m_rotLength = 0;
            SetPose(Position, Quaternion.Euler(Rotation.eulerAngles + offset));
        }

        public void CameraFov(float fov)
        {
            m_fov = fov;
            if (m_camera != null)
                m_camera.fieldOfView = fov;
        }

        public override void OnUpdate(float deltaTime)
        {
            Vector3 pos = Position;
            Quaternion rot = Rotation;
            if (m_moveLength > 0)
            {
                m_moveTime += deltaTime;
                pos = Vector3.Lerp(m_moveFrom, m_moveTo, m_moveTime / m_moveLength);
                if (m_moveTime >= m_moveLength)
                    m_moveLength = 0;
            }
            if (m_rotLength > 0)
            {
                m_rotTime += deltaTime;
                rot = Quaternion.Slerp(Quaternion.Euler(m_rotFrom), Quaternion.Euler(m_rotTo), m_rotTime / m_rotLength);
                if (m_rotTime >= m_rotLength)
                    m_rotLength = 0;
            }
            SetPose(pos, rot);
        }

        private void SetPose(Vector3 pos, Quaternion rot)
        {
            m_position = pos;
            m_rotation = rot;
            if (m_obj != null)
            {
                m_obj.transform.position = pos;
                m_obj.transform.rotation = rot;
            }
        }

        public override void reset()
        {
            base.reset();
            m_camera = null;
            m_fov = -1f;
            m_moveLength = 0;
            m_rotLength = 0;
        }
    }
}
