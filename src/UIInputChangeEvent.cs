/*
 * Passes a UIInput's change notifications to a Lua function through an EventDelegate that names
 * the public method Change.
 */
using LuaInterface;
using UnityEngine;

public class UIInputChangeEvent : MonoBehaviour
{
    UIInput input;
    UIEventListener.VoidDelegate onChange;

    void Awake()
    {
        input = gameObject.GetComponent<UIInput>();
    }

    public void AddLuaChangeFunction(LuaFunction luafuc)
    {
        onChange = delegate(GameObject o)
        {
            luafuc.Call(o);
        };
        
    }

    void Start()
    {
        EventDelegate onChangeEvent = new EventDelegate(this, "Change");
        input.onChange.Add(onChangeEvent);
    }

    public void Change()
    {
        // AddLuaChangeFunction must run before the first change, since a null onChange throws
        // here.
        onChange(gameObject);
    }
}
