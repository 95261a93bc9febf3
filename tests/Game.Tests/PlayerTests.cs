/*
 * Tests the main player controller, joystick and test-mode keyboard input, the sight camera,
 * camera shake and field of view, and the cutscene camera in a started game. The game's Main.lua
 * only logs movement, stop and attack calls into Log. The constructor writes a data folder
 * containing the Lua, a hero prefab, an ambience clip and an 8 × 4 map with a blocked column at x
 * = 4. It also copies the default models, starts the game and clears the controller's cached Lua
 * functions. Dispose releases every key and axis, destroys the player, resets the character and
 * stops the game.
 */
using System;
using System.IO;
using System.Reflection;
using FenreVio;
using LuaInterface;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// Issue 10: the main player, its movement and input, the test-mode cameras, camera effects and the cutscene camera.
public class PlayerTests : IDisposable
{
    /// <summary>
    /// MoveOffset logs the direction to two decimals and the speed with %g, so speeds read 0.25, 1
    /// or 10000.
    /// </summary>
    const string MainLua = @"
Log = {}
function Main() end
local function add(s) Log[#Log + 1] = s end
MainPlayer = {}
function MainPlayer.MoveOffset(d, speed) add(string.format('move %.2f %.2f %.2f %g', d.x, d.y, d.z, speed)) end
function MainPlayer.MoveStop() add('stop') end
MainPanel = {}
function MainPanel.attackClick() add('attack') end
function ClearLog() Log = {} end
R = {}
function InitPlayer() MainPlayerController.Instance:Init(7, {x = 2, y = 0, z = 3}) end
function CreateHero() R.p = MainPlayerController.Instance:CreateByLogic(9, 'hero', {x = 5, y = 0, z = 1}, 90, 2, 'idle') end
function CreateNone() MainPlayerController.Instance:CreateByLogic(3, 'models/none', {x = 0, y = 0, z = 0}, 0, 2, nil) end
function CameraFx() local m = MainPlayerController.Instance m:SetCameraShakeParam(1, 0.5, 2) m:ChangeCameraViewField(30, 100) end
function NoConcentrate() MainPlayerController.Instance:ChangeCameraViewField(false) end
function Cutscene(step)
    local cm = Singleton_FenreVio_C3DCutsceneManager.instance
    if step == 1 then cm:Play()
    elseif step == 2 then cm:SetCutsceneCameraTarget() cm:CameraSmootMove({x = 0, y = 0, z = 0}, {x = 10, y = 0, z = 0}, 1) cm:CameraFov(40)
    else cm:Stop() end
    R.cm, R.playing = cm, cm.IsPlaying
end
";
    readonly LuaState m_lua;
    /// <summary>
    /// The controller is a process-wide instance, so its state carries across tests unless reset
    /// here and in Dispose.
    /// </summary>
    readonly MainPlayerController m_mpc = MainPlayerController.Instance;

    public PlayerTests()
    {
        // The arguments are path and content pairs.
        TestData.Folder("Lua/Main.lua", MainLua,
            "Resources/hero.prefab", "",
            "Resources/amb.ogg", "100",
            "maps/1.txt", "8 4\n....#...\n....#...\n....#...\n....#...\n");
        // The default models are the shipped data's.
        string models = Path.Combine(AppContext.BaseDirectory, "../../../../../data/Resources/models/defaultmodel");
        // The path climbs from the build output to the repository's data folder.
        foreach (string f in Directory.GetFiles(models))
            TestData.Write(Path.Combine(Application.dataPath, "Resources/models/defaultmodel", Path.GetFileName(f)), File.ReadAllText(f));
        TestData.Start();
        m_lua = LuaClient.Instance.Lua;
        TestData.Grid();
        // The controller keeps the Lua functions it first fetched, and each test has a Lua state of its own.
        foreach (string f in new[] { "_luaMovFunction", "_luaStopFunction" })
            typeof(MainPlayerController).GetField(f, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(m_mpc, null);
    }

    public void Dispose()
    {
        // Keys and axes are static, so one that is still held would act in the next test.
        foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
            Input.SetKey(k, false);
        Input.SetAxis("Mouse X", 0);
        Input.SetAxis("Mouse ScrollWheel", 0);
        m_mpc.Destory();
        m_mpc.GetChar().reset();                                   // the player is a process-wide singleton
        TestData.Stop();
    }

    /// <summary>
    /// Reads Lua's array from 1 until nil and joins the entries with '|'. It then clears the log,
    /// so each call returns only entries made since the previous call.
    /// </summary>
    string Log()
    {
        LuaTable t = m_lua.GetTable("Log");
        string s = "";
        for (int i = 1; t[i] != null; i++)
            s += (i > 1 ? "|" : "") + t[i];
        Call("ClearLog");
        return s;
    }

    void Call(string f)
    {
        m_lua.GetFunction(f).Call();
    }

    /// <summary>
    /// Ctrl is set on every press, so a plain press also releases it.
    /// </summary>
    static void Press(KeyCode k, bool ctrl = false)
    {
        Input.SetKey(KeyCode.LeftControl, ctrl);
        Input.SetKey(k, true);
    }

    [Fact]
    public void MainPlayerIsCreatedKeptAcrossScenesTickedAndDestroyed()
    {
        // The player gets the default model at (2, 0, 3) and becomes the camera target.
        Call("InitPlayer");
        GameObject go = m_mpc.GetChar().gameObject;
        Assert.Equal("default_empty(Clone)", go.name);
        Assert.Equal("Player", go.tag);
        Assert.Equal(new Vector3(2, 0, 3), go.transform.position);
        Assert.Same(go, CMainCamera.instance.target);
        Call("CreateNone");                                        // a missing prefab gets its default
        Assert.Equal("default_char(Clone)", m_mpc.GetChar().gameObject.name);

        // The new character replaces the first one and carries logic id 9 and a yaw of 90°.
        Call("CreateHero");
        C3DCharacter c = m_mpc.GetChar();
        Assert.Same(c, m_lua.GetTable("R")["p"]);
        Assert.Equal(9L, c.m_logicID);
        Assert.Equal("hero", c._prefabName);
        Assert.Equal(90f, c.gameObject.transform.rotation.eulerAngles.y, 2);
        Assert.False(go == c.gameObject);

        // Two frames after the scene load, the character survives and the listener sits on it. The
        // camera is at (5, 0, 1) + (0, 50, −50) = (5, 50, −49).
        SceneManager.LoadScene("field", LoadSceneMode.Single);
        PlayerLoop.RunFrame(0.05f);
        PlayerLoop.RunFrame(0.05f);
        Assert.True(c.gameObject != null);
        Assert.Equal(c.Position, Object.FindObjectOfType<AudioListener>().transform.position);
        Assert.Equal(new Vector3(5, 50, -49), CMainCamera.instance.transform.position);

        m_mpc.Destory();
        m_mpc.GetChar().reset();                                   // the player is a process-wide singleton
        Assert.Null(c.gameObject);
    }

    [Fact]
    public void JoystickMovesThePlayerRelativeToTheCameraAndStopsOnce()
    {
        // With the camera turned 90° in yaw, pushing the thumb up moves the player along world +x.
        m_mpc.Init(1, Vector3.zero);
        GameObject thumb = new GameObject("thumb");
        Inputer.Instance.m_joyStick = thumb.AddComponent<JoyStickDragObject>();
        CMainCamera.instance.transform.rotation = Quaternion.Euler(45, 90, 0);
        thumb.transform.localPosition = new Vector3(0, 50, 0);
        PlayerLoop.RunFrame();
        thumb.transform.localPosition = new Vector3(0, 300, 0);   // held beyond the rim
        PlayerLoop.RunFrame();
        // The thumb is pulled back to the rim at 100. Half the rim gave speed 0.25, and the rim
        // gives 1.
        Assert.Equal(new Vector3(0, 100, 0), thumb.transform.localPosition);
        thumb.transform.localPosition = Vector3.zero;
        // Two frames at rest log only one stop.
        PlayerLoop.RunFrame();
        PlayerLoop.RunFrame();
        Assert.Equal("move 1.00 0.00 0.00 0.25|move 1.00 0.00 0.00 1|stop", Log());
    }

    [Fact]
    public void MoveDestinationStopsAtWallsAndSlidesAlongThem()
    {
        // Map 1 blocks x 4–5 on every row.
        Assert.True(CGamePathFinder.InitMapDataPool());
        Assert.True(CGamePathFinder.LoadMapData(1));
        Vector3 diag = new Vector3(1, 0, 1).normalized;
        Assert.True(m_mpc.IsDirectionFit(diag, Vector3.right));
        Assert.False(m_mpc.IsDirectionFit(Vector3.forward, Vector3.right));

        m_mpc.Init(1, new Vector3(1.5f, 0, 0.5f));
        // The move goes from (1.5, 0, 0.5) along the direction by the product of the two numbers:
        // 2 × 1 gives z 2.5, and 2 × 0.5 gives z 1.5.
        Assert.Equal(new Vector3(1.5f, 0, 2.5f), m_mpc.GetMoveDest(Vector3.forward, 2f, 1f));
        Assert.Equal(new Vector3(1.5f, 0, 1.5f), m_mpc.GetMoveDest(Vector3.forward, 2f, 0.5f));
        // Unclipped, the move would reach x ≈ 1.5 + 2.83, past the wall. The stop stays on the
        // diagonal, with equal dx and dz.
        Vector3 stop = m_mpc.GetMoveDest(diag, 4f, 1f);            // clipped at the wall
        Assert.InRange(stop.x, 3.9f, 4f);
        Assert.Equal(stop.x - 1.5f, stop.z - 0.5f, 2);

        m_mpc.Init(1, new Vector3(3.999f, 0, 0.5f));                // against the wall: slides along z
        // The whole length 2 goes into z (0.5 → 2.5), not the diagonal's 1.41.
        Vector3 slide = m_mpc.GetMoveDest(diag, 2f, 1f);
        Assert.Equal(3.999f, slide.x, 3);
        Assert.Equal(2.5f, slide.z, 2);
        CGamePathFinder.Release();
    }

    [Fact]
    public void TestModeKeysDriveThePlayerTheSightCameraAndThePanel()
    {
        m_mpc.Init(1, Vector3.zero);
        PlayerLoop.RunFrame(0.1f);
        GameObject ui = new GameObject("UI Root(Clone)");
        new GameObject("Camera").AddComponent<Camera>().transform.SetParent(ui.transform);
        Inputer inp = Inputer.Instance;
        Camera mainCam = CMainCamera.instance.cmr;

        // The key is released between the two presses, so each press toggles the UI camera once.
        Press(KeyCode.U, true);                                     // Ctrl+U hides and shows the UI
        inp.UpdateList();
        Assert.False(GameObject.Find("UI Root(Clone)/Camera").GetComponent<Camera>().enabled);
        Input.SetKey(KeyCode.U, false);
        inp.UpdateList();
        Press(KeyCode.U, true);
        inp.UpdateList();
        Assert.True(GameObject.Find("UI Root(Clone)/Camera").GetComponent<Camera>().enabled);
        Input.SetKey(KeyCode.U, false);

        // MMO mode makes a SightCamera and turns the main camera off.
        Press(KeyCode.M, true);                                     // Ctrl+M: MMO
        inp.OnChangeModel();
        Input.SetKey(KeyCode.M, false);
        Transform sight = GameObject.Find("SightCamera").transform;
        Assert.False(mainCam.enabled);
        Vector3 start = sight.position;

        Press(KeyCode.W);
        inp.UpdateList();
        m_mpc.GetChar().gameObject.transform.position = new Vector3(1, 0, 0);
        inp.UpdateList();                                           // the camera follows the player
        Assert.Equal(start + new Vector3(1, 0, 0), sight.position);
        Input.SetKey(KeyCode.W, false);
        inp.UpdateList();
        inp.UpdateList();
        Press(KeyCode.J);
        inp.UpdateList();
        Input.SetKey(KeyCode.J, false);
        // W held over two updates logs two forward moves at speed 10000. Two updates after release
        // log one stop, and J logs an attack.
        Assert.Equal("move 0.00 0.00 1.00 10000|move 0.00 0.00 1.00 10000|stop|attack", Log());

        Press(KeyCode.Q);
        inp.UpdateList();
        Input.SetKey(KeyCode.Q, false);
        // Q raises the sight camera by 1 while it still follows the player at x = 1.
        Assert.Equal(start + new Vector3(1, 1, 0), sight.position);
        Input.SetKey(KeyCode.Mouse1, true);                          // right drag turns around the player
        Input.SetAxis("Mouse X", 90);
        inp.UpdateList();
        Input.SetKey(KeyCode.Mouse1, false);
        Assert.Equal(90f, sight.eulerAngles.y, 2);
        // The turn keeps the camera's distance to the player, now at (1, 0, 0), equal to the
        // distance it had before, which is |start + (0, 1, 0)|.
        Assert.Equal((start + new Vector3(0, 1, 0) - Vector3.zero).magnitude, (sight.position - new Vector3(1, 0, 0)).magnitude, 3);
        Press(KeyCode.R);
        inp.UpdateList();
        Input.SetKey(KeyCode.R, false);
        // R brings the camera back to its start position.
        Assert.Equal(start, sight.position);
        Input.SetAxis("Mouse ScrollWheel", 1);                     // a wheel step comes 1 closer
        inp.UpdateList();
        Input.SetAxis("Mouse ScrollWheel", 0);
        Assert.Equal(1f, (sight.position - start).magnitude, 3);

        Press(KeyCode.C, true);                                     // Ctrl+C: SIGHT, the same camera flies on its own
        inp.OnChangeModel();
        Input.SetKey(KeyCode.C, false);
        Vector3 before = sight.position;
        Press(KeyCode.W);
        inp.UpdateList();
        Input.SetKey(KeyCode.W, false);
        // In this mode, W moves the camera 10 units per second along z and sends no movement to
        // Lua.
        Assert.Equal(10f * Time.deltaTime, (sight.position - before).z, 3);
        Assert.Equal("", Log());

        Press(KeyCode.C, true);
        inp.OnChangeModel();
        Input.SetKey(KeyCode.C, false);
        // A second Ctrl+C ends the mode. After a frame the sight camera is gone and the main
        // camera is on again.
        PlayerLoop.RunFrame();
        Assert.Null(GameObject.Find("SightCamera"));
        Assert.True(mainCam.enabled);
    }

    [Fact]
    public void CameraShakeFieldOfViewAndConcentrateFromLua()
    {
        CMainCamera cam = CMainCamera.instance;
        // CameraFx sets the shake and calls ChangeCameraViewField(30, 100), which concentrates the
        // view at 30.
        Call("CameraFx");
        Assert.True(cam.m_Concentrated);
        Assert.Equal(30f, cam.m_ConcentratedFieldOfView);
        m_mpc.Init(1, Vector3.zero);
        Vector3 rest = cam.transform.position;
        PlayerLoop.RunFrame(0.05f);
        Assert.Equal(30f, cam.cmr.fieldOfView, 3);
        // After one 0.05 s frame, the field of view is 30 and the shake has moved the camera off
        // its rest point by less than 0.5.
        Assert.InRange((cam.transform.position - rest).magnitude, 0.0001f, 0.5f);
        Call("NoConcentrate");
        Assert.False(cam.m_Concentrated);
        // With concentration off, ten 0.05 s frames bring the camera back to rest.
        for (int i = 0; i < 10; i++)
            PlayerLoop.RunFrame(0.05f);
        Assert.Equal(rest, cam.transform.position);
    }

    [Fact]
    public void CutsceneTakesTheViewAndListenerThenGivesThemBack()
    {
        m_mpc.Init(1, new Vector3(3, 0, 3));
        AudioManager.Instance.PlayAmb("amb");
        C3DCutsceneManager cm = Singleton<C3DCutsceneManager>.instance;
        LuaFunction cutscene = m_lua.GetFunction("Cutscene");
        // Play turns off the main camera and stops the ambience, so AMBName is null.
        cutscene.Call(1);
        Assert.Same(cm, m_lua.GetTable("R")["cm"]);
        Assert.Equal(true, m_lua.GetTable("R")["playing"]);
        Assert.False(CMainCamera.instance.cmr.enabled);
        Assert.Null(AudioManager.Instance.AMBName);
        for (int i = 0; i < 3; i++)
        {
            PlayerLoop.RunFrame();
        }
        C3DCutsceneTargetObj target = C3DObjectManager.Instance.GetCutsceneTarget();
        // Step 2 makes the cutscene target the scene's target instead of the player. It then moves
        // from x 0 to x 10 over 1 s and sets the field of view to 40.
        cutscene.Call(2);
        Assert.True(target.SceneNode.isTarget);
        Assert.False(m_mpc.GetChar().SceneNode.isTarget);
        for (int i = 0; i < 5; i++)
        {
            PlayerLoop.RunFrame(0.1f);
        }
        // Five 0.1 s frames are half the move: x = 5. The audio listener follows the target.
        Assert.Equal(5f, target.gameObject.transform.position.x, 3);
        Assert.Equal(target.Position, Object.FindObjectOfType<AudioListener>().transform.position);
        Assert.Equal(40f, target.gameObject.GetComponent<Camera>().fieldOfView);

        // Stop gives back the main camera, the ambience and the player's target role. After a
        // frame, the listener is at the player's (3, 0, 3).
        cutscene.Call(3);
        Assert.Equal(false, m_lua.GetTable("R")["playing"]);
        Assert.True(CMainCamera.instance.cmr.enabled);
        Assert.Equal("amb", AudioManager.Instance.AMBName);
        Assert.True(m_mpc.GetChar().SceneNode.isTarget);
        PlayerLoop.RunFrame();
        Assert.Equal(new Vector3(3, 0, 3), Object.FindObjectOfType<AudioListener>().transform.position);
    }
}
