/*
 * Keeps app timing for the frame loop: real time at launch, real time at the start of the current
 * tick, life time summed from deltas, and a one-tick flag set when the app resumes after a pause.
 */
using UnityEngine;

public class CRuntime
{
    public float LaunchTime;        // 启动时间
    public float TickBeginTime;
    public float LifeTime;          // 存活时间

    public bool IsJustResumed;      // 是否刚切换回来

    const float TickExpireTime = 0.3f;

    public void OnLaunch()
    {
        LaunchTime = Time.realtimeSinceStartup;
    }

    public void OnTickBegin(float fDeltaTime)
    {
        TickBeginTime = Time.realtimeSinceStartup;
        // LifeTime is the sum of the deltas passed in, not real elapsed time.
        LifeTime += fDeltaTime;
    }

    public void OnTickEnd(float fDeltaTime)
    {
        if (IsJustResumed)
            IsJustResumed = false;
    }

    public bool IsTickExpire()
    {
        // This becomes true once 0.3 seconds of real time have passed since OnTickBegin.
        return TickExpireTime <= (Time.realtimeSinceStartup - TickBeginTime);
    }

    public void OnApplicationPause(bool bPause)
    {
        if(false == bPause)
        {
            // The flag stays true until the next OnTickEnd clears it.
            IsJustResumed = true;
        }
    }
}
