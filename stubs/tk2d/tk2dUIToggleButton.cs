// Stand-in for 2D Toolkit's toggle button (tk2dUIToggleButton): an on/off state, turned over when
// the button on its object is pressed (tk2dUIItem.SimulateClick), before its method is sent.
using UnityEngine;

public class tk2dUIToggleButton : MonoBehaviour
{
    bool isOn;

    public bool IsOn { get => isOn; set => isOn = value; }
}
