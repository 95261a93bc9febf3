/// <summary>
/// A sound of an anim set: its parameter string, parsed param and start time.
/// </summary>
public class SfxData
{
    public string data;
    public float time;
    public OutLivedSoundParam param;
}
