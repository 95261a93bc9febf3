/*
 * Loads animation-event data from a data-pool package and turns the entries for one animation clip
 * into Unity AnimationEvent objects. LoadData must run first. It releases any pool already loaded
 * and then reads the package read-only. With isDebug set, it also logs the members of "animevent"
 * and the id of its first element. TryGetAnimEventByName reads from the static pool and returns
 * null while no pool is loaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataAnimEvent
{
    public static bool isDebug = false;

    private static DataPool dataPool = null;

    public static bool LoadData()
    {
        // Reloading releases the old pool before the new one is created, so only one pool is ever
        // held.
        if(dataPool != null)
        {
            dataPool.Release();
            dataPool = null;
        }
        dataPool = new DataPool();
        dataPool.LoadFromPackage("DataPool\\anim.dpc", DataPool.DataPoolLoad.ReadOnly);

        if( isDebug )
        {
            DataPoolVariable animevent = dataPool.Query("animevent");
            if( animevent.IsValid() )
            {
                DataPoolIterator itBegin = animevent.begin();
                DataPoolIterator itEnd = animevent.end();
                EnumMember(itBegin, itEnd);

                DataPoolVariable animlist = animevent[0];
                if (!animlist.IsValid())
                {
                    Debug.LogError("Animation Event Datapool Error");
                }
                DataPoolVariable id = animlist["id"];
                int iId = id.ToInterger();
                Debug.Log("ID = " + iId);
            }
        }
        return true;
    }

    /// 通过aniclip的名字获取aniClip对应的AnimationEvent
    /// Parameters: animclipName动画的名字
    public static AnimationEvent[] TryGetAnimEventByName(string animclipName)
    {
        if (dataPool == null)
        {
            return null;
        }

        List<AnimationEvent> lstAnimEvent = new List<AnimationEvent>();

        DataPoolVariable animevent = dataPool.Query("animevent");
        DataPoolVariable animlist = animevent[0];
        if (animlist.IsValid())
        {
            // The lookup path is animevent[0], then the clip name, then "anim". Each entry
            // supplies func, param and time.
            DataPoolVariable anims = animlist[animclipName]["anim"];
            if (!anims.IsValid())
            {
                return null;
            }
            for (int i = 0; i != anims.GetLength(); ++i)
            {
                DataPoolVariable anim = anims[i];
                // An invalid entry is logged and skipped, so the array can be shorter than
                // GetLength.
                if (!anim.IsValid())
                {
                    Debug.LogWarning("Animation Event Data pool load Error: " + animclipName + " Var Is Not Vaild");
                    continue;
                }
                else
                {
                    AnimationEvent t = new AnimationEvent();
                    t.functionName = anim["func"].ToString();
                    t.stringParameter = anim["param"].ToString();
                    t.time = anim["time"].ToFloat();
                    lstAnimEvent.Add(t);
                }
            }
            return lstAnimEvent.ToArray();
        }

        return null;
    }

    private static void EnumMember(DataPoolIterator itBegin, DataPoolIterator itEnd)
    {
        Debug.Log("EnumMember");
        // The loop walks members by iterator until it reaches the end iterator. Each member is
        // logged as its type category, its name and its value.
        for (DataPoolIterator item = itBegin; item != itEnd; ++item)
        {
            DataPoolVariable v = item.ToVariable();
            Debug.Log(v.GetTypeCategory() + " " + v.VariableName() + "=" + v);
        }
    }

    private static void EnumArray(DataPoolElementIterator itFirst, DataPoolElementIterator itLast)
    {
        for (DataPoolElementIterator item = itFirst.Clone(); item != itLast; ++item)
        {
            EnumMember(item.begin(), item.end());
        }
    }
}
