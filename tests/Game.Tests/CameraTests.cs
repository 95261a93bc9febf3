/*
 * The first test lets TestData.Start build both cameras, then moves a player object and runs
 * frames to check each camera's follow position and field of view. The second test instantiates
 * the main camera prefab itself, calls Init, and drives OnLateUpdate directly to check the shake.
 * Dispose quits the player loop after each test.
 */
using System;
using FenreVio;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Issue 10: the main and mini-map cameras from their placeholders, ticked by the game's late update.
public class CameraTests : IDisposable
{
    public void Dispose()
    {
        PlayerLoop.Quit();
    }

    // What GameEngine.CreateMainCamera does with the placeholder.
    static T Create<T>(string path) where T : Component
    {
        GameObject go = Object.Instantiate(Resources.Load<GameObject>(path));
        Object.DontDestroyOnLoad(go);
        return go.GetComponent<T>();
    }

    [Fact]
    public void CamerasFollowTheirTargetFromTheLateTick()
    {
        TestData.Folder();
        TestData.Start();
        CMainCamera main = GameEngine.Instance.mainCamera;      // the start made both cameras
        CMiniMapCamera mini = GameEngine.Instance.miniMapCamera;
        Assert.Same(main, CMainCamera.instance);
        Assert.Same(mini, CMiniMapCamera.instance);
        Assert.Same(main.cmr, Camera.main);                     // its prefab tags it

        GameObject player = new GameObject("player");
        player.transform.position = new Vector3(10, 0, 10);
        // LookAtImmidiate places the camera at once, with no easing. From a player at (10, 0, 10),
        // the main camera sits 50 above and 50 back on z, and the mini-map camera sits 100
        // straight above.
        main.LookAtImmidiate(player);
        mini.LookAtImmidiate(player);
        Assert.Equal(new Vector3(10, 50, -40), main.transform.position);
        Assert.Equal(new Vector3(10, 100, 10), mini.transform.position);
        Assert.Equal(0f, main.GetCameraRotation().eulerAngles.x, 3);

        player.transform.position = new Vector3(20, 0, 10);
        PlayerLoop.RunFrame(0.05f);
        Assert.Equal(new Vector3(15, 50, -40), main.transform.position);   // half way (10 * 0.05)
        Assert.Equal(new Vector3(20, 100, 10), mini.transform.position);
        Assert.Equal(36f, main.cmr.fieldOfView, 3);                          // half way from 60 to 12

        // The concentrated field of view of 30 is reached within one 0.05 s frame.
        // Concentrate(false) then resets m_ConcentratedFieldOfView to 0.
        main.SetFieldOfView(30f, 100f);
        main.Concentrate(true);
        PlayerLoop.RunFrame(0.05f);
        Assert.Equal(30f, main.cmr.fieldOfView, 3);
        main.Concentrate(false);
        Assert.Equal(0f, main.m_ConcentratedFieldOfView);

        // The cutscene turns the script off: its camera goes off with it.
        main.enabled = false;
        Assert.False(main.cmr.enabled);
        main.enabled = true;
        Assert.True(main.cmr.enabled);
    }

    [Fact]
    public void ShakeStaysWithinItsAmountAndDiesDown()
    {
        TestData.Folder();
        CMainCamera main = Create<CMainCamera>("other/MainCamera");
        main.Init();
        GameObject player = new GameObject("player");
        main.LookAtImmidiate(player);
        Vector3 rest = main.transform.position;
        // After one 0.05 s tick, the offset from rest is above 0 and at most 0.5. After three
        // ticks (0.15 s, longer than the 0.1 passed first), the camera is back exactly at rest.
        main.SetCameraShakeParam(0.1f, 0.5f, 1f);
        main.OnLateUpdate(0.05f);
        float d = (main.transform.position - rest).magnitude;
        Assert.True(d > 0f && d <= 0.5f);
        main.OnLateUpdate(0.05f);
        main.OnLateUpdate(0.05f);
        Assert.Equal(rest, main.transform.position);
    }
}
