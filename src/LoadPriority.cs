/// <summary>
/// Priority of an asynchronous load; a higher value is served first.
/// </summary>
public enum LoadPriority
{
    eLow,
    eNormal,
    eHigh,
}
