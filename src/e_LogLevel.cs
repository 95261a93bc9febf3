/// <summary>
/// Log severity names; Warning, value 0, is the only member.
/// </summary>
public enum e_LogLevel
{
    Warning,
}
