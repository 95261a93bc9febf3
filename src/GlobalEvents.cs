/// <summary>
/// Game-wide events sent through GlobalEventDispatcher.
/// </summary>
public enum GlobalEvents
{
    e_LoadScene,
    e_LoadSceneFinished,
}
