/*
 * Tests the yaw-only SmoothRotater, the MapCamera that follows a target and eases its field of
 * view, the SightUnAim layer setter, and the game start driven by Program.Main. The rotater is
 * stepped by hand through OnUpdate. The camera and component tests run single player-loop frames
 * of 0.05 seconds and quit the loop at the end. The start test runs the host's own frames first,
 * then a separately started game.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Issue 2: smooth rotation, the map camera, the sight-unaim layer and the start on the host's frames.
public class SceneTests
{
    [Fact]
    public void RotaterEasesTowardsYawOnlyTarget()
    {
        var r = new SmoothRotater();
        // The target keeps only the horizontal part of (1,1,0), so the pitch is 0 and the yaw 90.
        Quaternion to = r.LookAt(new Vector3(1, 1, 0), 5f);
        Assert.Equal(0f, to.eulerAngles.x, 3);
        Assert.Equal(90f, to.eulerAngles.y, 3);
        Quaternion q = Quaternion.identity;
        q = r.OnUpdate(q, 0.02f);
        // The first step covers rate times time of the angle: 5 × 0.02 = 0.1 of 90 gives 9.
        Assert.Equal(9f, q.eulerAngles.y, 1);
        int steps = 1;
        while (r.isRotating && steps < 100)
        {
            q = r.OnUpdate(q, 0.02f);
            steps++;
        }
        Assert.False(r.isRotating);
        // More than 20 steps, against the 10 that a steady 9 a step would need, show the turn
        // slowing near the end; it still lands exactly on the target and stops.
        Assert.True(steps > 20);
        Assert.Equal(to, q);
        // Once stopped, OnUpdate returns the rotation unchanged.
        Assert.Equal(q, r.OnUpdate(q, 0.02f));
    }

    [Fact]
    public void RotaterTurnsToAngleStopsAndSnapsInstantly()
    {
        var r = new SmoothRotater();
        Quaternion start = Quaternion.Euler(0, 350, 0);
        // TurnTo returns the yaw target at once and starts turning.
        Assert.Equal(30f, r.TurnTo(30f, 1f).eulerAngles.y, 3);
        Assert.True(r.isRotating);
        Quaternion q = r.OnUpdate(start, 0.5f);
        Assert.Equal(10f, q.eulerAngles.y, 1);   // half of the short way through 0
        r.Stop();
        // Stop ends the turn, so the next update leaves q alone.
        Assert.Equal(q, r.OnUpdate(q, 0.5f));

        r.TurnTo(Quaternion.Euler(0, 45, 0), 100f);
        // Rate 100 × 0.1 is well past the whole turn, so one step from 350 lands on 45.
        Assert.Equal(45f, r.OnUpdate(start, 0.1f).eulerAngles.y, 3);
        // Within the threshold across 0/360 the turn is done.
        r.TurnTo(0f, 1f);
        Assert.Equal(Quaternion.Euler(0, 0, 0), r.OnUpdate(Quaternion.Euler(0, 359.5f, 0), 0.1f));
        Assert.False(r.isRotating);
        // The Immidite calls return the final rotation without starting a turn.
        Assert.Equal(Quaternion.Euler(0, 60, 0), r.TurnToImmidite(60f));
        Assert.False(r.isRotating);
        // (0,-3,-1) points down and back; its horizontal part (0,0,-1) gives yaw 180.
        Assert.Equal(180f, r.LookAtImmidite(new Vector3(0, -3, -1)).eulerAngles.y, 2);
        Assert.False(r.isRotating);
    }

    static MapCamera MakeMapCamera(GameObject target)
    {
        var go = new GameObject("MapCamera");
        // A field of view of 20 starts away from both the normal 12 and the concentrated 8, so
        // easing shows in the first frame.
        go.AddComponent<Camera>().fieldOfView = 20f;
        var mc = go.AddComponent<MapCamera>();
        // The camera sits at the target plus this offset.
        mc.baseOffset = new Vector3(0, 10, -2);
        mc.target = target;
        return mc;
    }

    [Fact]
    public void MapCameraFollowsTargetAndEasesFieldOfView()
    {
        var target = new GameObject("player");
        target.transform.position = new Vector3(5, 0, 5);
        var mc = MakeMapCamera(target);
        // The most recently created MapCamera becomes the instance.
        Assert.Same(mc, MapCamera.instance);
        PlayerLoop.RunFrame(0.05f);
        // With lerpFlag off, the camera jumps straight to (5,0,5) plus (0,10,-2), which is
        // (5,10,3).
        Assert.Equal(new Vector3(5, 10, 3), mc.transform.position);
        Assert.Equal(16f, mc.cmr.fieldOfView, 3);   // halfway (rate 10 * 0.05) to the normal 12

        mc.Concentrate(true);
        PlayerLoop.RunFrame(0.05f);
        Assert.Equal(12f, mc.cmr.fieldOfView, 3);   // halfway to the concentrated 8

        mc.lerpFlag = true;
        target.transform.position = new Vector3(15, 0, 5);
        PlayerLoop.RunFrame(0.05f);
        // With lerpFlag on, the position eases by the same half step, from x 5 halfway to 15.
        Assert.Equal(new Vector3(10, 10, 3), mc.transform.position);
        PlayerLoop.Quit();
    }

    [Fact]
    public void MapCameraCustomFieldOfViewJumpLockAndLostTarget()
    {
        var target = new GameObject("player");
        var mc = MakeMapCamera(target);
        mc.SetFieldOfView(30f, 100f);
        mc.Concentrate(true);
        PlayerLoop.RunFrame(0.05f);
        // The custom 30 wins over concentration, and its rate of 100 × 0.05 reaches it in one
        // frame.
        Assert.Equal(30f, mc.cmr.fieldOfView, 3);
        mc.Concentrate(false);                       // drops the custom value
        PlayerLoop.RunFrame(0.05f);
        // The rate of 100 stays after the custom value is dropped, so 30 goes to 12, and then to
        // 8, each in one frame.
        Assert.Equal(12f, mc.cmr.fieldOfView, 3);
        mc.Concentrate(true);
        PlayerLoop.RunFrame(0.05f);
        Assert.Equal(8f, mc.cmr.fieldOfView, 3);

        mc.changeFOV = false;
        mc.Concentrate(false);
        // With changeFOV off, this Concentrate(false) leaves the field of view at 8.
        mc.setTargetPosNow(new Vector3(100, 0, 0));
        Assert.True(mc.lerpFlag);
        // setTargetPosNow jumps to the point plus the offset at once and turns lerpFlag on.
        Assert.Equal(new Vector3(100, 10, -2), mc.transform.position);
        mc.bLockPos = true;
        target.transform.position = Vector3.zero;
        PlayerLoop.RunFrame(0.05f);
        // bLockPos keeps the camera in place even though the target moved.
        Assert.Equal(new Vector3(100, 10, -2), mc.transform.position);
        Assert.Equal(8f, mc.cmr.fieldOfView, 3);

        mc.bLockPos = false;
        Object.Destroy(target);
        PlayerLoop.RunFrame(0.05f);
        PlayerLoop.RunFrame(0.05f);
        Assert.Equal("help", mc.target.name);       // a placeholder at the origin is followed
        // With lerp on, x halves towards the placeholder at the origin each frame: 100, then 50,
        // then 25.
        Assert.Equal(new Vector3(25, 10, -2), mc.transform.position);
        PlayerLoop.Quit();
    }

    [Fact]
    public void SightUnAimSetsLayerOnTreeWhenEnabled()
    {
        var unit = new GameObject("unit");
        var child = new GameObject("child");
        child.transform.SetParent(unit.transform);
        var leaf = new GameObject("leaf");
        leaf.transform.SetParent(child.transform);
        unit.SetActive(false);
        var sight = unit.AddComponent<SightUnAim>();
        // Added to an inactive object, the component changes nothing yet.
        Assert.Equal(0, leaf.layer);
        unit.SetActive(true);
        int layer = (int)UILayer.SightUnAim;
        // Activation sets the layer on the object and every descendant.
        Assert.True(unit.layer == layer && child.layer == layer && leaf.layer == layer);
        leaf.layer = 0;
        sight.enabled = false;
        sight.enabled = true;
        // Re-enabling applies the layer again to the whole tree.
        Assert.Equal(layer, leaf.layer);
        PlayerLoop.Quit();
    }

    [Fact]
    public void StartRunsGameEntryOnHostFrames()
    {
        string dir = Path.Combine(Path.GetTempPath(), "i2_start");
        Directory.CreateDirectory(dir);
        TestData.Cameras(dir);
        // Main takes the data folder and a frame count.
        Program.Main(new[] { dir, "3" });
        Assert.Equal(Path.GetFullPath(dir), Application.dataPath);
        CRuntime rt = GameEntry.Instance.Runtime;
        // Three host frames of 1/30 second give the lifetime, and the tick begin time is that much
        // after launch.
        Assert.Equal(3 / 30f, rt.LifeTime, 4);
        Assert.Equal(rt.LaunchTime + 3 / 30f, rt.TickBeginTime, 3);
        Assert.True(GameEntry.Instance == null);     // the host ends the game after its frames

        var entry = TestData.Start();
        Assert.Same(entry, GameEntry.Instance);
        PlayerLoop.RunFrame();
        PlayerLoop.Pause(true);
        // Pausing alone leaves IsJustResumed false; unpausing sets it, and the next frame clears
        // it.
        Assert.False(entry.Runtime.IsJustResumed);
        PlayerLoop.Pause(false);
        Assert.True(entry.Runtime.IsJustResumed);
        // Right after a resume, the tick is not counted as expired.
        Assert.False(entry.Runtime.IsTickExpire());
        PlayerLoop.RunFrame();
        Assert.False(entry.Runtime.IsJustResumed);
        PlayerLoop.Quit();
    }
}
