using System.Collections.Generic;
using UnityEngine;

namespace FenreVio
{
    /// <summary>
    /// The event tables of the clips, built once per clip from DataAnimEvent: "PlayGfx" and
    /// "PlaySound" events with their AnimDeserializea parameters, a "GRP=1" token marking a path
    /// with area-group variants; sorted by time, as the runners fire them in order.
    /// </summary>
    public static class AnimEventStaticManager
    {
        public static bool enableAnimEvent = true;

        static Dictionary<string, List<IAnimEventStatic>> s_events = new Dictionary<string, List<IAnimEventStatic>>();

        /// <summary>
        /// Null when the clip has no events.
        /// </summary>
        public static List<IAnimEventStatic> GetAnimEvents(string anim)
        {
            List<IAnimEventStatic> list;
            if (s_events.TryGetValue(anim, out list))
                return list;

            AnimationEvent[] evts = DataAnimEvent.TryGetAnimEventByName(anim);
            if (evts != null)
            {
                list = new List<IAnimEventStatic>();
                foreach (AnimationEvent evt in evts)
                {
                    IAnimEventStatic st = Create(evt);
                    if (st != null)
                        list.Add(st);
                }
                list.Sort((a, b) => a.CreateTime.CompareTo(b.CreateTime));
                if (list.Count == 0)
                    list = null;
            }
            s_events.Add(anim, list);
            return list;
        }

        static IAnimEventStatic Create(AnimationEvent evt)
        {
            bool grp = System.Array.IndexOf(evt.stringParameter.Split(' '), "GRP=1") >= 0;
            if (evt.functionName == "PlayGfx")
            {
                OutLivedGFXParam p = AnimDeserializea.GetGFXParamFromString(evt.stringParameter);
                if (p == null)
                    return null;
                return new GfxEventStatic
                {
                    m_createTime = evt.time, m_grpFlag = grp, m_gfxPath = p.strFilePath, m_mountPt = p.parentName,
                    m_offset = p.vPos, m_euler = p.vRot, m_duration = p.length, m_isFollow = !p.isStatic,
                };
            }
            if (evt.functionName == "PlaySound")
            {
                OutLivedSoundParam p = AnimDeserializea.GetSoundParamFromString(evt.stringParameter);
                if (p == null)
                    return null;
                return new AudioEventStatic
                {
                    m_createTime = evt.time, m_grpFlag = grp, m_audioPath = p.strFilePath, m_isFollow = p.isFollow,
                    m_volume = p.volume,
                };
            }
            return null;
        }
    }
}
