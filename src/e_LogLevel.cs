public enum e_LogLevel
{
    Info,
    Warning,
    Error,
}
