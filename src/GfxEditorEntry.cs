/// <summary>
/// Entry of the effect editor. When it runs, it takes the input over from the game; in the game it
/// never runs, so Instance stays null.
/// </summary>
public class GfxEditorEntry
{
    public static GfxEditorEntry Instance = null;
}
