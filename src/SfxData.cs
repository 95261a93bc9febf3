/// <summary>
/// One PlaySound event of an AnimSet: the raw parameter string, its time and the parsed parameters
/// (null when the string failed to parse).
/// </summary>
[System.Serializable]
public class SfxData
{
    public string data;
    public float time;
    public OutLivedSoundParam param;
}
