using UnityEngine;

/// <summary>
/// Formatted log lines through Unity's log; the code logs only warnings.
/// </summary>
public static class CLog
{
    public static void LogFormat(e_LogLevel level, Object context, string format, params object[] args)
    {
        Debug.LogWarning(string.Format(format, args));
    }
}
