// Stand-in for UnityEngine.SceneManagement: scenes are not written. Loading a scene by name in Single
// mode destroys every object not kept by DontDestroyOnLoad, makes the scene the active one and raises
// activeSceneChanged (the handlers may build the scene's objects). LoadScene takes effect when the
// frame's async operations run; LoadSceneAsync stops at progress 0.9 until activation is allowed.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene
    {
        internal string m_name;

        public string name
        {
            get { return m_name; }
        }
    }

    public static class SceneManager
    {
        static Scene s_active;

        public static event Action<Scene, Scene> activeSceneChanged;

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            new SceneLoadOperation(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return new SceneLoadOperation(sceneName, mode);
        }

        internal static void Activate(string sceneName, LoadSceneMode mode)
        {
            if (mode != LoadSceneMode.Single)
                return;
            foreach (GameObject go in GameObject.s_all.ToArray())
                if (go.transform.parent == null && !go.m_dontDestroyOnLoad)
                    go.DestroyNow();
            Scene previous = s_active;
            s_active = new Scene { m_name = sceneName };
            if (activeSceneChanged != null)
                activeSceneChanged(previous, s_active);
        }
    }

    internal class SceneLoadOperation : AsyncOperation
    {
        readonly string m_name;
        readonly LoadSceneMode m_mode;

        internal SceneLoadOperation(string sceneName, LoadSceneMode mode)
        {
            m_name = sceneName;
            m_mode = mode;
        }

        protected internal override void Update()
        {
            progress = 0.9f;
            if (!allowSceneActivation)
                return;
            SceneManager.Activate(m_name, m_mode);
            Finish();
        }
    }
}
