// Stand-in for 2D Toolkit's UI button (tk2dUIItem): nothing presses it by itself; SimulateClick
// sends its method to its target, as a click does.
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnClickMethodName = "";

    /// <summary>Sends SendMessageOnClickMethodName, with this item, to the target's components.</summary>
    public void SimulateClick()
    {
        if (sendMessageTarget == null || string.IsNullOrEmpty(SendMessageOnClickMethodName)) return;
        var toggle = GetComponent<tk2dUIToggleButton>();
        if (toggle != null) toggle.IsOn = !toggle.IsOn;
        sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this, SendMessageOptions.DontRequireReceiver);
    }
}
