/// <summary>
/// Scene light quality: 1 no light, 2 light without shadows, 3 hard shadows.
/// </summary>
public enum SceneQualityLevel
{
    Level_1 = 1,
    Level_2 = 2,
    Level_3 = 3,
}
