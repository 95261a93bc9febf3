using UnityEngine;

/// <summary>
/// Formatted log lines at a level, through Unity's log.
/// </summary>
public static class CLog
{
    public static void LogFormat(e_LogLevel level, Object context, string format, params object[] args)
    {
        string msg = string.Format(format, args);
        if (level == e_LogLevel.Error)
            Debug.LogError(msg);
        else if (level == e_LogLevel.Warning)
            Debug.LogWarning(msg);
        else
            Debug.Log(msg);
    }
}
