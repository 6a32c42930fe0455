// Stand-in for 2D Toolkit's toggle button (tk2dUIToggleButton): an on/off state.
using UnityEngine;

public class tk2dUIToggleButton : MonoBehaviour
{
    bool isOn;

    public bool IsOn { get => isOn; set => isOn = value; }
}
