using System.Threading;

/// <summary>
/// Knows the game thread: the thread that started the game.
/// </summary>
public static class CThread
{
    private static int s_gameThreadId;

    /// <summary>
    /// Called by the start, on the game thread.
    /// </summary>
    public static void Init()
    {
        s_gameThreadId = Thread.CurrentThread.ManagedThreadId;
    }

    public static bool IsInGameThread()
    {
        return Thread.CurrentThread.ManagedThreadId == s_gameThreadId;
    }
}
