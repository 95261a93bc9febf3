/*
 * Keeps one combined delegate per GlobalEvents value in a lazily created shared instance.
 * addEventListener chains callbacks onto it, and dispatchEvent invokes the whole chain in the
 * order the callbacks were added.
 */
using System.Collections.Generic;

/// <summary>
/// Calls every listener added for a game-wide event when the event is dispatched.
/// </summary>
public class GlobalEventDispatcher
{
    public delegate void CommonEvent2();

    private static GlobalEventDispatcher instance;

    private Dictionary<GlobalEvents, CommonEvent2> m_listeners = new Dictionary<GlobalEvents, CommonEvent2>();

    public static GlobalEventDispatcher Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GlobalEventDispatcher();
            }
            return instance;
        }
    }

    public void addEventListener(GlobalEvents e, CommonEvent2 cb)
    {
        CommonEvent2 listeners;
        m_listeners.TryGetValue(e, out listeners);
        // For an event with no listeners yet, TryGetValue leaves listeners null, and null + cb is
        // just cb.
        m_listeners[e] = listeners + cb;
    }

    public void dispatchEvent(GlobalEvents e)
    {
        CommonEvent2 listeners;
        if (m_listeners.TryGetValue(e, out listeners))
        {
            listeners();
        }
    }
}
