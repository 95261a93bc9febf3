/*
 * Lazily created singleton that loads the "animset" data pool and turns each row into an AnimSet
 * keyed by its name. Init must run first: it creates anim_DataPool and loads it from a file path
 * or a package path, depending on DataPoolMgr.Instance.isReadDPC. Convet2StaticData then reads the
 * pool and fills anim_name_Dic, which AnimSetDisplayer and AnimSetDisplayerHolder look up by name.
 * Release clears the dictionary and the allocator but leaves the data pool loaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimSetMgr
{
    private static AnimSetMgr instance = null;

    private AnimSetMgr()
    { }

    public static AnimSetMgr Instance
    {
        get
        {
            if (instance == null)
                instance = new AnimSetMgr();
            return instance;
        }
    }

    //创建美术结构
    public DataPool anim_DataPool = null;
    public Dictionary<string, AnimSet> anim_name_Dic = new Dictionary<string, AnimSet>();
    public IDAllocer_Int32 m_Allocer = new IDAllocer_Int32(1);

    public bool Init()
    {
        anim_DataPool = new DataPool();

        bool ret = false;
        if (DataPoolMgr.Instance.isReadDPC)
        {
            ret = anim_DataPool.Load("/../DataPool/" + "animset.dpc", DataPool.DataPoolLoad.ReadOnly);
        }
        else
        {
            ret = anim_DataPool.LoadFromPackage("DataPool\\" + "animset.dpc", DataPool.DataPoolLoad.ReadOnly);
        }

        return ret;
    }

    public void Release()
    {
        anim_name_Dic.Clear();
        m_Allocer.Clear();
    }

    //加载整理
    public void Convet2StaticData()
    {
        float time = UnityEngine.Time.realtimeSinceStartup;
        // Needs Init to have run, otherwise anim_DataPool is null here.
        DataPoolVariable anim_Var = anim_DataPool.Query("animset");
        // These lists are reused for every row and cleared after each. ToArray copies them, so
        // each AnimSet gets its own arrays.
        List<GfxData> gfxList = new List<GfxData>();
        List<SfxData> sfxList = new List<SfxData>();

        for (int i = 0; i < anim_Var.GetLength(); i++)
        {
            for (int j = 0; j < anim_Var[i]["anim"].GetLength(); j++)
            {
                var curvar = anim_Var[i]["anim"][j];

                // Only PlayGfx and PlaySound entries are kept; rows with other func values add
                // nothing. The raw param string is kept in data next to the parsed object.
                if (curvar["func"].ToString() == "PlayGfx")
                {
                    GfxData gfxdata = new GfxData
                    {
                        data = curvar["param"].ToString(),
                        time = curvar["time"].ToFloat(),
                        param = AnimDeserializea.GetGFXParamFromString(curvar["param"].ToString())
                    };

                    gfxList.Add(gfxdata);
                }
                else if (curvar["func"].ToString() == "PlaySound")
                {
                    SfxData sfxdata = new SfxData
                    {
                        data = curvar["param"].ToString(),
                        time = curvar["time"].ToFloat(),
                        param = AnimDeserializea.GetSoundParamFromString(curvar["param"].ToString())
                    };


                    sfxList.Add(sfxdata);
                }
            }
            AnimSet animSet = new AnimSet
            {
                name = anim_Var[i]["name"].ToString(),
                anim = anim_Var[i]["anim_name"].ToString(),
                gfx_list = gfxList.ToArray(),
                sfx_list = sfxList.ToArray()
            };

            // A null param means the gfx string failed to parse. It is logged, but the set is
            // still stored below.
            foreach (var gfxData in animSet.gfx_list)
            {
                if (gfxData.param == null)
                {
                    Debug.LogErrorFormat("AnimSet Error :{0}, Check the xml File.", animSet.name);
                }
            }

            gfxList.Clear();
            sfxList.Clear();

            // A later row with the same set name replaces the earlier one.
            anim_name_Dic[animSet.name] = animSet;
        }
    }
}
