/// <summary>
/// Render layers (Unity layer indices 0-31) that UI scripts put objects on.
/// </summary>
public enum UILayer
{
    SightUnAim = 8,     // 视野单位不被瞄准ui渲染的层
}
