/// <summary>
/// The quality setting; its values are those of SceneQualityLevel, since one is cast to the other.
/// </summary>
public enum QualitySettingLevel
{
    Low = 1,
    Medium = 2,
    High = 3,
}
