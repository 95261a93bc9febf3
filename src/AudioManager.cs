using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 声音管理: 3D sounds by handle, background music, ambience and interface sounds on one object
/// that lives across scenes, and the listener, which follows the object given to SetLinster.
/// Clips are loaded through ResourcesManager. Volumes are scaled by maxVolume.
/// </summary>
public class AudioManager : MonoBehaviour
{
    const string SOUND_EXT = ".ogg";

    static AudioManager s_instance;
    public static AudioManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<AudioManager>();
            }
            return s_instance;
        }
    }

    AudioSource m_bgm, m_amb, m_ui;
    AudioListener m_listener;
    GameObject m_listenerOwner;
    float m_bgmScale = 1f, m_ambScale = 1f;
    float m_maxVolume = 1f;
    bool m_muteBGM, m_muteSoundEffect;
    string m_bgmName, m_ambName;

    class Sound
    {
        public AudioSource source;
        public float scale;
        public float endTime;
    }
    IDAllocer_Int32 m_IDAllocer = new IDAllocer_Int32(1);
    Dictionary<int, Sound> m_sounds = new Dictionary<int, Sound>();
    List<int> m_toStop = new List<int>();

    public void Setup()
    {
        if (m_bgm != null)
            return;
        m_bgm = gameObject.AddComponent<AudioSource>();
        m_bgm.loop = true;
        m_amb = gameObject.AddComponent<AudioSource>();
        m_amb.loop = true;
        m_ui = gameObject.AddComponent<AudioSource>();
        GameObject listener = new GameObject("AudioListener");
        listener.transform.SetParent(transform, false);
        m_listener = listener.AddComponent<AudioListener>();
    }

    AudioClip LoadClip(string name)
    {
        return string.IsNullOrEmpty(name) ? null : ResourcesManager.Instance.LoadResource<AudioClip>(name, SOUND_EXT);
    }

    /// <summary>
    /// The listener stands where the owner stands, every frame; a null owner leaves it where it is.
    /// </summary>
    public void SetLinster(GameObject listenerOwner)
    {
        m_listenerOwner = listenerOwner;
    }

    /// <summary>
    /// Plays at worldPos, or follows parent when one is given. The sound ends after lifetime seconds
    /// when lifetime is positive, otherwise with its clip. Returns the handle, or -1 when the clip
    /// does not load.
    /// </summary>
    public int Play3DSound(string name, Vector3 worldPos, float volumScale = 1f, Transform parent = null, float lifetime = -1f)
    {
        AudioClip clip = LoadClip(name);
        if (clip == null)
            return -1;
        GameObject go = new GameObject(name);
        go.transform.position = worldPos;
        if (parent != null)
            go.transform.SetParent(parent, true);
        Sound s = new Sound();
        s.source = go.AddComponent<AudioSource>();
        s.source.clip = clip;
        s.scale = volumScale;
        s.source.volume = volumScale * m_maxVolume;
        s.source.mute = m_muteSoundEffect;
        s.endTime = lifetime > 0 ? Time.time + lifetime : float.MaxValue;
        s.source.Play();
        int handle = m_IDAllocer.AllocID();
        m_sounds.Add(handle, s);
        return handle;
    }

    public bool is3DSoundPlaying(int handle)
    {
        Sound s;
        return m_sounds.TryGetValue(handle, out s) && s.source != null && s.source.isPlaying && Time.time < s.endTime;
    }

    public void Stop3DSound(int handle)
    {
        Sound s;
        if (!m_sounds.TryGetValue(handle, out s))
            return;
        m_sounds.Remove(handle);
        m_IDAllocer.Collect(handle);
        if (s.source != null)
            Destroy(s.source.gameObject);
    }

    void LateUpdate()
    {
        foreach (KeyValuePair<int, Sound> p in m_sounds)
        {
            if (!is3DSoundPlaying(p.Key))
                m_toStop.Add(p.Key);
        }
        for (int i = 0; i < m_toStop.Count; i++)
            Stop3DSound(m_toStop[i]);
        m_toStop.Clear();

        if (m_listener != null && m_listenerOwner != null)
            m_listener.transform.position = m_listenerOwner.transform.position;
    }

    void Play(AudioSource source, string name, float volumScale, bool mute)
    {
        source.clip = LoadClip(name);
        source.volume = volumScale * m_maxVolume;
        source.mute = mute;
        source.Play();
    }

    public void PlayBGM(string name, float volumScale = 1f)
    {
        m_bgmName = name;
        m_bgmScale = volumScale;
        Play(m_bgm, name, volumScale, m_muteBGM);
    }

    /// <summary>
    /// resetBGM forgets the name as well, so BGMName is empty afterwards.
    /// </summary>
    public void StopBGM(bool resetBGM)
    {
        m_bgm.Stop();
        if (resetBGM)
            m_bgmName = null;
    }

    public void PlayAmb(string name, float volumScale = 1f)
    {
        m_ambName = name;
        m_ambScale = volumScale;
        Play(m_amb, name, volumScale, m_muteSoundEffect);
    }

    public void StopAmb()
    {
        m_amb.Stop();
        m_ambName = null;
    }

    public void PlayUISound(string name)
    {
        Play(m_ui, name, 1f, m_muteSoundEffect);
    }

    public void StopUISound()
    {
        m_ui.Stop();
    }

    /// <summary>
    /// Ends every 3D sound, as a scene is cleared; music and ambience go on.
    /// </summary>
    public void Release()
    {
        m_toStop.AddRange(m_sounds.Keys);
        for (int i = 0; i < m_toStop.Count; i++)
            Stop3DSound(m_toStop[i]);
        m_toStop.Clear();
    }

    public float maxVolume
    {
        get { return m_maxVolume; }
        set
        {
            m_maxVolume = value;
            m_bgm.volume = m_bgmScale * value;
            m_amb.volume = m_ambScale * value;
            m_ui.volume = value;
            foreach (Sound s in m_sounds.Values)
                s.source.volume = s.scale * value;
        }
    }

    public bool isMuteBGM
    {
        get { return m_muteBGM; }
        set { m_muteBGM = value; m_bgm.mute = value; }
    }

    /// <summary>
    /// Mutes the 3D sounds, the ambience and the interface sounds.
    /// </summary>
    public bool isMuteSoundEffect
    {
        get { return m_muteSoundEffect; }
        set
        {
            m_muteSoundEffect = value;
            m_amb.mute = value;
            m_ui.mute = value;
            foreach (Sound s in m_sounds.Values)
                s.source.mute = value;
        }
    }

    public string BGMName { get { return m_bgmName; } }

    public string AMBName { get { return m_ambName; } }
}
