/// <summary>
/// Parsed settings for one sound event. The parser never sets autoDestroy, and absent keys keep
/// these defaults.
/// </summary>
public class OutLivedSoundParam
{
    public string strFilePath = string.Empty;
    public float volume = 1;
    public bool isFollow = false;
    public UnityEngine.Vector3 vPos = UnityEngine.Vector3.zero;
    public bool autoDestroy = true;
    public float endTick = 0.0f;
}
