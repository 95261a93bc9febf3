// Stand-in for NGUI's EventDelegate: calls a public method without parameters, found by name on its
// target.
using System;
using UnityEngine;

public class EventDelegate
{
    Action mAction;

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mAction = (Action)Delegate.CreateDelegate(typeof(Action), target, methodName);
    }

    public void Execute()
    {
        mAction();
    }
}
