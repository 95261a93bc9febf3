// Stand-in for UnityEngine.AssetBundle and its load requests: a bundle is a file under the data folder
// whose content is one asset in the placeholder form of AssetFile, its kind given by the asset's name.
// Unload(true) destroys the assets taken from the bundle; Unload(false) leaves them alive.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        readonly string m_file;
        readonly Dictionary<string, Object> m_assets = new Dictionary<string, Object>();

        AssetBundle(string file)
        {
            m_file = file;
            name = Path.GetFileName(file);
        }

        public static AssetBundle LoadFromFile(string path)
        {
            // Each call makes a new bundle, even for a file that is already loaded. Unity instead
            // refuses a second load of an already loaded bundle, logging an error and giving null.
            return File.Exists(path) ? new AssetBundle(path) : null;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return new AssetBundleCreateRequest(path);
        }

        public Object LoadAsset(string name, Type type)
        {
            Object asset;
            if (!m_assets.TryGetValue(name, out asset))
            {
                asset = AssetFile.Read(m_file, name);
                m_assets.Add(name, asset);
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            return new AssetBundleRequest(this, name, type);
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object asset in m_assets.Values)
                    asset.DestroyNow();
            m_assets.Clear();
            DestroyNow();
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        readonly string m_path;

        public AssetBundle assetBundle { get; private set; }

        internal AssetBundleCreateRequest(string path)
        {
            m_path = path;
        }

        protected internal override void Update()
        {
            assetBundle = AssetBundle.LoadFromFile(m_path);
            Finish();
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        readonly AssetBundle m_bundle;
        readonly string m_name;
        readonly Type m_type;

        public Object asset { get; private set; }

        internal AssetBundleRequest(AssetBundle bundle, string name, Type type)
        {
            m_bundle = bundle;
            m_name = name;
            m_type = type;
        }

        protected internal override void Update()
        {
            if (m_bundle != null)
                asset = m_bundle.LoadAsset(m_name, m_type);
            Finish();
        }
    }
}
