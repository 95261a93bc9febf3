// Stand-in for the Bugly crash-report SDK: it records what it is given (extra info, and the errors
// and exceptions logged once its handler is on) and sends nothing.
using System.Collections.Generic;
using UnityEngine;

public static class BuglyAgent
{
    public static readonly List<string> extraInfo = new List<string>();
    public static readonly List<string> reports = new List<string>();
    static bool handlerOn;

    public static void EnableExceptionHandler()
    {
        if (handlerOn)
            return;
        handlerOn = true;
        Application.logMessageReceived += OnLog;
    }

    public static void AddExtraInfo(string info)
    {
        extraInfo.Add(info);
    }

    static void OnLog(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
            reports.Add(condition);
    }
}
