/// <summary>
/// An effect of an anim set: its parameter string, parsed param and start time.
/// </summary>
public class GfxData
{
    public string data;
    public float time;
    public OutLivedGFXParam param;
}
