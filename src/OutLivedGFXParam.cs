/// <summary>
/// Parsed settings for one gfx event, filled by AnimDeserializea. Any key missing from the source
/// string leaves its field at the default given here.
/// </summary>
public class OutLivedGFXParam
{
    public string strFilePath = string.Empty;
    public UnityEngine.Vector3 vPos = UnityEngine.Vector3.zero;
    public UnityEngine.Vector3 vRot = UnityEngine.Vector3.zero;
    public string parentName = string.Empty;
    public float length;
    public bool isLink = false;
    public bool bSkillTargetPos = false;
    public int eventType = 0;
    public bool bAnmScope = true;
    public bool isStatic = false;
    public int tag = 0;
    public bool inf = false;
    public float endTick = 0.0f;
    public bool rotate = true;
}
