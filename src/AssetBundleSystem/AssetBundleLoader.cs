/*
 * Maps each asset path to its own bundle file and keeps the open bundles in a table keyed by that
 * path, each with a count of the loads still holding it. Every asset load opens once, and either
 * the load itself (Early) or a later UnloadAssetObject (Normal) closes once. Scene bundles enter
 * the table with a count of one and leave through UnloadSceneAssetBundleAsync. A bundle is
 * unloaded only when its count falls to zero.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace AssetBundleSystem
{
    /// <summary>
    /// Loads assets from bundles, one bundle per asset, found under the data folder the way
    /// GameUpdateManager.TransPath names them: unpackedab/xx/md5(lower-case asset path).unity3d.
    /// An open bundle is shared and counted per load of its asset until it is unloaded.
    /// </summary>
    public class AssetBundleLoader
    {
        class BundleInfo
        {
            public AssetBundle bundle;
            public int refCount;
        }

        Dictionary<string, BundleInfo> m_bundles = new Dictionary<string, BundleInfo>();
        MD5 _md5Alg = MD5.Create();

        string BundleFile(string assetPath)
        {
            // Hashes the UTF-16 bytes of the lower-cased path, so paths that differ only in case
            // name the same file. The lower-case hex digest's first two characters name the
            // subfolder: a digest starting with 3f goes to unpackedab/3f/<digest>.unity3d.
            byte[] hashedData = _md5Alg.ComputeHash(System.Text.Encoding.Unicode.GetBytes(assetPath.ToLower()));
            string hashString = System.BitConverter.ToString(hashedData).Replace("-", string.Empty).ToLower();
            return Path.Combine(Application.dataPath, "unpackedab", hashString.Substring(0, 2), hashString + ".unity3d");
        }

        AssetBundle OpenBundle(string assetPath)
        {
            BundleInfo info = null;
            // A path already in the table reuses its bundle. A missing file is logged and not
            // stored, so the next call tries the file again.
            if (!m_bundles.TryGetValue(assetPath, out info))
            {
                AssetBundle ab = AssetBundle.LoadFromFile(BundleFile(assetPath));
                if (ab == null)
                {
                    Debug.LogError(string.Format("no bundle for {0}", assetPath));
                    return null;
                }
                info = new BundleInfo() { bundle = ab };
                m_bundles.Add(assetPath, info);
            }
            // Counted on every open, the first one included, so one close per load brings it back
            // to zero.
            info.refCount++;
            return info.bundle;
        }

        void CloseBundle(string assetPath, bool unloadAllLoadedObjects)
        {
            BundleInfo info = null;
            // Unknown paths are ignored, and the bundle is unloaded only by the close that takes
            // the count to zero.
            if (!m_bundles.TryGetValue(assetPath, out info) || --info.refCount > 0)
                return;
            m_bundles.Remove(assetPath);
            info.bundle.Unload(unloadAllLoadedObjects);
        }

        public LoadAssetObjAsyncRequest LoadAssetObject<T>(string assetPath, AssetBundleUnloadMode mode) where T : Object
        {
            LoadAssetObjAsyncRequest r = new LoadAssetObjAsyncRequest() { isDone = true };
            AssetBundle ab = OpenBundle(assetPath);
            if (ab == null)
                return r;
            r.obj = ab.LoadAsset(assetPath, typeof(T));
            // Early gives the count back at once, and unloading without objects keeps the loaded
            // asset alive.
            if (mode == AssetBundleUnloadMode.Early)
                CloseBundle(assetPath, false);
            return r;
        }

        public LoadAssetObjAsyncRequest LoadAssetObjectAsync(string assetPath, System.Type type, AssetBundleUnloadMode mode)
        {
            LoadAssetObjAsyncRequest r = new LoadAssetObjAsyncRequest();
            AssetBundle ab = OpenBundle(assetPath);
            if (ab == null)
            {
                r.isDone = true;
                return r;
            }
            // The count is taken before the request starts, so the bundle stays open while it
            // runs; obj and isDone are set only in the completion callback.
            AssetBundleRequest abr = ab.LoadAssetAsync(assetPath, type);
            abr.completed += op =>
            {
                r.obj = abr.asset;
                r.isDone = true;
                if (mode == AssetBundleUnloadMode.Early)
                    CloseBundle(assetPath, false);
            };
            return r;
        }

        /// <summary>
        /// Gives back one load of the asset; the last one unloads a bundle kept open (Normal), which
        /// destroys the asset. An asset whose bundle was closed early stays.
        /// </summary>
        public void UnloadAssetObject(string assetPath, Object obj)
        {
            CloseBundle(assetPath, true);
        }

        public void UnloadAssetObjectAsync(string assetPath, Object obj)
        {
            UnloadAssetObject(assetPath, obj);
        }

        /// <summary>
        /// Opens a scene's bundle, which stays open until UnloadSceneAssetBundleAsync.
        /// </summary>
        public LoadSceneAssetBundleAsyncRequest LoadSceneAssetBundleAsync(string scenePath, AssetBundleUnloadMode mode)
        {
            LoadSceneAssetBundleAsyncRequest r = new LoadSceneAssetBundleAsyncRequest();
            AssetBundleCreateRequest cr = AssetBundle.LoadFromFileAsync(BundleFile(scenePath));
            cr.completed += op =>
            {
                // On success the entry for the path is set directly with a count of one, not
                // through OpenBundle, so a single close unloads it.
                if (cr.assetBundle == null)
                    Debug.LogError(string.Format("no bundle for {0}", scenePath));
                else
                    m_bundles[scenePath] = new BundleInfo() { bundle = cr.assetBundle, refCount = 1 };
                r.isDone = true;
            };
            return r;
        }

        public void UnloadSceneAssetBundleAsync(string scenePath, AssetBundleUnloadMode mode)
        {
            // Normal unloads the objects loaded from the scene's bundle along with it; Early
            // leaves them.
            CloseBundle(scenePath, mode == AssetBundleUnloadMode.Normal);
        }
    }
}
