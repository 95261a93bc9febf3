/*
 * Owns the main player's single C3DCharacter, recreates its object, forwards frame updates to it,
 * and turns movement input into calls on the Lua functions MainPlayer.MoveOffset and
 * MainPlayer.MoveStop. Every create resets and reuses that same character instance, so GetChar
 * always returns the same object. GetMoveDest predicts where a move can reach, and slides along
 * one axis when the path finder reports the straight line blocked.
 */
using UnityEngine;
using FenreVio;
using LuaInterface;
using LuaFramework;

public class MainPlayerController
{
    private static MainPlayerController _instance = null;
    private LuaFunction _luaMovFunction = null;
    private LuaFunction _luaStopFunction = null;
    private C3DCharacter m_3DChar = new C3DCharacter();

    private MainPlayerController()
    {
    }

    public static MainPlayerController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MainPlayerController();
            }
            return _instance;
        }
    }

    public C3DCharacter GetChar()
    {
        return m_3DChar;
    }

    public void Init(long defaultID, Vector3 pos)
    {
        m_3DChar.SceneNode.enable = false;
        m_3DChar.SceneNode.SetTarget(true);
        // Creates the player with a placeholder model path, animation cluster 1 and no initial
        // anim set.
        create(defaultID, "models/defaultmodel/default_empty", pos, 0f, 1, null);
    }

    //logicID: used for creation
    public C3DCharacter CreateByLogic(long logicID, string prefabPath, Vector3 pos, float angleY, int animClusterID, string initedAnimSet)
    {
        return create(logicID, prefabPath, pos, angleY, animClusterID, initedAnimSet);
    }

    private C3DCharacter create(long logicID, string prefabPath, Vector3 pos, float angleY, int animClusterID, string initedAnimSet)
    {
        m_3DChar.reset();
        m_3DChar.SceneNode.enable = false;
        m_3DChar.SceneNode.SetTarget(true);
        m_3DChar.Init(logicID, ObjectType.e_Player, prefabPath, pos, Quaternion.Euler(0, angleY, 0), true);
        m_3DChar.m_animClusterID = animClusterID;
        m_3DChar.initedAnimSet = initedAnimSet;
        // The steps after this read m_3DChar.gameObject, so they must stay after SyncCreateObject.
        m_3DChar.SyncCreateObject();
        m_3DChar.gameObject.tag = "Player";
        AudioManager.Instance.SetLinster(m_3DChar.gameObject);
        // DontDestroyOnLoad keeps the player object alive across scene loads.
        GameObject.DontDestroyOnLoad(m_3DChar.gameObject);
        CMainCamera.instance.LookAtImmidiate(m_3DChar.gameObject);
        return m_3DChar;
    }

    [NoToLua]
    public void OnUpdate(float deltaTime)
    {
        m_3DChar.OnUpdate(deltaTime);
    }

    [NoToLua]
    public void OnLateUpdate(float deltaTime)
    {
        m_3DChar.OnLateUpdate(deltaTime);
    }

    [NoToLua]
    public void OnFixedUpdate(float deltaTime)
    {
        m_3DChar.OnFixedUpdate(deltaTime);
    }

    [NoToLua]
    public void Destory()
    {
        m_3DChar.DestoryObject();
    }

    [NoToLua]
    public void Move(Vector3 offset)
    {
        if (m_3DChar == null)
        {
            return;
        }

        // Being inside an obstacle is only logged; the move is still sent to Lua.
        if (CGamePathFinder.isInObstacle(m_3DChar.Position))
        {
            Debug.LogError(string.Format("{0},({1},{2},{3}) in obstacle", m_3DChar._prefabName, m_3DChar.Position.x, m_3DChar.Position.y, m_3DChar.Position.z));
        }
        // Speed is the squared length of the raw offset, taken before normalising: keyboard
        // (100,0,100) gives 20000, and a joystick reading of (0.6,0,0.8) gives 1.
        float moveSpeed = offset.sqrMagnitude;

        // The offset is rotated by the camera, flattened and normalised, so Lua gets a unit ground
        // direction; a zero offset stays zero.
        offset = CMainCamera.instance.GetCameraRotation() * offset;
        offset.y = 0;
        offset.Normalize();
        // The Lua function is looked up once and kept in this field, apart from
        // LuaCallBackHolder's cache.
        if (_luaMovFunction == null)
        {
            _luaMovFunction = LuaClient.Instance.Lua.GetFunction("MainPlayer.MoveOffset", true);
        }
        _luaMovFunction.Call(offset, moveSpeed);
    }

    public bool IsDirectionFit(Vector3 expected, Vector3 actual)
    {
        // True only for angles under 90 degrees; a zero vector gives false.
        return Vector3.Dot(expected, actual) > 0;
    }

    /// <summary>
    /// The target is curPos + offset*speed. If the path finder reports it unreachable, the reached
    /// point is kept when it is far enough and ahead. Otherwise the method tries sliding along the
    /// x axis and then the z axis, using directions built from out1 and out2. The chosen point is
    /// scaled toward curPos by moveTime, except at the two early returns, which are unscaled.
    /// </summary>
    public Vector3 GetMoveDest(Vector3 offset, float speed, float moveTime)
    {
        Vector3 curPos = m_3DChar.Position;
        Vector3 targetPos = curPos + offset * speed;
        Vector3 outPos = targetPos;
        Vector3 out1 = targetPos;
        Vector3 out2 = targetPos;
        Vector3 out3 = targetPos;

        if (!CGamePathFinder.GetReachablePos(curPos, targetPos, out outPos, out out1, out out2))
        {
            float sqrDist = Vector3.SqrMagnitude(outPos - curPos);
            // MOVE_STOP_DISTANCE is compared here against the squared distance.
            if (sqrDist > CharacterConst.MOVE_STOP_DISTANCE &&
                IsDirectionFit(offset, outPos - curPos))
            {
                return outPos;
            }

            // pre differs from out1 only in x, so diff lies on the x axis and is flipped to agree
            // with offset. Example: out1 (2,0,5), out2 (3,0,6) and offset (-1,0,1) give diff
            // (1,0,0) and dot -1, so the slide direction is (-1,0,0).
            Vector3 pre = out1;
            pre.x = out2.x;
            Vector3 next = out1;
            next.z = out2.z;
            Vector3 diff = pre - out1;
            Vector3 cur = offset;
            float dotVal = Vector3.Dot(diff, cur);
            cur = diff;
            if (dotVal < 0)
            {
                cur = -diff;
            }
            cur.y = 0;
            cur.Normalize();

            targetPos = curPos + cur * speed;
            out3 = targetPos;
            if (!CGamePathFinder.GetReachablePos(curPos, targetPos, out outPos))
            {
                sqrDist = Vector3.SqrMagnitude(outPos - curPos);
                if (sqrDist > CharacterConst.MOVE_STOP_DISTANCE)
                {
                    return outPos;
                }
                // Second try, along z: next - out1 is (0,0,out2.z - out1.z), and whatever this
                // reaches is used even if it is short.
                diff = next - out1;
                cur = offset;
                dotVal = Vector3.Dot(diff, cur);
                cur = diff;
                if (dotVal < 0)
                {
                    cur = -diff;
                }
                cur.y = 0;
                cur.Normalize();
                targetPos = curPos + cur * speed;
                CGamePathFinder.GetReachablePos(curPos, targetPos, out outPos);
                out3 = outPos;
            }
        }
        // moveTime scales the step from curPos: 0.5 gives the midpoint and 1 the full point. If
        // the first check found the target reachable, the result is curPos +
        // offset*speed*moveTime.
        out3 = (out3 - curPos) * moveTime + curPos;
        return out3;
    }

    public void StopMove()
    {
        if (m_3DChar == null)
        {
            return;
        }
        if (_luaStopFunction == null)
        {
            _luaStopFunction = LuaClient.Instance.Lua.GetFunction("MainPlayer.MoveStop", true);
        }
        _luaStopFunction.Call();
    }

    public void SetCameraShakeParam(float shake, float shakeAmount, float decreateFactor)
    {
        GameEngine.Instance.mainCamera.SetCameraShakeParam(shake, shakeAmount, decreateFactor);
    }

    public void ChangeCameraViewField(float field, float rate)
    {
        GameEngine.Instance.mainCamera.SetFieldOfView(field, rate);
        // This calls the bool overload, not itself, so setting a field of view also turns
        // concentration on.
        ChangeCameraViewField(true);
    }

    public void ChangeCameraViewField(bool isConcentrated)
    {
        GameEngine.Instance.mainCamera.Concentrate(isConcentrated);
    }
}
