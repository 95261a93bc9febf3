/*
 * Loads animation settings from animdb.dpc into static lookup tables and answers queries from
 * them. Init clears all three tables and opens the pool either from the DataPool folder or from
 * the package, depending on DataPoolMgr.Instance.isReadDPC. It then fills the tables and releases
 * the pool; if the load fails it returns false with the tables left empty. The getters only read
 * these tables, so until Init succeeds they give empty or default answers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FenreVio
{
    /// <summary>
    /// Animation tables from the data pool animdb.dpc: "animcluster" (per id, the load strategies
    /// and each clip's strategy index), "initanimset" (per id, the clips to preload) and "additive"
    /// (the clips blended additively).
    /// </summary>
    public static class AnimDB
    {
        static Dictionary<int, AnimationCluster> s_clusters = new Dictionary<int, AnimationCluster>();
        static Dictionary<int, List<string>> s_initAnimSets = new Dictionary<int, List<string>>();
        static HashSet<string> s_additive = new HashSet<string>();
        /// <summary>
        /// The shared fallback, with no strategies and an empty clip map.
        /// </summary>
        static AnimationCluster s_emptyCluster = new AnimationCluster { m_loadStrategy = new AnimLoadStrategy[0] };

        public static bool Init()
        {
            s_clusters.Clear();
            s_initAnimSets.Clear();
            s_additive.Clear();
            DataPool dp = new DataPool();
            bool ret = DataPoolMgr.Instance.isReadDPC
                ? dp.Load("/../DataPool/animdb.dpc", DataPool.DataPoolLoad.ReadOnly)
                : dp.LoadFromPackage("DataPool\\animdb.dpc", DataPool.DataPoolLoad.ReadOnly);
            if (!ret)
                return false;

            DataPoolVariable clusters = dp.Query("animcluster");
            // When "animcluster" is an invalid variable its length is 0, so no cluster is added.
            for (int i = 0; i < clusters.GetLength(); i++)
            {
                DataPoolVariable strategies = clusters[i]["strategy"];
                // A row whose "strategy" holds a single non-array value counts as length 1,
                // because a non-array variable reads as an array of itself.
                AnimationCluster ac = new AnimationCluster { m_loadStrategy = new AnimLoadStrategy[strategies.GetLength()] };
                for (int j = 0; j < strategies.GetLength(); j++)
                {
                    // A missing "type" or "default" reads as 0 or "" through the variable's
                    // fallbacks.
                    ac.m_loadStrategy[j] = new AnimLoadStrategy
                    {
                        eStrategy = (LoadStrategy)strategies[j]["type"].ToInterger(),
                        defalutAnim = strategies[j]["default"].ToString(),
                    };
                }
                DataPoolVariable anims = clusters[i]["anim"];
                for (int j = 0; j < anims.GetLength(); j++)
                    ac.m_animToStrategyMap[anims[j]["name"].ToString()] = anims[j]["strategy"].ToInterger();
                // Keyed by id, so a repeated id keeps the last row.
                s_clusters[clusters[i]["id"].ToInterger()] = ac;
            }

            DataPoolVariable sets = dp.Query("initanimset");
            for (int i = 0; i < sets.GetLength(); i++)
            {
                List<string> names = new List<string>();
                DataPoolVariable anims = sets[i]["anim"];
                for (int j = 0; j < anims.GetLength(); j++)
                    names.Add(anims[j].ToString());
                s_initAnimSets[sets[i]["id"].ToInterger()] = names;
            }

            DataPoolVariable additive = dp.Query("additive");
            for (int i = 0; i < additive.GetLength(); i++)
                s_additive.Add(additive[i].ToString());
            // The tables hold only copied strings and ints, so the pool can be released after
            // copying.
            dp.Release();
            return true;
        }

        /// <summary>
        /// An unknown id gives an empty cluster, in which every clip is loaded synchronously.
        /// </summary>
        internal static AnimationCluster GetAnimCluster(int id)
        {
            AnimationCluster ac;
            return s_clusters.TryGetValue(id, out ac) ? ac : s_emptyCluster;
        }

        public static AnimationBlendMode GetBlendMode(string anim)
        {
            // Clips not listed in "additive" use normal blending.
            return s_additive.Contains(anim) ? AnimationBlendMode.Additive : AnimationBlendMode.Blend;
        }

        /// <summary>
        /// The state clip of a weapon group, e.g. (run, 2) gives "run_2".
        /// </summary>
        public static string GetAnimName(StateAnimNames s, int weaponAnimGroup)
        {
            // The state is formatted through its ToString.
            return string.Format("{0}_{1}", s, weaponAnimGroup);
        }

        /// <summary>
        /// Null when the id is unknown.
        /// </summary>
        public static List<string> GetInitAnimSet(int initAnimListID)
        {
            List<string> names;
            // Returns the stored list itself, so a caller that changes it changes the set for all
            // later callers.
            return s_initAnimSets.TryGetValue(initAnimListID, out names) ? names : null;
        }
    }
}
