using System;
using System.Collections.Generic;
using System.IO;
using FenreVio;
using FenreVio.AnimTimer;
using LuaInterface;
using UnityEngine;
using Xunit;

// Entities, the scene grid, effects, timed events and audio, on a data folder each test writes.
public class EntitiesTests : IDisposable
{
    LuaState m_lua;
    C3DObjectManager om = C3DObjectManager.Instance;

    static readonly string[] Assets =
    {
        "models/hero.prefab", "Body/weapon:",
        "models/house.prefab", "",
        "models/defaultmodel/default_obj.prefab", "",
        "models/defaultmodel/default_com.prefab", "",
        "fx/spark.prefab", "FenreVio.FxSetting\nFlame: ParticleSystem",
        "sound/hit.ogg", "0.5",
        "sound/bgm.ogg", "100",
    };

    const string MainLua = @"
R = {}
function Main() end
function AfterCreate(o) R.created = o end
";

    public EntitiesTests()
    {
        string dir = Path.Combine(Path.GetTempPath(), "ent-" + Guid.NewGuid().ToString("N"));
        for (int i = 0; i < Assets.Length; i += 2)
        {
            string file = Path.Combine(dir, "Resources", Assets[i]);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, Assets[i + 1]);
        }
        Directory.CreateDirectory(Path.Combine(dir, "Lua"));
        File.WriteAllText(Path.Combine(dir, "Lua", "Main.lua"), MainLua);
        Application.dataPath = dir;
        new GameObject("GameEntry").AddComponent<GameEntry>();
        m_lua = LuaClient.Instance.Lua;
        C3DSceneGrid.instance.ActiveRadius = 10;
        C3DSceneGrid.instance.OnSceneLoaded(100, 100);
        C3DSceneGrid.instance.SetTargetPosition(Vector3.zero);
    }

    public void Dispose()
    {
        om.ClearAll();
        GfxManager.Instance.ClearAll();
        C3DSceneGrid.instance.Clear();
        PlayerLoop.Quit();
        GameObjectPool.Instance.ReleaseAll();
    }

    static void Frames(int n, float dt = 1f / 30f)
    {
        for (int i = 0; i < n; i++)
            PlayerLoop.RunFrame(dt);
    }

    object R(string key)
    {
        return m_lua.GetTable("R")[key];
    }

    [Fact]
    public void EntitiesAreCreatedFoundClonedAndDestroyed()
    {
        LuaFunction after = m_lua.GetFunction("AfterCreate");
        C3DCharacter c = om.CreateCharacter(1, (int)ObjectType.e_Monster, "models/hero", new Vector3(1, 0, 2), 90, true, 3);
        Assert.Same(c, om.CreateCharacter(1, (int)ObjectType.e_Monster, "models/house", Vector3.zero, 0, true, 0));
        C3DDynamicObject d = om.CreateDynamicObject(2, (int)ObjectType.e_dynamicObj, "models/lost", Vector3.zero, 0, true, after);
        C3DCampObject b = om.CreateBuilding(3, "models/house", Vector3.zero, 0, true, "House");
        C3DVehicle v = om.CreateVehicle(4, "models/house", Vector3.zero, 0, null, 7);
        C3DDynamicObject p = om.CreatePickupObj(5, "models/house", Vector3.zero, 0, true);
        C3DDynamicObject box = om.CreateDeadBox(6, "models/house", Vector3.zero, 0, true);
        C3DDynamicObject sub = om.CreateSubObject(7, "models/house", Vector3.zero, 0);
        Assert.Null(c.gameObject);
        Frames(4);

        Assert.Equal(new Vector3(1, 0, 2), c.gameObject.transform.position);
        Assert.Equal(90f, c.gameObject.transform.rotation.eulerAngles.y, 3);
        Assert.Equal("weapon", c.GetMountPoint("weapon", 0, true).gameObject.name);
        Assert.Equal("default_obj(Clone)", d.gameObject.name);
        Assert.Same(d, R("created"));
        Assert.Equal("House", b.gameObject.name);
        Assert.Same(c, om.GetChar(1));
        Assert.Same(d, om.GetObj(2));
        Assert.Same(b, om.GetBuilding(3));
        Assert.Same(v, om.GetVehicle(4));
        Assert.Same(p, om.GetPickupObj(5));
        Assert.Same(box, om.GetDeadBox(6));
        Assert.Same(sub, om.GetSubObj(7));

        Entity clone = om.Clone(10, c, true);
        Frames(4);
        Assert.Same(clone, om.GetChar(10));
        Assert.Equal(3, ((C3DCharacter)clone).m_animClusterID);
        Assert.Equal(c.Position, clone.gameObject.transform.position);

        GameObject go = c.gameObject;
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
        Assert.Same(c, om.CreateCharacter(11, (int)ObjectType.e_Monster, "models/hero", Vector3.zero, 0, true, 0));
        Assert.Equal(0, c.m_animClusterID);
    }
}
