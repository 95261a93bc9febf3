// Stand-in for NGUI's UIInput: a text field; a new value runs onChange, a submit runs onSubmit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();

    string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            if (mValue == value)
                return;
            mValue = value;
            foreach (EventDelegate d in onChange.ToArray())
                d.Execute();
        }
    }

    public void Submit()
    {
        foreach (EventDelegate d in onSubmit.ToArray())
            d.Execute();
    }
}
