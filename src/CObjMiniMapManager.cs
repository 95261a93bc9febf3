using FenreVio;

/// <summary>
/// One entity shown on the minimap. m_miniMapType is the entity's ObjectType as an int.
/// </summary>
public class CObjMiniMapManager
{
    public Entity m_entity;
    public int m_miniMapType;

    public CObjMiniMapManager()
    {
    }

    /// <summary>
    /// Whether icons of this type stand still, so the minimap places them once: everything but
    /// characters, vehicles and the cutscene camera.
    /// </summary>
    public static bool GetStatic(int type)
    {
        ObjectType t = (ObjectType)type;
        return !Entity.isChar(t) && t != ObjectType.e_Vehicle && t != ObjectType.e_CutsceneTarget;
    }
}
