using UnityEngine;
using FenreVio;

/// <summary>
/// Turns toward a target rotation at a set speed; the caller applies the returned rotation each
/// frame.
/// </summary>
public class SmoothRotater
{
    bool m_isRotating = false;
    public bool isRotating { get { return m_isRotating; } }


    float m_angleSpeed;
    Quaternion m_turnTo = Quaternion.identity;
    public float turnThreshold = 1.0f;

    /// <summary>
    /// 使当前物体朝一个方向 带转身速度弧度
    /// </summary>
    /// <param name="dir">direction to look at</param>
    /// <param name="speed">angle speed(radian/second)</param>
    /// <returns>Target quaternion</returns>
    public Quaternion LookAt(Vector3 dir, float speed )
    {
        m_turnTo = calcQuaternion(dir);
        m_isRotating = true;
        m_angleSpeed = speed;
        return m_turnTo;
    }

    /// <param name="dir">direction to look at</param>
    /// <returns>当前物体朝一个方向 立即完成 不带转身速度</returns>
    public Quaternion LookAtImmidite(Vector3 dir)
    {
        m_isRotating = false;
        return calcQuaternion(dir);
    }

    /// <summary>
    /// 朝向指定方向 带旋转转速度
    /// </summary>
    public void TurnTo(Quaternion to, float speed)
    {
        m_turnTo = to;
        m_isRotating = true;
        m_angleSpeed = speed;
    }

    public Quaternion TurnTo(float angleY, float speed)
    {
        m_turnTo = Quaternion.Euler(0,angleY,0);
        m_isRotating = true;
        m_angleSpeed = speed;
        return m_turnTo;
    }

    /// <summary>
    /// 立即朝指定方向
    /// </summary>
    public Quaternion TurnToImmidite(float angleY)
    {
        m_isRotating = false;        
        return Quaternion.Euler( 0, angleY, 0 );
    }

    /// <param name="ori">物体的原始旋转角度</param>
    /// <param name="deltaTime">每一帧的时间</param>
    /// <returns>物体当前帧的旋转</returns>
    public Quaternion OnUpdate(Quaternion ori, float deltaTime)
    {
        if (!m_isRotating)
        {
            return ori;
        }

        // The Slerp fraction is speed times deltaTime capped at 1; e.g. 5 times 0.02 gives 0.1 of
        // the remaining turn.
        Quaternion delta = Quaternion.Slerp(ori, m_turnTo, Mathf.Min(1.0f, m_angleSpeed * deltaTime));
        // Only yaw is compared, the short way round, so 359 against 1 degree counts as 2 apart.
        if ((Mathf.Abs(Mathf.DeltaAngle(ori.eulerAngles.y, m_turnTo.eulerAngles.y))) <= turnThreshold)
        {
            // over 
            delta = m_turnTo;
            m_isRotating = false;
        }
        return delta;
    }
    public void Stop()
    {
        m_isRotating = false;
    }

    public static Quaternion calcQuaternion( Vector3 dir )
    {
        // LookRotation needs a non-zero dir; pitch and roll are dropped so only yaw remains.
        Quaternion q = Quaternion.LookRotation(dir);
        Vector3 e = q.eulerAngles;
        e.x = 0;
        e.z = 0;
        return Quaternion.Euler( e );
    }
}
