// Stand-in for UnityEngine.Resources, ResourceRequest and TextAsset: assets are read from
// <dataPath>/Resources/ (see AssetFile for the placeholder forms); the path is matched without case.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        // Each asset is read once and shared until UnloadUnusedAssets.
        static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            string root = Path.Combine(Application.dataPath, "Resources");
            if (!Directory.Exists(root))
                return null;
            foreach (string file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
            {
                string rel = Path.GetRelativePath(root, file).Replace('\\', '/');
                if (!string.Equals(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length), path, StringComparison.OrdinalIgnoreCase))
                    continue;
                Object asset;
                if (!s_loaded.TryGetValue(file, out asset))
                {
                    asset = AssetFile.Read(file, file);
                    s_loaded[file] = asset;
                }
                if (type.IsInstanceOfType(asset))
                    return asset;
            }
            return null;
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            return new ResourceRequest(path, type);
        }

        // Later loads read their assets afresh; the operation itself has nothing left to do.
        public static AsyncOperation UnloadUnusedAssets()
        {
            s_loaded.Clear();
            return new ResourceRequest(null, null);
        }
    }

    // Loads its asset when the frame's async operations run.
    public class ResourceRequest : AsyncOperation
    {
        readonly string m_path;
        readonly Type m_type;

        public Object asset { get; private set; }

        internal ResourceRequest(string path, Type type)
        {
            m_path = path;
            m_type = type;
        }

        protected internal override void Update()
        {
            if (m_path != null)
                asset = Resources.Load(m_path, m_type);
            Finish();
        }
    }
}
