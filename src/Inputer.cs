/*
 * Turns per-frame player input into character movement, camera control and calls to Lua panel
 * functions. OnUpdate runs one of two paths. The joystick-only path moves the character and stops
 * it once on release. The keyboard path first handles the Ctrl+M and Ctrl+C camera-mode toggles,
 * then runs the handlers listed for the current camera state. Handlers live in stateEvent by key
 * name, StateList chooses which names are active per state, and both are filled once by DefauleOn
 * from the constructor; the constructor and OnUpdate both skip their work when
 * GfxEditorEntry.Instance exists.
 */
using UnityEngine;
using System.Collections.Generic;
using FenreVio;
using LuaInterface;
using LuaFramework;

public class Inputer
{
    private static Inputer s_instance = null;
    private bool test = false;
    private C3DCharacter m_player;
    public JoyStickDragObject m_joyStick;
    private Vector3 moveOffset = Vector3.zero;
    private Vector3 offsetMove = Vector3.zero;
    private bool isMoving = false;
    /// <summary>
    /// Maps a key name to its handler. Names are either special inputs tested in IsKeyOn or KeyCode
    /// names.
    /// </summary>
    private Dictionary<string, System.Action> stateEvent = new Dictionary<string, System.Action>();
    private CameraState state;
    /// <summary>
    /// For each camera state, the stateEvent names checked each frame, in order; a later handler
    /// can overwrite an axis of offsetMove set by an earlier one.
    /// </summary>
    private Dictionary<CameraState, List<string>> StateList = new Dictionary<CameraState, List<string>>();
    private Camera uiCamera;
    private Inputer()
    {
        if (GfxEditorEntry.Instance == null)
        {
            DefauleOn();
        }
    }

    public static Inputer Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new Inputer();
            }
            return s_instance;
        }
    }

    //player update
    private void PlayUpdate()
    {
        m_player = MainPlayerController.Instance.GetChar();
        if (m_player == null)
        {
            return;
        }
        // lastMove keeps the previous frame's state, so StopMove is sent once, on the frame the
        // joystick returns to zero, and not on every idle frame.
        bool lastMove = isMoving;
        Vector3 offset = moveOffsetUpdate();
        if (isMoving)
        {
            MainPlayerController.Instance.Move(offset);
        }
        else if (lastMove)
        {
            MainPlayerController.Instance.StopMove();
        }
    }

    /// <summary>
    /// Reads the joystick and maps its 2D output onto the ground plane: y becomes z and y is
    /// cleared, so (0.5, 1, 0) becomes (0.5, 0, 1). isMoving is reset first and set again only for
    /// a non-zero reading.
    /// </summary>
    private Vector3 moveOffsetUpdate()
    {
        isMoving = false;
        if (m_joyStick != null)
        {
            moveOffset = m_joyStick.DoUpdate();
            if (moveOffset != Vector3.zero)
            {
                moveOffset.z = moveOffset.y;
                moveOffset.y = 0;
                isMoving = true;
                return moveOffset;
            }
        }
        // Without a joystick this returns the previous moveOffset, but isMoving stays false, so
        // PlayUpdate does not move with it.
        return moveOffset;
    }

    public void OnUpdate()
    {
        if (GfxEditorEntry.Instance != null)
        {
            return;
        }
        if (MainPlayerController.Instance.GetChar() == null)
        {
            return;
        }
        // test selects the keyboard path; when it is false, only the joystick is read.
        if (test == false)
        {
            PlayUpdate();
        }
        else
        {
            OnChangeModel();
            UpdateList();
        }
    }

    public void OnChangeModel()
    {
        // Ctrl+M toggles between MMO and DEFAULE, and Ctrl+C below toggles between SIGHT and
        // DEFAULE. Pressing one while in the other mode switches straight to it through Init,
        // without Cancel.
        if (Input.GetKeyDown(KeyCode.M))
        {
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                if (state != CameraState.MMO)
                {
                    state = CameraState.MMO;
                    CSightCamera.Single.Init(state);
                }
                else
                {
                    state = CameraState.DEFAULE;
                    CSightCamera.Single.Cancel();
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.C))
        {
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                if (state != CameraState.SIGHT)
                {
                    state = CameraState.SIGHT;
                    CSightCamera.Single.Init(state);
                }
                else
                {
                    state = CameraState.DEFAULE;
                    CSightCamera.Single.Cancel();
                }
            }
        }
    }

    public void UpdateList()
    {
        // Unlike moveOffsetUpdate, this does not clear isMoving. It carries over from the last
        // frame, which lets the stop check below fire on the first idle frame.
        if (m_joyStick != null)
        {
            moveOffset = m_joyStick.DoUpdate();
            if (moveOffset != Vector3.zero)
            {
                moveOffset.z = moveOffset.y;
                moveOffset.y = 0;
                isMoving = true;
                MainPlayerController.Instance.Move(moveOffset);
            }
        }
        // Runs the handlers of the keys down in this camera state. The WASD handlers set offsetMove
        // (built afresh each frame) and isMoving; it is sent as a second Move after the joystick's.
        offsetMove = Vector3.zero;
        foreach (string key in StateList[state])
        {
            if (IsKeyOn(key))
            {
                stateEvent[key]();
            }
        }
        if (isMoving && offsetMove != Vector3.zero)
        {
            MainPlayerController.Instance.Move(offsetMove);
        }
        // If the last frame moved and neither the joystick nor the keys give an offset now,
        // StopMove is sent once and isMoving is cleared, so later idle frames skip this branch.
        if (isMoving && moveOffset == Vector3.zero && offsetMove == Vector3.zero)
        {
            stateEvent["Stop"]();
            isMoving = false;
        }
    }

    /// <summary>
    /// Runs once from the constructor. stateEvent is cleared first but StateList is not, so a
    /// second call would throw on StateList.Add for a state already present.
    /// </summary>
    private void DefauleOn()
    {
        stateEvent.Clear();
        stateEvent.Add("C+U", delegate ()
        {
            Debug.Log("C+U   ");
            // The UI camera is found by scene path on first use and then cached in uiCamera.
            uiCamera = uiCamera == null ? GameObject.Find("UI Root(Clone)/Camera").GetComponent<Camera>() : uiCamera;
            // The new UI layer state is the opposite of the UI camera's enabled flag. It is sent
            // to the main camera in DEFAULE and to CSightCamera in the other states.
            if (state == CameraState.DEFAULE)
            {
                CMainCamera.instance.UILayer(!uiCamera.enabled);
            }
            else
            {
                CSightCamera.Single.UILayer(!uiCamera.enabled);
            }
        });
        stateEvent.Add("Shift", delegate ()
        {
            LuaFramework.Util.CallLuaMethod("MainPanel", "changeStandState");
        });
        stateEvent.Add("J", delegate ()
        {
            LuaFramework.Util.CallLuaMethod("MainPanel", "attackClick");
        });
        stateEvent.Add("K", delegate ()
        {
            LuaFramework.Util.CallLuaMethod("MainPanel", "CutTree");
        });
        stateEvent.Add("F", delegate ()
        {
            LuaFramework.Util.CallLuaMethod("MainPanel", "CutTree");
        });
        stateEvent.Add("X", delegate ()
        {
            LuaFramework.Util.CallLuaMethod("MainPanel", "changeWeapon");
        });
        stateEvent.Add("Q", delegate ()
        {
            Vector3 offset = Vector3.zero;
            offset.y = 1;
            CSightCamera.Single.MoveCameraHigt(offset);
        });
        stateEvent.Add("E", delegate ()
        {
            Vector3 offset = Vector3.zero;
            offset.y = -1;
            CSightCamera.Single.MoveCameraHigt(offset);
        });
        stateEvent.Add("R", delegate ()
        {
            CSightCamera.Single.Reset();
        });
        stateEvent.Add("L", delegate ()
        {
            LuaFramework.Util.CallLuaMethod("MainPanel", "SkillCD");
        });

        stateEvent.Add("RightM", delegate ()
        {
            float xDegree = Input.GetAxis("Mouse X");
            float yDegree = Input.GetAxis("Mouse Y");
            // Mouse Y drives the x rotation with its sign inverted, and mouse X drives the y
            // rotation.
            CSightCamera.Single.Rotate(new Vector3(yDegree * -1, xDegree, 0));
        });
        stateEvent.Add("ScrollWheelM", delegate ()
        {
            Vector3 offset = Vector3.zero;
            // Only the wheel's sign matters: any upward scroll sends z 100, any downward scroll
            // sends -100.
            if (Input.GetAxis("Mouse ScrollWheel") > 0)
            {
                offset.z = 100;
            }
            else if (Input.GetAxis("Mouse ScrollWheel") < 0)
            {
                offset.z = -100;
            }
            CSightCamera.Single.Height(offset);
        });
        // Upper-case W/A/S/D move the character through offsetMove. Each sets only one axis;
        // UpdateList clears offsetMove before running them.
        stateEvent.Add("W", delegate ()
        {
            offsetMove.z = 100;
            isMoving = true;
            // In MMO, each held movement key also passes the character to
            // CSightCamera.Single.OnLastUpdata every frame.
            if (state == CameraState.MMO)
            {
                CSightCamera.Single.OnLastUpdata(MainPlayerController.Instance.GetChar());
            }
        });
        stateEvent.Add("A", delegate ()
        {
            offsetMove.x = -100;
            isMoving = true;
            if (state == CameraState.MMO)
            {
                CSightCamera.Single.OnLastUpdata(MainPlayerController.Instance.GetChar());
            }
        });
        stateEvent.Add("S", delegate ()
        {
            offsetMove.z = -100;
            isMoving = true;
            if (state == CameraState.MMO)
            {
                CSightCamera.Single.OnLastUpdata(MainPlayerController.Instance.GetChar());
            }
        });
        stateEvent.Add("D", delegate ()
        {
            offsetMove.x = 100;
            isMoving = true;
            if (state == CameraState.MMO)
            {
                CSightCamera.Single.OnLastUpdata(MainPlayerController.Instance.GetChar());
            }
        });
        // IsKeyOn never reports Stop as on; UpdateList calls it directly on release.
        stateEvent.Add("Stop", delegate ()
        {
            MainPlayerController.Instance.StopMove();
        });

        // Lower-case w/a/s/d move the sight camera instead of the character, and IsKeyOn tests
        // them with the same held W/A/S/D keys. They appear only in the SIGHT list, where Stop and
        // upper-case W/A/S/D are absent.
        stateEvent.Add("w", delegate ()
        {
            Vector3 offset = Vector3.zero;
            offset.z = 100;
            CSightCamera.Single.Move(offset);
        });
        stateEvent.Add("a", delegate ()
        {
            Vector3 offset = Vector3.zero;
            offset.x = -100;
            CSightCamera.Single.Move(offset);
        });
        stateEvent.Add("s", delegate ()
        {
            Vector3 offset = Vector3.zero;
            offset.z = -100;
            CSightCamera.Single.Move(offset);
        });
        stateEvent.Add("d", delegate ()
        {
            Vector3 offset = Vector3.zero;
            offset.x = 100;
            CSightCamera.Single.Move(offset);
        });
        // K and L are active only in DEFAULE; Q, E, R, ScrollWheelM and RightM only in MMO and
        // SIGHT. Because of list order, W and S held together give z -100 (S runs last), and W
        // with D gives (100, 0, 100).
        StateList.Add(CameraState.DEFAULE, new List<string>() { "Stop", "W", "A", "S", "D", "C+U", "Shift", "J", "K", "F", "L", "X" });
        StateList.Add(CameraState.MMO, new List<string>() { "Stop", "W", "A", "S", "D", "C+U", "Shift", "J", "F", "X", "Q", "E", "R", "ScrollWheelM", "RightM" });
        StateList.Add(CameraState.SIGHT, new List<string>() { "w", "a", "s", "d", "C+U", "Shift", "J", "F", "X", "Q", "E", "R", "ScrollWheelM", "RightM" });
    }

    /// <summary>
    /// Whether the input a stateEvent key names is on this frame: W/A/S/D (either case) while held,
    /// the other keys once a press. "Stop" is sent by UpdateList itself.
    /// </summary>
    private static bool IsKeyOn(string key)
    {
        switch (key)
        {
            case "Stop":
                return false;
            case "C+U":
                return (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) && Input.GetKeyDown(KeyCode.U);
            case "Shift":
                return Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift);
            case "RightM":
                return Input.GetMouseButton(1);
            case "ScrollWheelM":
                return Input.GetAxis("Mouse ScrollWheel") != 0;
        }
        // Other names are upper-cased and parsed as KeyCode, so "w" and "W" both read KeyCode.W.
        // Enum.Parse throws for a name that is not a KeyCode member, so a new key name needs a
        // case above or must be a KeyCode name. The WASD check is a substring test, met here only
        // by the single letters W, A, S and D.
        KeyCode code = (KeyCode)System.Enum.Parse(typeof(KeyCode), key.ToUpper());
        return "WASD".Contains(key.ToUpper()) ? Input.GetKey(code) : Input.GetKeyDown(code);
    }
}
