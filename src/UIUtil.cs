/*
 * Static helpers that pass game events to Lua functions, reach the game session and connection,
 * read files as UTF-8 text, and show or hide one shared background UI object.
 */
using System;
using Debugger = UnityEngine.Debug;
using LuaInterface;
using System.Text;
using AssetBundleSystem;
using FenreVio;
using UnityEngine;
public static class UIUtil
{
    public static void RegisterGameEvent(string cmd, string name, LuaFunction func)
    {
        // Wraps the Lua function in a handler stored under cmd and name; RemoveGameEvent takes the
        // same pair to remove it.
        GameEventManager.GameEventHandler handle = delegate(object[] param0)
        {
            func.Call<object>(param0);
        };

        GameEventManager.Instance.RegisterEvent(cmd, name, handle);
    }
    public static void RemoveGameEvent(string cmd, string name)
    {
        GameEventManager.Instance.RemoveHandler(cmd, name);
    }
    public static void SendGameEvent(string cmd,params object[] objs)
    {
        GameEventManager.Instance.SendNotification(cmd,objs);
    }

    public static CGameSession GetGameSession()
    {
        return CGame.Instance.GameSession;
    }
    public static void SendGameProtocol(string msg, string roles,string camp)
    {
        CGame.Instance.GameSession.SendGameProtocol(msg, roles, camp);
    }
    
    public static Int32 GetLatency()
    {
        return GNET.Connection.GetInstance().GetLatency();
    }
    public static string LoadAFile(string file)
    {
        AFileImage data = new AFileImage();
        // Logs and returns null when the file cannot be opened. The buffer is read before Close
        // and decoded as UTF-8.
        if (!data.Open(new AString(file,false),true))
        {
            Debugger.LogError(string.Format("AssetBundle - Failed to open file: {0}", file));
            return null;
        }
        byte[] b = data.GetBuffer();
        string str = System.Text.Encoding.UTF8.GetString(b);
        data.Close();
        return str;
    }

    public static string LoadSepFile(string file)
    {
        byte[] b = CGame.Instance.LoadSepFile(file);
        return Encoding.UTF8.GetString(b);
    }

    public static string ReadFileAllText(string relativeFilePath)
    {
        return LoadAFile(relativeFilePath);
    }

    public static int GetTickCount()
    {
        // Milliseconds since the system started; the value wraps to negative after about 24.9
        // days.
        return Environment.TickCount;
    }
    public static void ShowBgUI(bool bShow, string path)
    {
        if (bShow)
        {
            // Only one background is kept, in _goBgUI. Showing it again while it exists does
            // nothing, and the prefab is unloaded right after the copy is made.
            if (_goBgUI == null)
            {
                var prefab = ResourcesManager.Instance.LoadGameObject(path, AssetBundleSystem.AssetBundleUnloadMode.Early, false);
                if (prefab != null)
                {
                    _goBgUI = GameObject.Instantiate(prefab);
                    ResourcesManager.Instance.UnLoadResource(prefab);
                }
            }
        }
        else
        {
            // The field is not set to null, but Unity's == treats a destroyed object as null, so a
            // later show creates a new one.
            if (_goBgUI != null)
                GameObject.Destroy(_goBgUI);
        }
    }

    static GameObject _goBgUI;
}
