/// <summary>
/// Defines the <see cref="AnimSet" />
/// </summary>
[System.Serializable]
public class AnimSet
{
    #region Public Fields

    /// <summary>
    /// Defines the anim
    /// </summary>
    public string anim;

    /// <summary>
    /// Defines the id
    /// </summary>
    public int id;

    /// <summary>
    /// Defines the name
    /// </summary>
    public string name;

    /// <summary>
    /// Defines the gfx_list
    /// </summary>
    public GfxData[] gfx_list;

    /// <summary>
    /// Defines the sfx_list
    /// </summary>
    public SfxData[] sfx_list;

    #endregion
}
