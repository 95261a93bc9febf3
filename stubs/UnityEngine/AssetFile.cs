// Part of the Unity stand-in: how an asset file (a loose file under Resources/ or a bundle's content)
// becomes an asset, by the extension of the asset's name:
//   .prefab  a GameObject; each line names a component type of the root ("FenreVio.CMainCamera"), or of a
//            child given by its path ("Body/Head: MeshRenderer"; "Body/Hand:" makes the child only);
//            "tag=NAME" tags the object ("tag=MainCamera", "Body: tag=Player");
//   .anim    an AnimationClip; the first line holds its length and, optionally, its wrap mode ("1.5 Loop");
//   .ogg/.wav  an AudioClip whose text is its length in seconds;
//   .png/.jpg/.tga  a blank Texture;   anything else  a TextAsset holding the text.
// Assets stay out of the scene: their behaviours wake only in the copies that Instantiate makes.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    internal static class AssetFile
    {
        internal static Object Read(string file, string assetName)
        {
            string name = Path.GetFileNameWithoutExtension(assetName);
            string text = File.ReadAllText(file);
            Object asset;
            switch (Path.GetExtension(assetName).ToLowerInvariant())
            {
                case ".prefab":
                    asset = ReadPrefab(text, name);
                    break;
                case ".anim":
                    string[] words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    AnimationClip clip = new AnimationClip();
                    clip.length = words.Length > 0 ? float.Parse(words[0], CultureInfo.InvariantCulture) : 0f;
                    clip.wrapMode = words.Length > 1 ? (WrapMode)Enum.Parse(typeof(WrapMode), words[1], true) : WrapMode.Default;
                    asset = clip;
                    break;
                case ".ogg":
                case ".wav":
                    AudioClip sound = new AudioClip();
                    sound.length = text.Trim().Length > 0 ? float.Parse(text.Trim(), CultureInfo.InvariantCulture) : 0f;
                    asset = sound;
                    break;
                case ".png":
                case ".jpg":
                case ".tga":
                    asset = new Texture();
                    break;
                default:
                    asset = new TextAsset { text = text };
                    break;
            }
            asset.name = name;
            return asset;
        }

        static GameObject ReadPrefab(string text, string name)
        {
            GameObject root = NewAssetObject(name, null);
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                GameObject go = root;
                int colon = line.IndexOf(':');
                if (colon >= 0)
                {
                    foreach (string part in line.Substring(0, colon).Trim().Split('/'))
                    {
                        Transform t = go.transform.Find(part);
                        go = t != null ? t.gameObject : NewAssetObject(part, go);
                    }
                    line = line.Substring(colon + 1).Trim();
                }
                if (line.Length == 0)
                    continue;
                if (line.StartsWith("tag="))
                {
                    go.tag = line.Substring(4).Trim();
                    continue;
                }
                Type type = FindType(line);
                if (type == null)
                {
                    Debug.LogError("prefab " + name + ": unknown component " + line);
                    continue;
                }
                Component c = (Component)Activator.CreateInstance(type, true);
                c.m_gameObject = go;
                c.name = go.name;
                go.m_components.Add(c);
            }
            return root;
        }

        static GameObject NewAssetObject(string name, GameObject parent)
        {
            GameObject go = new GameObject(name);
            GameObject.s_all.Remove(go);
            if (parent != null)
                go.transform.SetParent(parent.transform, false);
            return go;
        }

        static Type FindType(string name)
        {
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
                if (t != null && typeof(Component).IsAssignableFrom(t))
                    return t;
            }
            return null;
        }
    }
}
