/*
 * Tests C3DObjectManager creating, finding, cloning and destroying entities, creation held back
 * while a scene loads, the scene grid showing and hiding objects around the target, the cutscene
 * camera, GfxManager effects, timer events, and audio and minimap bindings used from Lua. Each
 * test writes the Assets folder, starts the game with Main.lua and sets up the grid; Dispose stops
 * the game. Create calls only record an entity, and its game object is built during later frames,
 * so most checks run frames first.
 */
using System;
using System.Collections.Generic;
using FenreVio;
using FenreVio.AnimTimer;
using LuaInterface;
using UnityEngine;
using Xunit;

// Entities, the scene grid, effects, timed events and audio, on a data folder each test writes.
public class EntitiesTests : IDisposable
{
    LuaState m_lua;
    /// <summary>
    /// Field initializers run before the constructor body, so om is taken before TestData.Start
    /// runs.
    /// </summary>
    C3DObjectManager om = C3DObjectManager.Instance;

    /// <summary>
    /// AfterCreate keeps the created entity, OnTime counts hits on the skill table and OnKill
    /// copies the count, Sounds plays, mutes and stops audio while recording handles and names, and
    /// MiniMap sets and reads a binding; pcall stores in R.bad whether assigning a number to
    /// m_entity succeeded.
    /// </summary>
    const string MainLua = @"
R = {}
function Main() end
function AfterCreate(o) R.created = o end
function OnTime(t) t.hits = (t.hits or 0) + 1 end
function OnKill(t) R.killed = t.hits end
function Skill() return {} end
function Sounds(pos)
    local a = AudioManager.Instance
    R.h = a:Play3DSound('sound/hit', pos, 0.5)
    a:PlayBGM('sound/bgm')
    a:PlayAmb('sound/bgm', 0.5)
    a:PlayUISound('sound/hit')
    a.maxVolume = 0.5
    a.isMuteBGM = true
    a.isMuteSoundEffect = true
    R.playing, R.bgm, R.amb = a:is3DSoundPlaying(R.h), a.BGMName, a.AMBName
    a:StopBGM(true)
    R.bgmAfter, R.missing = a.BGMName, a:Play3DSound('sound/none', pos)
end
function StopSound() AudioManager.Instance:Stop3DSound(R.h) R.stopped = not AudioManager.Instance:is3DSoundPlaying(R.h) end
function MiniMap(e)
    local m = CObjMiniMapManager.New()
    m.m_entity = e
    m.m_miniMapType = 7
    R.entity, R.type = m.m_entity, m.m_miniMapType
    R.build, R.npc = CObjMiniMapManager.GetStatic(7), CObjMiniMapManager.GetStatic(2)
    R.bad = pcall(function() m.m_entity = 5 end)
end
";

    /// <summary>
    /// Path and contents alternate. The hero model is expected to give a "weapon" mount point and
    /// the spark effect a "Flame" particle child, as the tests below check.
    /// </summary>
    static readonly string[] Assets =
    {
        "Resources/models/hero.prefab", "Body/weapon:",
        "Resources/models/house.prefab", "",
        "Resources/models/defaultmodel/default_obj.prefab", "",
        "Resources/models/defaultmodel/default_com.prefab", "",
        "Resources/fx/spark.prefab", "FenreVio.FxSetting\nFlame: ParticleSystem",
        "Resources/sound/hit.ogg", "0.5",
        "Resources/sound/bgm.ogg", "100",
        "Lua/Main.lua", MainLua,
    };

    public EntitiesTests()
    {
        TestData.Folder(Assets);
        TestData.Start();
        m_lua = LuaClient.Instance.Lua;
        TestData.Grid();
    }

    public void Dispose()
    {
        TestData.Stop();
    }

    /// <summary>
    /// At the default 1/30 s, Frames(15) covers half a second.
    /// </summary>
    static void Frames(int n, float dt = 1f / 30f)
    {
        for (int i = 0; i < n; i++)
            PlayerLoop.RunFrame(dt);
    }

    /// <summary>
    /// Reads one field of the script's global table R.
    /// </summary>
    object R(string key)
    {
        return m_lua.GetTable("R")[key];
    }

    [Fact]
    public void EntitiesAreCreatedFoundClonedAndDestroyed()
    {
        LuaFunction after = m_lua.GetFunction("AfterCreate");
        // An id already in use returns the existing character instead of a new one; "models/lost"
        // has no asset, and the object built for it is default_obj.
        C3DCharacter c = om.CreateCharacter(1, (int)ObjectType.e_Monster, "models/hero", new Vector3(1, 0, 2), 90, true, 3);
        Assert.Same(c, om.CreateCharacter(1, (int)ObjectType.e_Monster, "models/house", Vector3.zero, 0, true, 0));
        C3DDynamicObject d = om.CreateDynamicObject(2, (int)ObjectType.e_dynamicObj, "models/lost", Vector3.zero, 0, true, after);
        C3DCampObject b = om.CreateBuilding(3, "models/house", Vector3.zero, 0, true, "House");
        C3DVehicle v = om.CreateVehicle(4, "models/house", Vector3.zero, 0, null, 7);
        C3DDynamicObject p = om.CreatePickupObj(5, "models/house", Vector3.zero, 0, true);
        C3DDynamicObject box = om.CreateDeadBox(6, "models/house", Vector3.zero, 0, true);
        C3DDynamicObject sub = om.CreateSubObject(7, "models/house", Vector3.zero, 0);
        // The object is not built yet; the frames below build it.
        Assert.Null(c.gameObject);
        Frames(5);

        Assert.Equal(new Vector3(1, 0, 2), c.gameObject.transform.position);
        Assert.Equal(90f, c.gameObject.transform.rotation.eulerAngles.y, 3);
        Assert.Equal("weapon", c.GetMountPoint("weapon", 0, true).gameObject.name);
        Assert.Equal("default_obj(Clone)", d.gameObject.name);
        // AfterCreate was passed as the callback and received the dynamic object.
        Assert.Same(d, R("created"));
        Assert.Equal("House", b.gameObject.name);
        Assert.Same(c, om.GetChar(1));
        Assert.Same(d, om.GetObj(2));
        Assert.Same(b, om.GetBuilding(3));
        Assert.Same(v, om.GetVehicle(4));
        Assert.Same(p, om.GetPickupObj(5));
        Assert.Same(box, om.GetDeadBox(6));
        Assert.Same(sub, om.GetSubObj(7));

        // Cloning under new id 10 copies the anim cluster id 3 and the position.
        Entity clone = om.Clone(10, c, true);
        Frames(4);
        Assert.Same(clone, om.GetChar(10));
        Assert.Equal(3, ((C3DCharacter)clone).m_animClusterID);
        Assert.Equal(c.Position, clone.gameObject.transform.position);

        GameObject go = c.gameObject;
        // Objects are destroyed by id and type, by kind and by reference; id 99 does not exist and
        // the call just returns. The old game object ends up inactive and the entity's gameObject
        // is cleared.
        om.DestoryObj(1, (int)ObjectType.e_Monster);
        om.DestroyBuildingObj(3);
        om.DestoryPickupObj(5);
        om.DestoryDeadBox(6);
        om.DestoryObj(v);
        om.DestoryObj(99, (int)ObjectType.e_Npc);
        Assert.Null(om.GetChar(1));
        Assert.Null(om.GetBuilding(3));
        Assert.Null(om.GetPickupObj(5));
        Assert.Null(om.GetDeadBox(6));
        Assert.Null(om.GetVehicle(4));
        Assert.Null(c.gameObject);
        Assert.False(go.activeSelf);
        // Creating id 11 hands back the destroyed instance c, with its cluster id reset to 0.
        Assert.Same(c, om.CreateCharacter(11, (int)ObjectType.e_Monster, "models/hero", Vector3.zero, 0, true, 0));
        Assert.Equal(0, c.m_animClusterID);
    }

    [Fact]
    public void CreationWaitsWhileASceneLoads()
    {
        // While a load is pending, needCache is set: the character waits without a game object
        // while the sub object is still built.
        GlobalEventDispatcher.Instance.dispatchEvent(GlobalEvents.e_LoadScene);
        C3DCharacter c = om.CreateCharacter(1, (int)ObjectType.e_Npc, "models/hero", Vector3.zero, 0, true, 0);
        C3DDynamicObject sub = om.CreateSubObject(2, "models/house", Vector3.zero, 0);
        Assert.True(om.needCache);
        Frames(4);
        Assert.Null(c.gameObject);
        Assert.NotNull(sub.gameObject);
        Assert.Same(c, om.GetChar(1));

        // When the load finishes, needCache clears and the waiting character is built.
        GlobalEventDispatcher.Instance.dispatchEvent(GlobalEvents.e_LoadSceneFinished);
        Frames(4);
        Assert.False(om.needCache);
        Assert.NotNull(c.gameObject);
    }

    [Fact]
    public void EntitiesShowAndHideAroundTheTarget()
    {
        // Near (x 5) and walker (x 8) are inside the area and far (x 50) is not; the sub object at
        // (90, 0, 90) is built anyway.
        C3DCampObject near = om.CreateBuilding(1, "models/house", new Vector3(5, 0, 0), 0, true, "near");
        C3DCampObject far = om.CreateBuilding(2, "models/house", new Vector3(50, 0, 0), 0, true, "far");
        C3DDynamicObject sub = om.CreateSubObject(3, "models/house", new Vector3(90, 0, 90), 0);
        C3DCharacter walker = om.CreateCharacter(4, (int)ObjectType.e_Npc, "models/hero", new Vector3(8, 0, 0), 0, true, 0);
        Frames(4);
        Assert.NotNull(near.gameObject);
        Assert.Null(far.gameObject);
        Assert.NotNull(sub.gameObject);

        VisiableEntiyListVisiter visiter = new VisiableEntiyListVisiter();
        visiter.MoveToHead();
        HashSet<Entity> seen = new HashSet<Entity>();
        while (visiter.MoveNext())
            seen.Add(visiter.Current);
        Assert.Equal(new HashSet<Entity> { near, sub, walker }, seen);
        Assert.Equal(3, visiter.Count);

        // The walker leaves the area on its own; then it becomes the target and takes the area along.
        walker.gameObject.transform.position = new Vector3(30, 0, 0);
        Frames(1);
        Assert.Null(walker.gameObject);
        // A hidden entity keeps its last position.
        Assert.Equal(new Vector3(30, 0, 0), walker.Position);
        walker.SetTarget(true);
        Frames(4);
        Assert.NotNull(walker.gameObject);
        // With the walker as target at x 48, far at x 50 comes into range and near at x 5 drops
        // out.
        walker.gameObject.transform.position = new Vector3(48, 0, 0);
        Frames(4);
        Assert.Null(near.gameObject);
        Assert.NotNull(far.gameObject);

        // A scene-load queue does not build an object that comes into range.
        GlobalEventDispatcher.Instance.dispatchEvent(GlobalEvents.e_LoadScene);
        // Moving the target back to the origin puts near in range, but during a load it is not
        // built.
        C3DSceneGrid.instance.SetTargetPosition(Vector3.zero);
        Frames(4);
        Assert.Null(near.gameObject);
        GlobalEventDispatcher.Instance.dispatchEvent(GlobalEvents.e_LoadSceneFinished);
    }

    [Fact]
    public void CutsceneCameraMovesTurnsZoomsAndTakesTheArea()
    {
        // Both smooth changes take 1 s; after 15 frames (0.5 s) they are half done, x at 30 of 60
        // and yaw at 45 of 90, while the field of view applies at once.
        C3DCampObject far = om.CreateBuilding(1, "models/house", new Vector3(50, 0, 0), 0, true, "far");
        C3DCutsceneTargetObj cam = om.CreateCutsceneTarget(0, Vector3.zero, 0, true, "CutsceneCamera");
        cam.SetTarget(true);
        cam.CameraSmootMove(new Vector3(60, 0, 0), 1f);
        cam.CameraSmootRotate(new Vector3(0, 90, 0), 1f);
        cam.CameraFov(30);
        Frames(15);
        Assert.Equal(30f, cam.Position.x, 0);
        Assert.Equal(45f, cam.gameObject.transform.eulerAngles.y, 0);
        Assert.Equal(30f, cam.gameObject.GetComponent<Camera>().fieldOfView);
        Frames(20);
        Assert.Equal(new Vector3(60, 0, 0), cam.Position);
        // After 20 more frames the move has finished; CameraMove and CameraRotate then add at
        // once, giving (60, 5, 0) and a yaw of 90 + 10 = 100.
        cam.CameraMove(new Vector3(0, 5, 0));
        cam.CameraRotate(new Vector3(0, 10, 0));
        Assert.Equal(new Vector3(60, 5, 0), cam.gameObject.transform.position);
        Assert.Equal(100f, cam.gameObject.transform.eulerAngles.y, 3);
        Frames(4);
        // As the target, the camera at x 60 brings far at x 50 into range.
        Assert.NotNull(far.gameObject);
        om.DestoryCutsceneObj();
        Assert.Null(cam.gameObject);
    }

    [Fact]
    public void EffectsPlayFollowFadeAndPause()
    {
        GfxManager gm = GfxManager.Instance;
        C3DCharacter c = om.CreateCharacter(1, (int)ObjectType.e_Npc, "models/hero", new Vector3(1, 0, 0), 0, true, 0);
        Frames(4);
        // The bound effect sits on the weapon mount with offset (0, 1, 0) and scale 2; the placed
        // one has no parent and stands at (3, 0, 3). The bound one is found at (1, 1, 0), the
        // character's position plus the offset.
        int bound = gm.PlayGfx("fx/spark", c.GetMountPoint("weapon", 0, true), new Vector3(0, 1, 0), Vector3.zero, 2f, 1f, true, true);
        int placed = gm.PlayGfx("fx/spark", null, new Vector3(3, 0, 3), Vector3.zero, 1f, 0.1f, false, true);
        Frames(3);
        GameObject[] fx = Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(FxSetting)), o => ((FxSetting)o).gameObject);
        GameObject b = Array.Find(fx, g => g.transform.position == new Vector3(1, 1, 0));
        Assert.NotNull(b);
        Assert.Contains(fx, g => g.transform.position == new Vector3(3, 0, 3));
        Assert.Equal(2f, b.transform.Find("Flame").localScale.x, 3);

        // One frame after the character moves, the bound effect has moved with it.
        c.gameObject.transform.position = new Vector3(4, 0, 0);
        Frames(1);
        Assert.Equal(new Vector3(4, 1, 0), b.transform.position);

        // With m_ceiling at 1 and effects playing, IsFull is true; the ceiling goes back to 100
        // before continuing.
        gm.m_ceiling = 1;
        Assert.True(gm.IsFull);
        gm.m_ceiling = 100;

        ParticleSystem flame = b.GetComponentInChildren<ParticleSystem>();
        // StopGfx halts the particles at once but leaves the object active; it is deactivated
        // within the next eight frames.
        gm.StopGfx(bound);
        Frames(1);
        Assert.False(flame.isPlaying);
        Assert.True(b.activeSelf);
        Frames(8);
        Assert.False(b.activeSelf);
        Assert.False(gm.IsFull);

        // During a load PlayGfx returns -1.
        GlobalEventDispatcher.Instance.dispatchEvent(GlobalEvents.e_LoadScene);
        Assert.Equal(-1, gm.PlayGfx("fx/spark", null, Vector3.zero, Vector3.zero, 1f, 1f, false, true));
        GlobalEventDispatcher.Instance.dispatchEvent(GlobalEvents.e_LoadSceneFinished);

        // Below the effect's own level the effect stays hidden.
        gm.fx_level = -1;
        gm.PlayGfx("fx/spark", null, new Vector3(7, 0, 7), Vector3.zero, 1f, 1f, false, true);
        gm.fx_level = 2;
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType(typeof(FxSetting)), o => ((FxSetting)o).transform.position == new Vector3(7, 0, 7));
    }

    [Fact]
    public void TimedEventsPlayEffectsSoundsAndLua()
    {
        C3DCharacter c = om.CreateCharacter(1, (int)ObjectType.e_Npc, "models/hero", new Vector3(1, 0, 0), 0, true, 0);
        Frames(4);
        TimerEventPool pool = TimerEventPool.Instance;
        // Skill returns a fresh table that the Lua timer event passes to OnTime and OnKill.
        LuaTable skill = m_lua.Invoke<int, int, int, int, LuaTable>("Skill", 0, 0, 0, 0);
        // Inside the one-second timer the effect is due at 0.1 s, the sound at 0.2 s and the Lua
        // call at 0.3 s.
        SfxTimerEvent sfx = pool.GetSfxTimerEvent(new OutLivedSoundParam { strFilePath = "sound/hit" }, 0.2f, c);
        List<TimerEvent> evts = pool.allocEvtList();
        evts.Add(pool.GetLuaSkillTimerEvent(m_lua.GetFunction("OnTime"), m_lua.GetFunction("OnKill"), skill, 0.3f));
        evts.Add(sfx);
        evts.Add(pool.GetGfxTimerEvent(new OutLivedGFXParam { strFilePath = "fx/spark", parentName = "weapon", length = 5 }, 0.1f, false, c));
        CGameTimerManager tm = CGameTimerManager.Instance;
        int id = tm.AllocTimer();
        tm.InitTimer(id, 1f, evts);
        // After four frames (about 0.13 s) the sound has no id yet; after seven (about 0.23 s) the
        // effect stands at the character and the sound plays; after ten (about 0.33 s) OnTime has
        // run once.
        Frames(4);
        Assert.Equal(-1, sfx.soundID);
        Frames(3);
        Assert.Equal(new Vector3(1, 0, 0), UnityEngine.Object.FindObjectOfType<FxSetting>().transform.position);
        Assert.True(AudioManager.Instance.is3DSoundPlaying(sfx.soundID));
        Assert.Null(skill["hits"]);
        Frames(3);
        Assert.Equal(1.0, skill["hits"]);

        // Stopping the timer runs OnKill, which copies the hit count 1, and stops the sound.
        tm.StopTimer(id);
        Assert.Equal(1.0, R("killed"));
        Assert.False(AudioManager.Instance.is3DSoundPlaying(sfx.soundID));
    }

    [Fact]
    public void ASoundEventKilledBeforeItsTimeStopsNoOtherSound()
    {
        // Sounds keep being played until a handle reaches the event's own id value, so a live
        // sound can carry the same number as the unplayed event.
        SfxTimerEvent sfx = TimerEventPool.Instance.GetSfxTimerEvent(new OutLivedSoundParam { strFilePath = "sound/hit" }, 1f, null);
        int h;
        do
            h = AudioManager.Instance.Play3DSound("sound/bgm", Vector3.zero);
        while (h < sfx.id);
        // Killing the event before it played leaves that sound playing.
        sfx.OnKilled();
        Assert.True(AudioManager.Instance.is3DSoundPlaying(h));
    }

    [Fact]
    public void AudioFromLua()
    {
        // The listener is bound to owner, and after a frame the AudioListener stands at owner's
        // position.
        GameObject owner = new GameObject("owner");
        owner.transform.position = new Vector3(2, 0, 2);
        AudioManager.Instance.SetLinster(owner);
        m_lua.GetFunction("Sounds").Call(new Vector3(1, 0, 1));
        Assert.Equal(true, R("playing"));
        Assert.Equal("sound/bgm", R("bgm"));
        Assert.Equal("sound/bgm", R("amb"));
        Assert.Null(R("bgmAfter"));
        Assert.Equal(-1.0, R("missing"));
        AudioSource src = Array.Find(Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)), o => (AudioSource)o), a => a.gameObject.name == "sound/hit");
        // Play3DSound asked for 0.5 with maxVolume set to 0.5, and the source reads 0.25;
        // isMuteSoundEffect mutes it.
        Assert.Equal(0.25f, src.volume, 3);
        Assert.True(src.mute);
        Frames(1);
        Assert.Equal(new Vector3(2, 0, 2), UnityEngine.Object.FindObjectOfType<AudioListener>().transform.position);
        Frames(20);
        // After 20 more frames the hit sound's object is gone.
        Assert.True(src.gameObject == null);

        // A second run gives a fresh handle for StopSound to stop.
        m_lua.GetFunction("Sounds").Call(new Vector3(1, 0, 1));
        m_lua.GetFunction("StopSound").Call();
        Assert.Equal(true, R("stopped"));
    }

    [Fact]
    public void MiniMapBindingFromLua()
    {
        // The binding keeps the entity and type 7, GetStatic gives true for 7 and false for 2, and
        // assigning a number to m_entity raises an error, so pcall returns false.
        C3DCampObject b = om.CreateBuilding(1, "models/house", Vector3.zero, 0, true, "b");
        m_lua.GetFunction("MiniMap").Call(b);
        Assert.Same(b, R("entity"));
        Assert.Equal(7.0, R("type"));
        Assert.Equal(true, R("build"));
        Assert.Equal(false, R("npc"));
        Assert.Equal(false, R("bad"));
    }

    [Fact]
    public void DestroyedEntitiesAreNotBuiltAfterTheLoadNorKeptAsTheCutsceneTarget()
    {
        // An object destroyed while a load holds it back is not built when the load ends.
        GlobalEventDispatcher.Instance.dispatchEvent(GlobalEvents.e_LoadScene);
        C3DDynamicObject d = om.CreateDynamicObject(1, (int)ObjectType.e_dynamicObj, "models/house", Vector3.zero, 0, true);
        om.DestoryObj(1, (int)ObjectType.e_dynamicObj);
        GlobalEventDispatcher.Instance.dispatchEvent(GlobalEvents.e_LoadSceneFinished);
        Frames(4);
        Assert.Null(d.gameObject);

        // DestoryCutsceneObj and ClearAll each leave no cutscene target.
        om.CreateCutsceneTarget(0, Vector3.zero, 0, true, "CutsceneCamera");
        om.DestoryCutsceneObj();
        Assert.Null(om.GetCutsceneTarget());
        om.CreateCutsceneTarget(0, Vector3.zero, 0, true, "CutsceneCamera");
        om.ClearAll();
        Assert.Null(om.GetCutsceneTarget());
    }
}
