/*
 * Passes a UIInput's submit notifications to a Lua function through an EventDelegate that names
 * the public method Submit.
 */
using LuaInterface;
using UnityEngine;

public class UIInputSubmitEvent : MonoBehaviour
{
    UIInput input;
    UIEventListener.VoidDelegate onSubmit;

    void Awake()
    {
        input = gameObject.GetComponent<UIInput>();
    }

    public void AddLuaSubmitFunction(LuaFunction luafuc)
    {
        onSubmit = delegate(GameObject o)
        {
            luafuc.Call(o);
        };
        
    }

    void Start()
    {
        EventDelegate onSubmitEvent = new EventDelegate(this, "Submit");
        input.onSubmit.Add(onSubmitEvent);
    }

    public void Submit()
    {
        // AddLuaSubmitFunction must run before the first submit, since a null onSubmit throws
        // here.
        onSubmit(gameObject);
    }
}
