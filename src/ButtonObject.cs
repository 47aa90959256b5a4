/*
 * Forwards a UI click to two listeners: first the parameterless eventAction event, then the string
 * callback, which gets the button's id. Enable toggles the UIButton found in Awake.
 */
using UnityEngine;
using System;

public class ButtonObject : MonoBehaviour
{

    public event System.Action eventAction;
    public ReturnStringCallback callback;
    public string id;
    public bool toggle;
    UIButton buttonScript;
	
	void Awake ()
	{ buttonScript = this.transform.GetComponent<UIButton>(); }

    void Update() { }

    void OnClick()
    {
        if(eventAction != null)
            eventAction();

        if(callback != null)
            callback(id);
    }

    public void SetCallback(ReturnStringCallback cb)
    { callback = cb; }

    public void Enable(bool b = true)
    { buttonScript.isEnabled = b; }
}
