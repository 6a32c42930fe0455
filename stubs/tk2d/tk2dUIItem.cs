// Stand-in for 2D Toolkit's UI button (tk2dUIItem): nothing presses it by itself; SimulateClick
// sends its method to its target and raises OnClick, as a click does.
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnClickMethodName = "";
    public event System.Action OnClick;

    /// <summary>Raises OnClick and sends SendMessageOnClickMethodName, with this item, to the target's components.</summary>
    public void SimulateClick()
    {
        OnClick?.Invoke();
        if (sendMessageTarget == null || string.IsNullOrEmpty(SendMessageOnClickMethodName)) return;
        sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this, SendMessageOptions.DontRequireReceiver);
    }
}
