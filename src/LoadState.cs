/// <summary>
/// State of an asynchronous load.
/// </summary>
public enum LoadState
{
    e_invalid,
    e_waiting,
    e_loading,
    e_loaded,
}
