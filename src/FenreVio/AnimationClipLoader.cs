/*
 * Loads animation clips by path through ResourcesManager, either at once or through the async
 * queue. It stores each loaded clip in AnimationClipCache under its short name. m_loadingAnimSet
 * holds the paths in flight, so repeated async requests for one path queue a single load. The
 * success and failure callbacks both remove the path and recycle the load info. Reset cancels
 * pending loads and forgets the set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FenreVio
{
    internal static class AnimationConst
    {
        /// <summary>
        /// Extension passed to every load, and the root folder that AnimationGetter builds its
        /// paths under.
        /// </summary>
        static public string animExt = ".anim";
        static public string animRootPath = "models/anim";
    }

    public class AnimationClipLoader : IAsyncObject
    {
        static AnimationClipLoader _instance = null;
        public static AnimationClipLoader Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AnimationClipLoader();
                }
                return _instance;
            }
        }

        private AnimationClipLoader()
        {
        }

        protected override void updateForItem(AsyncLoadInfo loadInfo)
        {
            AnimationClip ac = loadInfo.asset as AnimationClip;
            // The clip is cached under the name it was asked for, the last part of its path, as
            // the sync path does.
            AnimationClipCache.CacheAnimClip(loadInfo.m_path.Substring(loadInfo.m_path.LastIndexOf('/') + 1), ac);
            m_loadingAnimSet.Remove(loadInfo.m_path);
            ResourcesManager.Instance.RecycleLoader(loadInfo);
        }
        protected override void updateForBadResource(AsyncLoadInfo loadInfo)
        {
            Debug.LogError(string.Format("load anim {0} failed !", loadInfo.m_path));
            m_loadingAnimSet.Remove(loadInfo.m_path);
            ResourcesManager.Instance.RecycleLoader(loadInfo);
        }
        /// <summary>
        /// Skips loading when the cache already holds animName. On failure it logs and returns
        /// false, leaving the cache unchanged.
        /// </summary>
        public bool SyncLoadAnim(string path, string animName)
        {
            if (AnimationClipCache.Contains(animName))
                return true;
            AnimationClip ac = ResourcesManager.Instance.LoadResource<AnimationClip>(path, AnimationConst.animExt, AssetBundleSystem.AssetBundleUnloadMode.Early, false);
			
            if (ac == null)
            {
                Debug.LogError(string.Format("sync load anim {0} failed !", path));
                return false;
            }
            AnimationClipCache.CacheAnimClip(animName, ac);
            return true;
        }

        public void AsyncLoadAnim(string path, string animName)
        {
            // A path already loading is not queued again; the caller gets nothing back either way.
            if (m_loadingAnimSet.Contains(path))
                return;

            AsyncLoadInfo loadInfo = ResourcesManager.Instance.AsyncLoadResource<AnimationClip>(path, AnimationConst.animExt, LoadPriority.eNormal, AssetBundleSystem.AssetBundleUnloadMode.Early, false);
            
            WaitforResource(Singleton<AsyncObjectQueue>.instance, loadInfo);

            // The path is recorded after queuing, and the callbacks above remove it when the load
            // finishes.
            m_loadingAnimSet.Add(path);
        }
        private HashSet<string> m_loadingAnimSet = new HashSet<string>();

        public void Reset()
        {
            CancelAllWaitResources();
            m_loadingAnimSet.Clear();
        }
    }
}
