// Stand-in for 2D Toolkit's UI button (tk2dUIItem): a touch on it (the engine's OnMouseDown then
// OnMouseUp, as the player's tap sends them) clicks it; SimulateClick does the same. A click raises
// OnClick and sends its method to its target.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnClickMethodName = "";

    /// <summary>Raised on every click.</summary>
    public event Action OnClick;

    bool pressed;

    /// <summary>Raises OnClick, then sends SendMessageOnClickMethodName, with this item, to the target's components.</summary>
    public void SimulateClick()
    {
        if (OnClick != null) OnClick();
        if (sendMessageTarget == null || string.IsNullOrEmpty(SendMessageOnClickMethodName)) return;
        var toggle = GetComponent<tk2dUIToggleButton>();
        if (toggle != null) toggle.IsOn = !toggle.IsOn;
        sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this, SendMessageOptions.DontRequireReceiver);
    }

    void OnMouseDown()
    {
        pressed = true;
    }

    void OnMouseUp()
    {
        if (!pressed) return;
        pressed = false;
        SimulateClick();
    }
}
